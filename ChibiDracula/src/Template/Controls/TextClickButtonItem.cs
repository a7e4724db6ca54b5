/*
 * Draws a ClickButton as a bordered rectangle with centered text. Each update ties visibility to
 * Enabled and fades the border alpha toward 1 or 0. It also eases the scale toward 1.1 while the
 * button is hovered or held, unless the button has a "NoHoverScale" parameter.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;

namespace ChibiDracula.Template.Controls {
	internal class TextClickButtonItem : RenderItem {
		private ClickButton cb;
		private BorderedRectangle br;
		private TextBoxMesh textMesh;
		private bool hoverScale = true;
		public TextClickButtonItem(ClickButton button)
			: base() {
			cb = button;
			br = new BorderedRectangle(TextureManager.Textures["GUI/Button"],button.Size,32);
			addMesh(br);
			br.Alpha = (button.Enabled) ? 1 : 0;
			if(button.HasParameter("NoHoverScale"))
				hoverScale = false;
			textMesh = new TextBoxMesh(GameTemplate.StandardFont,new TextBoxDrawProperties(button.Size,0.8f,HorizontalAlignment.Center,VerticalAlignment.Center),64,false);
			textMesh.Text = button.Text;
			addMesh(textMesh);
			Transform.Translation = GameMath.ToVector3(button.Position);
		}

		protected override void DoUpdate() {
			Visible = cb.Enabled;
			float alpha = (cb.Enabled) ? 1 : 0;
			if(br.Alpha != alpha) {
				// The step is 2.5 times the last frame's seconds, so a 0.016 s frame moves alpha
				// by 0.04.
				br.Alpha = GameMath.Approximate(br.Alpha,alpha,2.5f * Timer.DefaultTimer.LastIntervalSeconds);
			}
			float scale = 1;
			if(cb == cb.Layout.HoverControl || cb.IsDown)
				scale = 1.1f;
			if(hoverScale)
				Transform.Scale = Vector3.Lerp(Transform.Scale,new Vector3(scale),0.12f);
			base.DoUpdate();
		}
	}
}
