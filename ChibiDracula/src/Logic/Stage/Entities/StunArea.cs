/*
 * Area entity that holy-stuns the player on every update in which the player collides with it, and
 * reports whether that happened on the latest update.
 */
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities
{
    internal class StunArea : CharacterEntity
    {
        private bool isStunningPlayer;

        public override bool IsAlive
        {
            get { return isStunningPlayer; }
        }

        public bool IsStunningPlayer
        {
            get { return isStunningPlayer; }
        }

        public StunArea(Stage stage, Vector2 pos, float radius)
            : base(stage, pos, radius)
        {
            isStunningPlayer = false;
        }

        public override void Update()
        {
            // Cleared first so the flag, and IsAlive, stay true only for an update that saw a
            // collision.
            isStunningPlayer = false;
            if (IsCollidingWith(Stage.Player))
            {
                isStunningPlayer = true;
                Stage.Player.HolyStun();
            }
            base.Update();
        }
    }
}
