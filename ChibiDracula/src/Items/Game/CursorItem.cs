/*
 * Shows a cursor particle effect at the player's mouse target while the player is in Move mouse
 * mode and the stage is playable, and stops emitting otherwise.
 */
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Particles;
using Color = Microsoft.Xna.Framework.Color;

namespace ChibiDracula.Items.Game
{
    class CursorItem:RenderItem
    {
        private readonly ParticleSystem pSystem;
        private readonly Stage stage;

        public CursorItem(Stage stage)
        {
            this.stage = stage;

            pSystem = ParticleSystem.Load("Cursor");
            // Emitters start off, so nothing spawns before the first update has checked the
            // player's mode.
            pSystem.EnableEmitters = false;
            addChild(pSystem);
        }

        protected override void DoUpdate()
        {
            if (stage.Player.MouseMode == Player.MouseModes.Move && stage.IsInPlayableState)
            {
                pSystem.EnableEmitters = true;
                // Follows the mouse target each update, at a fixed z of 300.
                Transform.Translation = new Vector3(this.stage.Player.MouseTarget, 300);
            }
            else
            {
                pSystem.EnableEmitters = false;
            }
            base.DoUpdate();
        }
    }
}
