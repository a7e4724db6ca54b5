/*
 * A hostile NPC, half a tile in radius. It kills the player on contact unless the player is dead,
 * hidden or cloaked, or the enemy is in ChaseTired. It sorts nearer enemies ahead of farther ones,
 * using a coarse distance value refreshed each update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    abstract class Enemy : NPCEntity
    {
        private int tilesToPlayer;
        public int TilesToPlayer
        {
            get { return tilesToPlayer; }
        }

        public Enemy(Stage stage, Vector2 startingPos)
            : base(stage, startingPos, stage.Level.TileSize.X*0.5f) 
        {
        }

        

        protected override void UpdateOrientation()
        {
            // While Alert, the heading is not taken from movement, so the enemy keeps easing
            // toward the target angle it already had.
            if (State!=NPCState.Alert)
                base.UpdateOrientation();
        }

        //Update
        public override void Update()
        {
            if (Stage.Player.State != PlayerState.Dead && Stage.Player.State != PlayerState.Hidden && State!=NPCState.ChaseTired && Stage.Player.CloakTimeLeft<=0)
            {
                if (IsCollidingWith(Stage.Player))
                {
                    Stage.Player.Kill();
                }
            }

            if (Stage.Player.IsAlive && Stage.IsInPlayableState)
            {
                float distSquared = (Stage.Player.Position - Position).LengthSquared();

                // This is squared distance divided by 4096, so it is not linear. At 128 units it
                // gives 16384 / 4096 = 4, and at 256 units it gives 16. When the player is dead or
                // the stage is not playable, the last value is kept.
                tilesToPlayer = (int)Math.Max(0, distSquared / 4096f);
            }

            base.Update();
        }

        //IComparable<Entity>
        public override int CompareTo(Entity other)
        {
            Enemy e = other as Enemy;
            if (e != null)
                return (tilesToPlayer - e.tilesToPlayer);
            else
                return base.CompareTo(other);
        }

        public override int GetUpdatePriority()
        {
            return (int)UpdatePriority.Enemy;
        }
    }
}
