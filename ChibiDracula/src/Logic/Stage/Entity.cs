/*
 * Base for every stage object. It holds a box (a center position and a size), eases a facing angle
 * toward the direction of travel, and reports noise and state changes through events. Update must
 * run once per frame. It takes the target angle from the move since the last Update, eases the
 * current angle toward it, then records IsMoving and the new last position. Collision uses box
 * overlap or the virtual IsCollidingWith that subclasses refine, and CompareTo puts the highest
 * GetUpdatePriority first.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Xml;

namespace ChibiDracula.Logic.Stage
{
    internal class Entity :IComparable<Entity>, IEntity
    {
        //Constructor
        public Entity(Stage stage, Vector2 startPosition, Vector2 size)
        {
            this.stage = stage;

            position = startPosition;
            // Each axis of the size is stored as a positive value of at least 0.01, so a negative
            // or zero size still gives a box; for example (-32, 0) becomes (32, 0.01).
            this.size.X = Math.Max(Math.Abs(size.X), 0.01f);
            this.size.Y = Math.Max(Math.Abs(size.Y), 0.01f);

            orientation = 0;
            targetOrientation = orientation;
        }

        //Variables
        private Action<Entity> OnMakeNoiseDelegate;
        public event Action<Entity> OnMakeNoise { add { OnMakeNoiseDelegate += value; } remove { OnMakeNoiseDelegate -= value; } }

        private Action<Entity> OnStateChangeDelegate;
        public event Action<Entity> OnStateChange { add { OnStateChangeDelegate += value; } remove { OnStateChangeDelegate -= value; } }

        private Vector2 size;
        public Vector2 Size
        {
            get { return size; }
        }

        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { SetPosition(value); }
        }

        protected virtual void SetPosition(Vector2 value)
        {
            position = value;
        }

        private Vector2 lastPosition;

        private bool isMoving;
        public bool IsMoving
        {
            get { return isMoving; }
        }

        private Stage stage;
        public Stage Stage
        {
            get { return stage; }
        }

        private float orientation;
        public float Orientation
        {
            get { return orientation; }
            // Setting Orientation only sets the target. The visible angle eases toward it over
            // later Update calls, and UpdateOrientation replaces the target whenever the entity
            // has moved.
            set { targetOrientation = value; }
        }
        private float targetOrientation;

        //Methods
        public void InvokeStateChange()
        {
            if (OnStateChangeDelegate != null)
                OnStateChangeDelegate(this);
        }

        public static bool DoEntitiesCollide(Entity entA, Entity entB)
        {
            return DoRectsCollide(entA.Position, entA.Size, entB.Position, entB.Size);
        }

        /// <summary>
        /// Boxes are centered on their positions and the tests are strict, so boxes that only touch
        /// do not collide. A 32-wide box at x=0 spans -16..16 and one at x=32 spans 16..48, and 16
        /// &lt; 16 is false.
        /// </summary>
        public static bool DoRectsCollide(Vector2 posA, Vector2 sizeA, Vector2 posB, Vector2 sizeB)
        {
            float aMinX = posA.X - sizeA.X * 0.5f;
            float aMaxX = posA.X + sizeA.X * 0.5f;
            float aMinY = posA.Y - sizeA.Y * 0.5f;
            float aMaxY = posA.Y + sizeA.Y * 0.5f;

            float bMinX = posB.X - sizeB.X * 0.5f;
            float bMaxX = posB.X + sizeB.X * 0.5f;
            float bMinY = posB.Y - sizeB.Y * 0.5f;
            float bMaxY = posB.Y + sizeB.Y * 0.5f;

            return aMinX < bMaxX && aMaxX > bMinX &&
                   aMinY < bMaxY && aMaxY > bMinY;
        }

        protected virtual bool IsCollidingWith(Entity other)
        {
            return DoEntitiesCollide(this, other);
        }

        protected virtual void UpdateOrientation()
        {
            // A move under 0.001 units keeps the previous heading, so a standing entity never
            // takes an angle from a near-zero vector.
            if (Vector2.Distance(Position, lastPosition) > 0.001f)
                targetOrientation = GameMath.VectorAngle(Position - lastPosition);
        }

        private void lerpOrientation()
        {
            if (targetOrientation != orientation)
                orientation = GameMath.AngleApproximate(orientation, targetOrientation, Stage.Timer.LastIntervalSeconds * 8);
        }

        public virtual void Update()
        {
            // Orientation must be worked out before lastPosition is overwritten below, because it
            // reads the previous frame's position.
            UpdateOrientation();
            lerpOrientation();

            isMoving = lastPosition != Position;
            lastPosition = Position;
        }

        //IComparable<Entity> Members
        public virtual int GetUpdatePriority()
        {
            return 0;
        }

        public virtual int CompareTo(Entity other)
        {
            // Higher priority sorts first. A Decoy (250) compared with an Enemy (200) gives 200 -
            // 250 = -50, which puts the decoy first.
            return other.GetUpdatePriority() - GetUpdatePriority();
        }

        //Management Methods
        public void MakeNoise()
        {
            MakeNoise(Stage.Player.Position);
        }

        public void MakeNoise(Vector2 targetPosition)
        {
            // While the player's charm is active, no noise is made: no messages are posted and
            // OnMakeNoise is not raised.
            if (Stage.Player.CharmTimeLeft>0) return;

            Stage.MessageManager.AddMessage("NoiseTarget", targetPosition, 3);
            Stage.MessageManager.AddMessage("NoiseSource", position, 1);

            if (OnMakeNoiseDelegate != null)
                OnMakeNoiseDelegate(this);
        }
    }
}
