/*
 * Draws a hideout as a GUI-shaded sprite from the "Interactive" atlas, whose tile ID is the
 * hideout's ID. On each hideout state change it plays the hide sound, starts a wobble, and
 * switches to the "_Full" tile when occupied or back to the plain tile when empty.
 */
using ChibiDracula.Behaviors;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage;
using Quasar.Meshes;
using Quasar.Textures;
using ChibiDracula.Scenes;
using Quasar.Global;
using Quasar.Shaders;

namespace ChibiDracula.Items.Game {
	internal class HideoutItem : EntityItem {
		WobbleBehavior wobble;

		Hideout hideout;

		string emptyAtlasId, fullAtlasId;

		Sized2DRectangleMesh sprite;
		AtlasDefinition atlas;

		public HideoutItem(Hideout hideout, StageScene stageScene) : base(hideout, stageScene) {
			this.hideout = hideout;

			atlas = AtlasManager.Atlas["Interactive"];

			GenerateAtlasIds();
			sprite = new Sized2DRectangleMesh(atlas, emptyAtlasId);
			sprite.FirstMaterial.SetForcedAlpha(true);
			sprite.Shader = ShaderManager.Shaders["GUI"];
			this.addMesh(sprite);

			wobble = new WobbleBehavior(0.5f);
			addBehavior(wobble);

			// Subscribing here drives every tile swap, because the sprite is never updated from
			// the hideout's state anywhere else.
			hideout.OnStateChange += OnStateChange;
		}

		void GenerateAtlasIds() {
			this.emptyAtlasId = hideout.ID;
			this.fullAtlasId = hideout.ID + "_Full";
		}

		/// <summary>
		/// Both branches start the wobble, so entering and leaving the hideout animate the same way
		/// and differ only in the tile shown.
		/// </summary>
		void OnStateChange(Entity ent) {
			PlaySound("Player/Hide");
			if (hideout.State == HideoutState.Full) {
				wobble.Start();
				sprite.SetTile(atlas, fullAtlasId);
			} else {
				wobble.Start();
				sprite.SetTile(atlas, emptyAtlasId);
			}
		}
	}
}
