/*
 * Shows a translucent marker over the player once the player is no longer alive. The constructor
 * builds a large bordered square, starts it at scale 8 and hides it. Each update sets visibility
 * from the player's liveness and, while visible, places the marker above the player and eases its
 * scale toward 1 using the last frame's seconds.
 */
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Global;
using Quasar.GUI;

namespace ChibiDracula.Items.Game
{
    class DeathSpotItem : RenderItem
    {
        private const float BORDER = 1000;
        private const float INSIDE =  192;

        private Player player;

        public DeathSpotItem(Player player)
        {
            this.player = player;

            // The square is INSIDE + 2 * BORDER = 2192 units per side, with each border 1000 wide,
            // leaving a 192-unit centre.
            var mesh = new BorderedRectangle(TextureManager.Textures["DeathSpot"], new Vector2(INSIDE + BORDER * 2), new float[] { BORDER, BORDER, BORDER, BORDER }, new float[] { 5, 5, 5, 5 });
            mesh.FirstMaterial.SetForcedAlpha(true);
            mesh.FirstMaterial.RenderPriority = Material.Priority.Overlapping;

            this.addMesh(mesh);
            mesh.Alpha = 0.4f;

            this.transform.Scale = new Vector3(8);

            Visible = false;
        }

        protected override void DoUpdate()
        {
            this.Visible = !player.IsAlive;

            if (Visible)
            {
                var pos = player.Position.ToVector3() + new Vector3(0,0,500);
                // The raised Z passes through GameMath.Clamp with bounds 0 and 300.
                pos.Z = GameMath.Clamp( 0, 300, pos.Z);

                this.transform.Translation = pos;
                // Uses a step of 8 times the frame time, so a 0.5 s frame gives a factor of 4.
                this.transform.Scale = new Vector3(GameMath.Approximate(this.transform.Scale.X,1,8 * Timer.DefaultTimer.LastIntervalSeconds));
            }

            base.DoUpdate();
        }
    }
}
