/*
 * Keeps a 2D camera on the player inside the level's bounds and adjusts its position and zoom a
 * little on each update. The constructor fits the camera to the GUI size, sets its bounds from
 * zero to the level size, and starts it on the player at zoom 1.2. Each DoUpdate picks the player,
 * or the player's hideout while hidden, as the target and passes it through checkBounds. It then
 * damps the camera position and zoom toward targets that depend on the player's state, and calls
 * the base update last.
 */
using ChibiDracula.Logic;
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Global;

namespace ChibiDracula.Items.Game
{
	internal class GameCamera : BasicCamera2D
	{
		private Stage stage;
		private Player player;

		private float zoomValue;
		private float speedDistance = 2.0f;

		public GameCamera(Stage stage)
		{
            this.stage = stage;

			this.SetScreenSize(Engine.GUISize, 1.0f, 10000.0f);
			this.MinBound = Vector2.Zero;
			this.MaxBound = new Vector2(stage.Level.Size.X, stage.Level.Size.Y);
			
			this.zoomValue = 1.2f;
			this.Zoom = new Vector2(this.zoomValue);

			this.player = stage.Player;
			this.Position = player.Position;
		}

		protected override void DoUpdate()
		{
			Vector2 speed = this.player.Speed;
			// speedDistance is damped toward a value that GameMath.InterpolateClamp takes between
			// 2.0 and 0.5, using the player's speed as a fraction of GameGlobals.PlayerSpeed.
			this.speedDistance = GameMath.Damping(this.speedDistance, GameMath.InterpolateClamp(2.0f, 0.5f, speed.Length() / GameGlobals.PlayerSpeed), 0.98f);

			speed = GameMath.VectorFromAngle(this.player.Orientation, this.stage.Level.TileSize.X * this.speedDistance);
			speed.Y = speed.Y / Engine.AspectRatio;

			Vector2 tPos = this.player.Position;
			if (this.player.State == PlayerState.Hidden)
			{
				tPos = this.player.Hideout.Position;
			}

			this.checkBounds(ref tPos);

			// While hidden, the position uses a damping factor of 0.94 instead of 0.98, so the
			// move toward the hideout differs from normal following.
			float damping = 0.98f;
			if (this.player.State == PlayerState.Hidden)
			{
				damping = 0.94f;
			}

			this.Position = GameMath.Damping(this.Position, tPos, damping);

			float zoomTarget = 1.2f;
			if (!this.player.IsAlive)
			{
				zoomTarget = 1.8f;
			}
			else if (this.player.State == PlayerState.Drinking)
			{
				zoomTarget = 2.0f;
				// While drinking, the damped move above is overridden and the camera jumps
				// straight to the bounded target.
				this.Position = tPos;
			}

			// The zoom target is 1.2 normally, 1.8 after death and 2.0 while drinking; death is
			// checked first, so a dead player never gets the drinking zoom.
			this.zoomValue = GameMath.Damping(this.zoomValue, zoomTarget, 0.85f);
			this.Zoom = new Vector2(this.zoomValue);

			base.DoUpdate();
		}
	}
}
