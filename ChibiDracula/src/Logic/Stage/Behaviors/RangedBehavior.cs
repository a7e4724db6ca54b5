/*
 * Drives a shooting guard. Shoot makes noise, stuns the player and marks them detected. The
 * behavior starts when the player is too close or inside a view cone of TileSize.X times
 * VisualRadius. In Alert, the guard waits GuardAlertTime and then either shoots or disables
 * itself. In Shooting, it fires again every GuardShootTime while the player stays in range, and
 * otherwise drops back to Alert. waitStartTime is the single timer, restarted at every transition.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Behaviors {
	internal class RangedBehavior : NoiseBehavior {
		private bool enabled;
		private long waitStartTime;
		private Vector2 noisePos;

		public RangedBehavior(NPCEntity character)
			: base(character) {
			noisePos = Vector2.Zero;
		}

		private void Shoot() {
			Character.MakeNoise();
			Stage.Player.Stun();
			Stage.SetPlayerDetected();
		}
		/// <summary>
		/// A guard that was already chasing skips the alert delay and fires at once.
		/// </summary>
		public override void OnEnabled() {
			waitStartTime = Stage.Timer.TotalTime;
			if(Character.State == NPCState.Chase) {
				Character.State = NPCState.Shooting;
				Shoot();
			}
			else {
				Character.State = NPCState.Alert;
			}
			enabled = true;
			base.OnEnabled();
		}
		public override bool CheckPrerequisites() {
			if(enabled)
				return enabled;
			// As an example, TileSize.X of 16 and VisualRadius of 5 give a cone range of 80.
			if(IsPlayerTooClose() || IsPlayerInViewCone(Stage.Level.TileSize.X * Character.VisualRadius)) {
				Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
				return true;
			}
			return false;
		}
		public override void Reset() {
			enabled = false;
			base.Reset();
		}
		public override void PerformAction() {
			bool near = IsPlayerTooClose() || IsPlayerNear(Stage.Level.TileSize.X * Character.VisualRadius);
			// Threat is written every frame, so it falls back to None as soon as the player leaves
			// range.
			Stage.Threat = near ? ThreatState.LineOfSight : ThreatState.None;
			switch(Character.State) {
				case NPCState.Alert:
					if(near) {
						Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
					}
					if(Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardAlertTime) {
						if(IsPlayerTooClose() || IsPlayerInViewCone(Stage.Level.TileSize.X * Character.VisualRadius)) {
							Character.State = NPCState.Shooting;
							Shoot();
						}
						else {
							enabled = false;
						}
						// The timer restarts even when disabling, which also times the first shot
						// after the switch to Shooting.
						waitStartTime = Stage.Timer.TotalTime;
					}
					break;
				case NPCState.Shooting:
					if(near) {
						Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
					}
					if(Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardShootTime) {
						if(IsPlayerTooClose() || IsPlayerInViewCone(Stage.Level.TileSize.X * Character.VisualRadius)) {
							Shoot();
							waitStartTime = Stage.Timer.TotalTime;
							// A repeat shot leaves State unchanged, so the state-change call is
							// made directly here.
							Character.InvokeStateChange();
						}
						else {
							Character.State = NPCState.Alert;
							waitStartTime = Stage.Timer.TotalTime;
						}
					}
					break;
			}
		}
	}
}
