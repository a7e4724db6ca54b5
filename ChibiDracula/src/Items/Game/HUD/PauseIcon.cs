/*
 * An on-screen pause button. It has a 100-unit square pick area around an atlas icon and pauses
 * the stage when picked. It grows toward 1.25 scale on hover or press and darkens while pressed.
 */
using Quasar;
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Picking;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.GameUtils.Template;

namespace ChibiDracula.Items.Game.HUD
{
	internal class PauseIcon : RenderItem
	{
		private Stage stage;

		private RectanglePickBehavior rpb;
		private Sized2DRectangleMesh icon;

		public PauseIcon(Stage stage)
		{
			this.stage = stage;

			// Placed 80 units in from the (half width, half height) corner of the GUI space.
			Transform.Translation = new Vector3((Engine.GUIWidth * 0.5f) - 80f, (Engine.GUIHeight * 0.5f) - 80f, 0);

			AtlasDefinition atlas = AtlasManager.Atlas["GUI"];

			icon = new Sized2DRectangleMesh(atlas, "ButtonPause");
			addMesh(icon);

			rpb = new RectanglePickBehavior(new Vector2(100), this);
			addBehavior(rpb);
			rpb.OnPick += rpb_OnPick;
		}

		void rpb_OnPick(Vector3 pos)
		{
			GameTemplate.InteractionAudio.Start(0.1f);

			stage.Pause();
		}

		protected override void DoUpdate()
		{
			float size = 1;

			switch (rpb.State)
			{
				case Quasar.Picking.PickBehavior.PickState.NotPicked:
					icon.Diffuse = Vector3.One;
					break;

				case Quasar.Picking.PickBehavior.PickState.Hover:
					icon.Diffuse = Vector3.One;
					size = 1.25f;
					break;

				case Quasar.Picking.PickBehavior.PickState.Pressed:
					icon.Diffuse = new Vector3(0.7f);
					size = 1.25f;
					break;
			}

			// Scale moves 12% of the remaining gap each update; going from 1 toward 1.25, the
			// first step gives 1.03.
			Transform.Scale = Vector3.Lerp(Transform.Scale, new Vector3(size), 0.12f);

			base.DoUpdate();
		}
	}
}
