/*
 * Keeps an NPC alert once it hears a noise or sees a player who is not charmed, then raises the
 * alarm if the player stays near. CheckPrerequisites starts it and keeps it selected while the
 * enabled flag is set. OnEnabled stamps the timer and sets Alert. PerformAction then moves from
 * Alert to ChaseWait, which makes noise and marks the player as detected, and clears the flag when
 * the player gets away or the wait ends.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Behaviors {
	internal class MakeNoiseBehavior : NoiseBehavior {
		private long startTime;
		private Vector2 noisePos;
		private bool enabled;
		public MakeNoiseBehavior(NPCEntity character)
			: base(character) {
		}
		/// <summary>
		/// startTime is shared by both states, so it is the reference for GuardAlertTime here and
		/// for GuardWaitAfterChase later.
		/// </summary>
		public override void OnEnabled() {
			startTime = Character.Stage.Timer.TotalTime;
			Character.State = NPCState.Alert;
			enabled = true;
			base.OnEnabled();
		}
		public override void Reset() {
			enabled = false;
			base.Reset();
		}
		/// <summary>
		/// Once enabled, this returns true until PerformAction or Reset clears the flag. A player
		/// with CharmTimeLeft above zero never starts it.
		/// </summary>
		public override bool CheckPrerequisites() {
			if(enabled)
				return enabled;
			if(Stage.Player.CharmTimeLeft <= 0) {
				if(CheckNoise(out noisePos)) {
					return true;
				}
				return IsPlayerInViewCone();
			}
			return false;
		}

		public override void PerformAction() {
			bool near = (IsPlayerNear() && Stage.Player.CharmTimeLeft <= 0);
			switch(Character.State) {
				case NPCState.Alert:
					if(near) {
						Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
						Stage.Threat = near ? ThreatState.LineOfSight : ThreatState.None;
					}
					if(Stage.Timer.TimeSince(startTime) > GameGlobals.GuardAlertTime) {
						if(near) {
							// The timer is restarted here so that ChaseWait counts from the moment
							// the noise is made.
							startTime = Character.Stage.Timer.TotalTime;
							Character.MakeNoise();
							Character.State = NPCState.ChaseWait;
							Stage.SetPlayerDetected();
						}
						else
							enabled = false;
					}
					break;
				case NPCState.ChaseWait:
					if(Character.Stage.Timer.TimeSince(startTime) > GameGlobals.GuardWaitAfterChase) {
						Character.State = NPCState.Alert;
						enabled = false;
					}
					break;
			}
		}
	}
}
