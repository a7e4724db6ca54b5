// Stand-in for Farseer Physics' API over Aether.Physics2D: Farseer's shapes are views of the Aether shapes a fixture holds.
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using A = nkast.Aether.Physics2D.Collision.Shapes;

namespace FarseerPhysics.Collision.Shapes
{
    public enum ShapeType { Circle, Edge, Polygon, Chain }

    public abstract class Shape
    {
        internal readonly A.Shape Inner;

        protected Shape(A.Shape inner) { Inner = inner; }

        public ShapeType ShapeType => (ShapeType)Inner.ShapeType;

        internal static Shape Wrap(A.Shape shape) => shape switch
        {
            A.PolygonShape p => new PolygonShape(p),
            A.CircleShape c => new CircleShape(c),
            A.EdgeShape e => new EdgeShape(e),
            A.ChainShape c => new ChainShape(c),
            _ => null
        };
    }

    public class PolygonShape : Shape
    {
        internal PolygonShape(A.PolygonShape inner) : base(inner) { Vertices = new Vertices(inner.Vertices); }

        public PolygonShape(Vertices vertices, float density) : this(new A.PolygonShape(vertices, density)) { }

        /// <summary>
        /// A copy taken when the view is made, with no setter; unlike Farseer's PolygonShape,
        /// changing these vertices does not change the shape.
        /// </summary>
        public Vertices Vertices { get; }
    }

    public class CircleShape : Shape
    {
        internal CircleShape(A.CircleShape inner) : base(inner) { }

        public float Radius => Inner.Radius;
    }

    public class ChainShape : Shape
    {
        internal ChainShape(A.ChainShape inner) : base(inner) { Vertices = new Vertices(inner.Vertices); }

        public Vertices Vertices { get; }
    }

    public class EdgeShape : Shape
    {
        readonly A.EdgeShape edge;

        internal EdgeShape(A.EdgeShape inner) : base(inner) { edge = inner; }

        public Vector2 Vertex1 => edge.Vertex1;
        public Vector2 Vertex2 => edge.Vertex2;
        public bool HasVertex0 { get => edge.HasVertex0; set => edge.HasVertex0 = value; }
        public Vector2 Vertex0 { get => edge.Vertex0; set => edge.Vertex0 = value; }
        public bool HasVertex3 { get => edge.HasVertex3; set => edge.HasVertex3 = value; }
        public Vector2 Vertex3 { get => edge.Vertex3; set => edge.Vertex3 = value; }
    }
}
