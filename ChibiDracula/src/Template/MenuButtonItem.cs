/*
 * Draws a menu button as a translucent rectangle with centred text. Each update copies the
 * button's label and picks the text colour by focus state, and the template interaction sound
 * starts whenever the button is pressed. Dispose detaches the handler before releasing the button,
 * so the button's event no longer holds this item.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Microsoft.Xna.Framework.Content;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Meshes;
using Quasar.Meshes.Text;

namespace ChibiDracula.Template
{
	public class MenuButtonItem : GroupControlElement
	{
		private Button button;

		protected TextBoxMesh text;
		private Sized2DRectangleMesh bRectangle;

		public MenuButtonItem(Button button): base(button)
		{
			this.bRectangle = new Sized2DRectangleMesh(button.Size, new Vector3(0.2f));
			this.bRectangle.Alpha = 0.5f;
			this.addMesh(this.bRectangle);

			this.text = new TextBoxMesh(GameTemplate.StandardFont,
				new TextBoxDrawProperties(button.Size, 1.0f, HorizontalAlignment.Center, VerticalAlignment.Center),
				50,
				true);
			this.addMesh(this.text);

			this.button = button;
			this.button.OnInteraction += this.OnInteraction;
		}

		private void OnInteraction(Button buttonPressed, Microsoft.Xna.Framework.PlayerIndex whoPressed)
		{
			GameTemplate.InteractionAudio.Start();
		}

		protected override void DoUpdate()
		{
			this.text.Text = this.button.Text;
			// The text colour follows focus on every update, choosing between the template's
			// focused and normal menu colours.
			this.text.FirstMaterial.Diffuse = this.button.Focused ? GameTemplate.MenuTextFocused : GameTemplate.MenuTextNormal;

			base.DoUpdate();
		}

		public override void Dispose()
		{
			if (this.button != null)
			{
				// Unsubscribing before the reference is nulled keeps the button's event from
				// calling OnInteraction on a disposed item.
				this.button.OnInteraction -= OnInteraction;
			}

			this.button = null;

			base.Dispose();
		}
	}
}
