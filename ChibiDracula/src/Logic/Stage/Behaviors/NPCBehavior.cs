using System;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    /// --------------------------------------------------
    /// <summary>
    /// NPC behavior.
    /// </summary>
    /// --------------------------------------------------
    abstract class NPCBehavior : Behavior
    {
        // --------------------------------------------------
        /// <summary>
        /// Character entity.
        /// </summary>
        // --------------------------------------------------
        private NPCEntity character;
        public NPCEntity Character
        {
            get
            {
                return character;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Stage.
        /// </summary>
        // --------------------------------------------------
        private Stage stage;
        public Stage Stage
        {
            get
            {
                return stage;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        // --------------------------------------------------
        public NPCBehavior(NPCEntity character)
            : base()
        {
            this.character = character;
            this.stage = character.Stage;
        }

        // --------------------------------------------------
        /// <summary>
        /// Move towards a target.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="speed">Speed should be in tiles per second.</param>
        /// <returns></returns>
        // --------------------------------------------------
        protected bool Move(Vector2 target, float speed)
        {
            Vector2 diff = target - character.Position;
            float diffLength = diff.Length();
            diff.Normalize();

            // Try move to it
            float moveLength = this.Stage.Timer.LastInterval * speed;

            // Arrived?
            if (moveLength > diffLength)
            {
                character.Position = target;
                return true;
            }
            else
                character.Position += moveLength * diff;

            return false;
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the player is near, in viewcone and with
        /// line-of-sight.
        /// </summary>
        // --------------------------------------------------
        protected bool IsPlayerNear()
        {
            return IsPlayerNear(this.Stage.Level.TileSize.X * character.VisualRadius);
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the player is flush enough to catch
        /// him
        /// </summary>
        // --------------------------------------------------
        protected bool IsPlayerTooClose()
        {
            if (this.Stage.Player.State == PlayerState.Hidden ||
                this.Stage.Player.State == PlayerState.Dead)
                return false;
            if (this.Stage.Player.CloakTimeLeft > 0)
                return false;

            return character.IsCollidingWith(this.Stage.Player, this.Stage.Level.TileSize.X * 0.5f);
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the player is near, in viewcone and with
        /// line-of-sight.
        /// </summary>
        // --------------------------------------------------
        protected bool IsPlayerNear(float radius)
        {
            if (this.Stage.Player.State == PlayerState.Hidden ||
                this.Stage.Player.State == PlayerState.Dead)
                return false;
            if (this.Stage.Player.CloakTimeLeft > 0)
                return false;

            // Checks position and raycast
            var diff = this.Stage.Player.Position - Character.Position;
            float len = diff.Length();
            if (len <= radius)
            {
                // Is enemy in line of sight?
                if (this.Stage.TryRaycast(Character.Position, this.Stage.Player.Position, true))
                    return true;
            }

            return false;
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the player is near, in viewcone and with
        /// line-of-sight.
        /// </summary>
        // --------------------------------------------------
        protected bool IsPlayerInViewCone()
        {
            return IsPlayerInViewCone(this.Stage.Level.TileSize.X * character.VisualRadius);
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the player is near, in viewcone and with
        /// line-of-sight.
        /// </summary>
        // --------------------------------------------------
        protected bool IsPlayerInViewCone(float radius)
        {
            if (IsPlayerNear(radius))
            {
                // Is player in his FOV?
                var diff = this.Stage.Player.Position - Character.Position;
                var angle = GameMath.MinimumAngleDifferenceRadians(GameMath.VectorAngle(diff), Character.Orientation);
                if (angle <= character.FOV * 0.5f)
                    return true;
            }

            return false;
        }
    }
}
