/*
 * Runs a repeating countdown of timeBetweenNoise milliseconds on a one-tile entity that carries a
 * tile-sized collision component. Whenever the countdown reaches zero, Update makes noise at the
 * clock and restarts the countdown from the current time.
 */
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using ChibiDracula.Logic.Stage.Components;
using Quasar.Textures;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Entities {
	internal class Clock : Entity {
		long waitTime;
		int timeBetweenNoise;
		CollidableComponent collision;

		/// <summary>
		/// For example, with a period of 3000 and 1000 ms since the last restart, this gives 2000.
		/// The result is clamped to the range 0 to period.
		/// </summary>
		public int CountdownTimeLeft { get { return GameMath.Clamp(0, timeBetweenNoise, (int)(timeBetweenNoise - Stage.Timer.TimeSince(waitTime))); } }

		public Clock(Stage stage, Vector2 pos, int timeBetweenNoise) : base(stage, pos, stage.Level.TileSize.ToVector2()) {
			this.timeBetweenNoise = timeBetweenNoise;
			waitTime = Stage.Timer.TotalTime;
			collision = new CollidableComponent(stage, pos, stage.Level.TileSize.ToVector2(), true);
		}

		public override void Update() {
			if (CountdownTimeLeft <= 0) {
				MakeNoise(Position);
				waitTime = Stage.Timer.TotalTime;
			}

			base.Update();
		}

		public override int GetUpdatePriority() {
			return (int)UpdatePriority.Obstacle;
		}
	}
}
