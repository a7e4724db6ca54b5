// Stand-in for Farseer Physics' API over Aether.Physics2D: world, bodies and fixtures are Aether's, under Farseer's names.
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using A = nkast.Aether.Physics2D.Dynamics;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType { Static, Kinematic, Dynamic }

    /// <summary>
    /// Only Cat1 to Cat3 exist here, unlike Farseer, whose Category also has None, All and Cat4 to
    /// Cat31.
    /// </summary>
    [System.Flags]
    public enum Category { Cat1 = 1, Cat2 = 2, Cat3 = 4 }

    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    public class World : A.World
    {
        public World(Vector2 gravity) : base(gravity) { }

        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            base.RayCast((f, p, n, fraction) => callback((Fixture)f, p, n, fraction), point1, point2);
        }
    }

    public class Body : A.Body
    {
        public object UserData { get => Tag; set => Tag = value; }

        public new BodyType BodyType { get => (BodyType)base.BodyType; set => base.BodyType = (A.BodyType)value; }

        // Every fixture Aether makes on this body (edges, rectangles, polygons...) comes through here.
        public override A.Fixture CreateFixture(nkast.Aether.Physics2D.Collision.Shapes.Shape shape)
        {
            var fixture = new Fixture(shape);
            Add(fixture);
            return fixture;
        }

        public Fixture CreateFixture(Shape shape) => (Fixture)CreateFixture(shape.Inner);

        public void GetTransform(out FarseerPhysics.Common.Transform transform)
        {
            transform = default;
            base.GetTransform(out transform.Inner);
        }
    }

    public class Fixture : A.Fixture
    {
        internal Fixture(nkast.Aether.Physics2D.Collision.Shapes.Shape shape) : base(shape)
        {
            Shape = Shape.Wrap(base.Shape);
        }

        public new Shape Shape { get; }

        public object UserData { get => Tag; set => Tag = value; }

        public new Category CollisionCategories
        {
            get => (Category)base.CollisionCategories;
            set => base.CollisionCategories = (A.Category)value;
        }
    }
}
