/*
 * Shows an icon balloon above an NPC for its Idle, Alert and tired states, and fades it out for
 * other states. The state-change handler picks the icon tile and target alpha and may start a
 * wobble. Each update places the balloon above the NPC, decides visibility, pulses its scale while
 * the NPC sleeps and moves the alpha toward the target.
 */
using System;
using ChibiDracula.Logic.Stage;
using Quasar;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Behaviors;
using ChibiDracula.Behaviors;
using Quasar.Global;
using ChibiDracula.Logic;

namespace ChibiDracula.Items.Game
{
    /// --------------------------------------------------
    /// <summary>
    /// An NPC's state balloon.
    /// </summary>
    /// --------------------------------------------------
    class StateBalloonItem : RenderItem
    {
        // --------------------------------------------------
        /// <summary>
        /// NPCRect sprite.
        /// </summary>
        // --------------------------------------------------
        private Sized2DRectangleMesh sprite;

        // --------------------------------------------------
        /// <summary>
        /// Shake animation.
        /// </summary>
        // --------------------------------------------------
        private WobbleBehavior wobble;

        // --------------------------------------------------
        /// <summary>
        /// The NPC.
        /// </summary>
        // --------------------------------------------------
        private NPCEntity npc;

        // --------------------------------------------------
        /// <summary>
        /// Target alpha value.
        /// </summary>
        // --------------------------------------------------
        private float targetAlpha;

        // --------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        // --------------------------------------------------
        public StateBalloonItem(NPCEntity npc)
        {
            this.npc = npc;

            // Add billboard balloon
            sprite = new Sized2DRectangleMesh((Vector2)npc.Stage.Level.TileSize, TextureManager.Textures["HUD/NPCStates"]);
            sprite.FirstMaterial.SetForcedAlpha(true);
            sprite.SetTile(0, 2, 2);

            // Both alpha values start at 0, so the balloon stays hidden until a state change or
            // sleeping raises the target.
            targetAlpha = sprite.Alpha = 0;
            addMesh(sprite);

            addBehavior(new SphericalBillboardBehavior());

            // Shake wobbler
            wobble = new WobbleBehavior(.5f);
            addBehavior(wobble);

            npc.OnStateChange += npc_OnStateChange;
        }

        // --------------------------------------------------
        /// <summary>
        /// Update.
        /// </summary>
        // --------------------------------------------------
        protected override void DoUpdate()
        {
            // Offset from the NPC's world position by (24, 105, 5) on each update, so the balloon
            // follows the NPC.
            transform.Translation = GameGlobals.WorldPosition(npc.Position) + new Vector3(2 * 12, 105, 5);
            // Visible only with a positive target, a playable stage, and an NPC that is neither
            // Dead nor BeingEaten.
            this.Visible = targetAlpha > 0 && npc.Stage.IsInPlayableState &&
                npc.State != NPCState.Dead && npc.State != NPCState.BeingEaten;

            // Sleeping
            if (npc.IsSleeping)
            {
                targetAlpha = 1;
                // While sleeping the balloon is forced on, and its X and Y scales swing by up to
                // 10% at slightly different rates; for example when the sine term is 1, scaleX is
                // 1.1.
                float scaleX = 1 + ((float)Math.Sin(npc.Stage.Timer.TotalTimeSeconds * 2) * .1f);
                float scaleY = 1 + ((float)Math.Cos(npc.Stage.Timer.TotalTimeSeconds * 2.13f) * .1f);
                this.Transform.Scale = new Vector3(scaleX, scaleY, 1);
            }

            // Alpha moves toward targetAlpha through GameMath.Interpolate with factor 0.4 on every
            // update, which produces the fade after the default case lowers the target.
            this.Alpha = GameMath.Interpolate(this.Alpha, targetAlpha, 0.4f);
            base.DoUpdate();
        }

        void npc_OnStateChange(Entity obj)
        {
            // Idle, Alert and the two tired states set both alpha values to 1 at once, so they
            // appear without fading. Any other state only drops the target to 0, so the current
            // icon fades out. Afterwards the wobble starts if the balloon was visible at the last
            // update and the state is not Idle.
            switch (npc.State)
            {
                // Idle
                case NPCState.Idle:
                    sprite.SetTile(0, 2, 2);
                    targetAlpha = Alpha = 1;
                    break;

                // Alert
                case NPCState.Alert:
                    sprite.SetTile(1, 2, 2);
                    targetAlpha = Alpha = 1;
                    break;

                // Tired
                case NPCState.ChaseTired:
                case NPCState.ChaseWait:
                    sprite.SetTile(2, 2, 2);
                    this.Alpha = targetAlpha = 1;
                    break;

                default:
                    targetAlpha = 0;
                    break;
            }

            // Shake
            if (this.Visible && npc.State != NPCState.Idle)
                wobble.Start();
        }
    }
}
