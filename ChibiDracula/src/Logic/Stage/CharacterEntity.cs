/*
 * A round character whose box is the square around its radius. It uses a radius-based test against
 * other characters and the box test against anything else.
 */
using System;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage
{
    internal abstract class CharacterEntity : Entity
    {
        public abstract bool IsAlive { get; }

        private float radius;
        public float Radius
        {
            get { return radius; }
        }

        public CharacterEntity(Stage stage, Vector2 startPosition, float radius)
            : base(stage, startPosition, new Vector2(radius * 2))
        {
            this.radius = Math.Max(Math.Abs(radius), 0.01f);
        }

        public bool IsCollidingWith(CharacterEntity other, float outerRadius)
        {
            // The threshold is the square of the summed radii: two radius-16 characters collide
            // within 32 units.
            float total = Radius + other.Radius + outerRadius;
            float totalSquared = total * total;

            Vector2 diff = other.Position - Position;

            float magSquared = diff.LengthSquared();

            return magSquared <= totalSquared;
        }

        protected override bool IsCollidingWith(Entity other)
        {
            CharacterEntity cOther = other as CharacterEntity;
            if (cOther != null)
                return IsCollidingWith(cOther, 0);
            else return base.IsCollidingWith(other);
        }

    }
}
