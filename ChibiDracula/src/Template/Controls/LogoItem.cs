/*
 * Draws the logo at 1.2 times its 512x378 base size and fades it in from transparent while its
 * transform scale shrinks from 1.2 to 1.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;


namespace ChibiDracula.Template.Controls
{
    class LogoItem : RenderItem
    {

        private static readonly Vector2 LogoSize = new Vector2(512f, 378f);

        private readonly Sized2DRectangleMesh logoMesh;

        public LogoItem()
        {
            this.logoMesh = new Sized2DRectangleMesh(LogoSize * 1.2f, TextureManager.Textures["GUI/Logo"]);
            this.addMesh(this.logoMesh);

            // The y offset is half the GUI height minus half the base logo height; with a GUI
            // height of 720 that is 360 - 189 = 171.
            this.Transform.Translation = new Vector3(0f, Engine.GUIHeight * 0.5f - LogoSize.Y * 0.5f, 0f);

            this.logoMesh.Alpha = 0f;

        }

        protected override void DoUpdate()
        {
            this.logoMesh.Alpha = GameMath.Interpolate(this.logoMesh.Alpha, 1f, 0.1f);
            // The scale follows the alpha, going from 1.2 at alpha 0 to 1 at alpha 1; an alpha of
            // 0.5 gives a scale of 1.1.
            this.Transform.Scale = Vector3.Lerp(new Vector3(1.2f), Vector3.One, this.logoMesh.Alpha);
            base.DoUpdate();
        }
    }
}
