/*
 * Render item that draws a GUI ClickButton from the GUI atlas, with optional centred text, and
 * plays an interaction sound on click. Each update syncs visibility with the button, moves alpha
 * toward 1 or 0 by enabled state, picks the normal or hover atlas image, and eases the scale
 * toward 1.25 while hovered or pressed, unless the NoHoverScale parameter is set.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Fonts;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Template;

namespace ChibiDracula.Template.Controls
{
    internal class ClickButtonItem : RenderItem
    {
        private ClickButton cb;
        private Sized2DRectangleMesh rm;
        private AtlasDefinition atlas;
        private TextBoxMesh textMesh;

        private bool hoverScale = true;

        public ClickButtonItem(ClickButton button)
        {
            cb = button;
            atlas = AtlasManager.Atlas["GUI"];
            rm = new Sized2DRectangleMesh(atlas, "Ok");
            addMesh(rm);

            rm.Size = button.Size;
            // Starts at the final alpha, so the first updates have no fade to run.
            rm.Alpha = button.Enabled ? 1 : 0;

            if (button.HasParameter("NoHoverScale"))
            {
                hoverScale = false;
            }

            if (!string.IsNullOrEmpty(button.Text))
            {
                // Text is laid out in a box the size of the button and centred both ways.
                textMesh = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(button.Size, 0.8f, HorizontalAlignment.Center, VerticalAlignment.Center), 64, false);
                textMesh.Text = button.Text;
                addMesh(textMesh);
            }

            Transform.Translation = button.Position.ToVector3();

            button.OnClick += button_OnClick;
        }

        private void button_OnClick(ClickButton group, int mouseButton)
        {
            GameTemplate.InteractionAudio.Start(0.1f);
        }

        protected override void DoUpdate()
        {
            Visible = cb.Enabled && cb.Visible;

            float a = cb.Enabled ? 1 : 0;

            if (rm.Alpha != a)
            {
                // Alpha moves toward the target by a step scaled by the frame interval instead of
                // jumping.
                rm.Alpha = GameMath.Approximate(rm.Alpha, a, 2.5f * Timer.DefaultTimer.LastIntervalSeconds);
            }

            float s = 1;

            string imgName = "";
            string hoverImgName = "";

            cb.GetParameter("AtlasImage", out imgName);
            // Without a HoverImage parameter the normal image is also used on hover.
            if (!cb.GetParameter("HoverImage", out hoverImgName))
            {
                hoverImgName = imgName;
            }

            // Pressing counts as hovering, so a held button keeps the hover image and scale.
            if (cb == cb.Layout.HoverControl || cb.IsDown)
            {
                s = 1.25f;
                rm.SetTile(atlas, hoverImgName, false);
            }
            else
            {
                rm.SetTile(atlas, imgName, false);
            }

            if (hoverScale)
            {
                // Each update covers 12% of the remaining gap, e.g. from 1 toward 1.25 the scale
                // goes 1.03, then about 1.056.
                Transform.Scale = Vector3.Lerp(Transform.Scale, new Vector3(s), 0.12f);
            }

            base.DoUpdate();
        }
    }
}
