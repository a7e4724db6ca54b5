/*
 * Hosts the in-game HUD (HUD item, interaction icon and power icon) plus a full-screen black
 * fader. Each Update hides the HUD while the stage is paused or showing a message, and eases the
 * fader toward half alpha in that case or toward 0 otherwise. The constructor gathers pick
 * behaviors from the HUD tree and appends a full-GUI-size gamePick.
 */
using ChibiDracula.Items.Game.HUD;
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Picking;
using Quasar.Scenes;
using System.Collections.Generic;

namespace ChibiDracula.Scenes
{
    class HUDScene : Scene2D
    {
        protected Stage stage;

        RectanglePickBehavior gamePick;
        List<PickBehavior> pickBehaviors = new List<PickBehavior>();

        RenderItem hudItem;
        RenderItem pauseFader;

        public HUDScene(Stage stage, Camera gameCamera)
        {
            this.stage = stage;

            hudItem = new RenderItem();
            hudItem.addChild(new HUDItem(stage));
            hudItem.addChild(new InteractionIcon(stage, gameCamera));
            hudItem.addChild(new PowerIcon(stage));

            Add(hudItem);

            pauseFader = new RenderItem(new Sized2DRectangleMesh(Engine.GUISize, new Vector3(0, 0, 0)));
            pauseFader.Alpha = 0;
            Add(pauseFader);

            // Gathered once here, so children added to hudItem later are not in the list.
            Picking.GetPickBehaviors(hudItem, pickBehaviors);

            gamePick = new RectanglePickBehavior(Engine.GUISize);
            // gamePick covers the whole GUI with ZValue -1 and is added after the HUD's own pick
            // behaviors.
            gamePick.ZValue = -1.0f;

            pickBehaviors.Add(gamePick);
        }

        public override void Update()
        {
            //Item Hider
            hudItem.Visible = (!this.stage.IsPaused && this.stage.StageState != StageState.ShowingMessage);

            // Targets 0.5 while the HUD is hidden and 0 while it is visible, with damping factor
            // 0.95.
            pauseFader.Alpha = GameMath.Damping(pauseFader.Alpha, hudItem.Visible ? 0 : 0.5f, 0.95f);
            // The fader is hidden once alpha falls below 0.001, so a nearly transparent quad is
            // not drawn.
            pauseFader.Visible = pauseFader.Alpha > 0.001f;

            base.Update();
        }
    }
}
