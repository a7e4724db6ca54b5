/*
 * Draws an NPC's vision cone as a textured light with shadows, and places it each frame at the
 * NPC's world position and orientation. Its colour follows the NPC's state: yellow for Alert, red
 * for Chase or Shooting, and otherwise green for victims or cyan for others. Alert, Chase and
 * Shooting colours are applied instantly, while the return to the calm colour fades over time.
 */
using Microsoft.Xna.Framework;
using ChibiDracula.Logic;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using System.Collections.Generic;
using ChibiDracula.Meshes;
using Quasar.Global;
using Quasar.Textures;

namespace ChibiDracula.Items.Game {
	internal class ViewConeItem : LightItem {
		bool isVictim;
		NPCEntity npc;

		float depth;

		Vector3 targetConeDiffuse;

		public ViewConeItem(NPCEntity npc, List<ShadowMesh.Edge> list, float depth) : base(list) {
			this.npc = npc;

			this.targetConeDiffuse = new Vector3(0, 1, 1);
			LightAngle = npc.FOV;
			LightDiffuse = targetConeDiffuse;
			LightInnerRadius = npc.VisualRadius * npc.Stage.Level.TileSize.X * 0.9f;
			LightOuterRadius = npc.VisualRadius * npc.Stage.Level.TileSize.X * 0.1f;
			LightAlpha = 0.5f;
			isVictim = npc is Victim;

			light.Texture = Quasar.Textures.TextureManager.Textures["ViewCone"];

			this.depth = depth;
		}

		protected override void DoUpdate() {
			// The cone is hidden when the NPC or the player is dead, or while the NPC is in
			// ChaseTired.
			base.Visible = npc.IsAlive && npc.Stage.Player.IsAlive && npc.State != NPCState.ChaseTired;

			if (Visible) {
				// The alert cases set the colour immediately. The default case sets only the
				// target, so the lerp below fades the cone back, closing a 4·dt fraction of the
				// gap per frame.
				switch (npc.State) {
					case NPCState.Alert:
						targetConeDiffuse = Color.Yellow.ToVector3();
						LightDiffuse = targetConeDiffuse;
						break;
					case NPCState.Chase:
					case NPCState.Shooting:
						targetConeDiffuse = Color.Red.ToVector3();
						LightDiffuse = targetConeDiffuse;
						break;
					default:
						targetConeDiffuse = isVictim ? Vector3.UnitY : new Vector3(0, 1, 1);
						break;
				}
                LightDiffuse = Vector3.Lerp(LightDiffuse, targetConeDiffuse, Timer.DefaultTimer.LastIntervalSeconds * 4);

                // The cone is rotated about Z by the NPC's orientation, and lifted by depth on top
                // of the NPC's world position.
                Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, npc.Orientation);
				Transform.Translation = GameGlobals.WorldPosition(npc.Position) + new Vector3(0, 0, depth);
			}
			base.DoUpdate();
		}
	}
}
