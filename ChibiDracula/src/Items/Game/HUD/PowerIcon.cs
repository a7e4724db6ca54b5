/*
 * Shows the player's held power-up as a pickable HUD icon with a gamepad-button hint beneath it.
 * Each DoUpdate reads Player.PowerUp. For None it hides the icon and disables picking. Otherwise
 * it shows the icon, enables picking and swaps the atlas tile to match. Picking the icon calls
 * Player.UsePowerUp. The player's pickup event fires a particle burst, and hovering eases the
 * icon's scale up.
 */
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Picking;
using Quasar.Textures;
using Quasar.Global;
using Quasar.Particles;
using System;

namespace ChibiDracula.Items.Game.HUD
{
    class PowerIcon : RenderItem
    {
        Stage stage;
        RectanglePickBehavior rpb;
        Sized2DRectangleMesh icon;
        Sized2DRectangleMesh iconButton;
        AtlasDefinition atlas;
        ParticleSystem appear;

        public PowerIcon(Stage stage)
        {
            this.stage = stage;

            // The icon sits 80 units in from the negative-x, negative-y corner of the GUI,
            // measured from half its width and height.
            Transform.Translation = new Vector3(
                -Engine.GUIWidth * 0.5f + 80,
                -Engine.GUIHeight * 0.5f + 80,
                0);

            atlas = AtlasManager.Atlas["GUI"];

            icon = new Sized2DRectangleMesh(atlas, "PowerCloak");                   
            addMesh(icon);

            iconButton = new Sized2DRectangleMesh(atlas, "GamepadButtonX");
            // The gamepad hint is drawn 50 units below the icon along negative y, at 50 by 50.
            iconButton.Offset += new Vector2(0, -50);
            iconButton.Size = new Vector2(50, 50);
            addMesh(iconButton);

            // The pick area is 100 by 100. It starts disabled so nothing can be picked before
            // DoUpdate has seen a power-up.
            rpb = new RectanglePickBehavior(new Vector2(100), this);
            rpb.Enabled = false;

            addBehavior(rpb);

            rpb.OnPick += new Action<Vector3>(rpb_OnPick);

            // The icon stays hidden until DoUpdate finds a power-up.
            Visible = false;

            appear = ParticleSystem.Load("PickPowerupHUD");
            addChild(appear);

            stage.Player.OnPowerUpPick += new Action<Player>(Player_OnPowerUpPick);
        }

        void Player_OnPowerUpPick(Player obj)
        {
            appear.Burst();
        }

        void rpb_OnPick(Vector3 pos)
        {
            stage.Player.UsePowerUp();
        }

        protected override void DoUpdate()
        {
            if (stage.Player.PowerUp == PowerUp.None)
            {
                Visible = false;
                rpb.Enabled = false;
            }
            else
            {
                Visible = true;
                rpb.Enabled = true;

                // The tile is set again every frame. A PowerUp value with no case here keeps
                // whichever tile was last set.
                switch (stage.Player.PowerUp)
                {
                    case PowerUp.Charm: icon.SetTile(atlas, "PowerCharm"); break;
                    case PowerUp.Cloak: icon.SetTile(atlas, "PowerCloak"); break;
                    case PowerUp.Decoy: icon.SetTile(atlas, "PowerDecoy"); break;
                    case PowerUp.Stun: icon.SetTile(atlas, "PowerStun"); break;
                }
            }


            float targetScale = 1.0f;
            // Only the Entering and Hover pick states enlarge the icon. Every other state eases it
            // back to 1.0.
            switch (rpb.State)
            {
                case Quasar.Picking.PickBehavior.PickState.Entering:
                case Quasar.Picking.PickBehavior.PickState.Hover:
                    targetScale = 1.25f;
                    break;
            }
            // Each frame closes 12% of the remaining gap. For example, going from 1.0 toward 1.25,
            // the first frame gives 1.03 and the next about 1.056.
            Transform.Scale = Vector3.Lerp(Transform.Scale, new Vector3(targetScale), 0.12f);


            base.DoUpdate();
        }
    }
}
