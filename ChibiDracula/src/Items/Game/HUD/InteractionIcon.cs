/*
 * Floating HUD button that shows what the player can do with the nearby entity and performs that
 * action when tapped or clicked. Each update picks the target, which is the hideout while the
 * player is hidden and otherwise the current interactable entity. It projects that target from the
 * game camera into the scene's camera space and chooses an atlas tile for the target's type and
 * state. Fading and a small slide follow a target alpha. The pick handler uses the same target
 * rule, so the icon and the action agree.
 */
using ChibiDracula.Logic;
using ChibiDracula.Logic.Stage;
using Quasar.Elements;
using Quasar.Picking;
using Quasar.Meshes;
using Quasar;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Textures;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Items.Game.HUD
{
    class InteractionIcon : Element
    {
        private Quasar.RenderItem item;
        private Stage stage;
        private Player player;
        private Camera gameCamera;
        private Sized2DRectangleMesh icon;
        private RectanglePickBehavior pick;
        private float targetAlpha = 0f;

        private AtlasDefinition atlas;

        public InteractionIcon(Stage stage, Camera gameCamera)
        {
            this.atlas = AtlasManager.Atlas["GUI"];
            this.stage = stage;
            this.player = stage.Player;
            this.gameCamera = gameCamera;
            this.item = new Quasar.RenderItem();
            this.addChild(this.item);

            this.icon = new Sized2DRectangleMesh(this.atlas,"IconHide");
            this.item.addMesh(this.icon);


            // The clickable area is a 110 by 110 square around this element.
            this.pick = new RectanglePickBehavior(new Vector2(110),this); 
            this.pick.OnPick += OnPick;
            this.addBehavior(this.pick);

            // Starts fully transparent, so the icon only fades in once there is a target.
            Quasar.Global.SceneUtils.SetAlphaRecursive(item, 0f);
        }

        /// <summary>
        /// While the player is hidden, the hideout is the only thing offered, matching the choice
        /// made in DoUpdate.
        /// </summary>
        private void OnPick(Vector3 pos) {
            if (this.stage.Player.State == PlayerState.Hidden)
                player.Interact(this.stage.Player.Hideout);
            else
                player.Interact(this.stage.Player.InteractableEntity);
        }

        protected override void DoUpdate()
        {
            Visible = this.stage.IsInPlayableState && this.stage.Player.IsAlive;

            var inter = this.stage.Player.InteractableEntity;
            if (this.stage.Player.State == PlayerState.Hidden)
                inter = this.stage.Player.Hideout;

            if (inter == null)
            {
                targetAlpha = 0f;
            }
            else
            {
                // A disabled entity still sets a target, only at alpha 0, so the icon fades out
                // instead of vanishing at once.
                targetAlpha = inter.IsEnabled ? 1 : 0;
                if (Visible)
                {
                    Vector3 screenPos;
                    // Converts the target's world position from the game camera into coordinates
                    // of the current scene's camera, where this element lives.
                    Camera.TransformProjections(this.gameCamera, Scene.CurrentInstance.Camera, GameGlobals.WorldPosition(inter.Position), out screenPos);

                    // Lifts the icon above the entity. For example, a height of 100 gives 50 + 64
                    // = 114, and an NPC adds 48 to reach 162.
                    float offset = inter.Size.Y * 0.5f + 64f;
                    if (inter is NPCEntity)
                        offset += 48;

                    this.Transform.Translation = screenPos + new Vector3(0,offset,0);

                    // Type tests run in order and the first match wins. TrapDoor is tested before
                    // Hideout, so a TrapDoor that is also a Hideout takes this branch.
                    if (inter is TrapDoor)
                    {
                        if ((inter as TrapDoor).State == HideoutState.Empty)
                            this.icon.SetTile(this.atlas, "IconHide");
                        else
                            this.icon.SetTile(this.atlas, "IconUnhide");
                    }
                    else if (inter is Door)
                    {
                        if ((inter as Door).State == DoorState.Locked)
                            this.icon.SetTile(this.atlas, "IconClosed");
                        else
                            this.icon.SetTile(this.atlas, "IconOpen");
                    }
                    else if (inter is Victim)
                    {
                        this.icon.SetTile(this.atlas, "IconBite");
                    }
                    else if (inter is ExitHideout)
                    {
                        if ((inter as ExitHideout).CanExit)
                            this.icon.SetTile(this.atlas, "IconExit");
                        else
                            this.icon.SetTile(this.atlas, "IconClosed");
                    }
                    else if (inter is Sign)
                    {
                        this.icon.SetTile(this.atlas, "IconHelp");
                    }
                    else if (inter is Hideout)
                    {
                        if ((inter as Hideout).State == HideoutState.Empty)
                            this.icon.SetTile(this.atlas, "IconHide");
                        else
                            this.icon.SetTile(this.atlas, "IconUnhide");
                    }
                }
            }

            // Picking stays on whenever some target exists, even one at alpha 0.
            this.pick.Enabled = inter != null;


            // Each frame moves the alpha 0.4 of the way toward its target, giving a
            // frame-rate-dependent ease.
            this.item.Alpha = GameMath.Interpolate(this.item.Alpha, targetAlpha, 0.4f);
            this.item.SetAlphaRecursive(this.item.Alpha);
            // Offset is 16 at alpha 0 and 0 at alpha 1, so the icon slides into place as it fades
            // in.
            this.item.Transform.Translation = new Vector3(0, 16 * (1 - this.item.Alpha), 0);

            base.DoUpdate();
        }
    }
}
