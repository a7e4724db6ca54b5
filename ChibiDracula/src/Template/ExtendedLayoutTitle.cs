/*
 * A render item for a layout's title. It shows a BigFrame sprite from the GUI atlas scaled by 0.8,
 * with the layout's title centred on it in the title font, also scaled by 0.8.
 */
using Quasar.Global;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes.Text;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.GUI;

namespace ChibiDracula.Template
{
    class ExtendedLayoutTitle : RenderItem
    {

        public ExtendedLayoutTitle(Quasar.GUI.Layout layout)
        {
            this.layout = layout;

            var atlas = AtlasManager.Atlas["GUI"];
            // If the GUI height is 720, yOff is 0.425 * 720 = 306.
            var yOff = Engine.GUIHeight * 0.425f;
            var sx = 0.8f;
            var sy = 0.8f;
            
            // background
            var layout2d = new Quasar.Global.Layout2D(new Vector2(0, yOff), new Vector2(768, 128));
            var spr = new Sized2DRectangleMesh(atlas,"BigFrame");
            spr.Offset = layout2d.position;
            spr.Size *= sx;

            // Only the size changes, so the text box keeps the frame's position and centres the
            // title in a 422 by 71 box there.
            layout2d.size = new Vector2(422, 71);
            this.addMesh(spr);



            // text
            this.text = new TextBoxMesh(Quasar.GameUtils.Template.GameTemplate.TitleFont, new TextBoxDrawProperties(layout2d, HorizontalAlignment.Centered, VerticalAlignment.Centered), 64, false);
            this.text.Text = layout.Title;
            this.text.Scale *= sy;

            this.addMesh(this.text);
        }

        private TextBoxMesh text;

        private Layout layout;

        protected override void DoUpdate()
        {

            base.DoUpdate();
        }
    }
}
