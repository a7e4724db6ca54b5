/*
 * Makes an NPC flee from the player. Once it sees an uncharmed player nearby within half its field
 * of view, it goes alert, then runs an A* path toward the patrol point farthest from the player
 * and waits there. Character.State steps through Alert, Chase and ChaseWait, and Stage.Threat is
 * set on every update. The enabled flag keeps the behavior active until a timeout or Reset clears
 * it.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;
using System.Collections.Generic;

namespace ChibiDracula.Logic.Stage.Behaviors;

internal class EscapePlayerBehavior : NPCBehavior
{
    			private bool enabled;

		protected float speed;

		protected List<Vector2> patrolPoints;

		private Vector2 safeTarget;

		private List<Int2> path;

		private int pathIndex;

		private long waitStartTime;

		private void calculatePath()
		{
			calculateSafeTarget();
			path = base.Stage.Paths.GetPath(Stage.WorldPosToCell(Character.Position), Stage.WorldPosToCell(safeTarget));
			pathIndex = 0;
		}

		/// <summary>
		/// Picks the patrol point with the largest squared distance from the player. Ties keep the
		/// earlier point, and an empty list throws on the first index.
		/// </summary>
		private void calculateSafeTarget()
		{
			float distancia = 0f;
			safeTarget = patrolPoints[0];
			foreach (Vector2 item in patrolPoints)
			{
				Vector2 fromPlayer = item - Stage.Player.Position;
				if (fromPlayer.LengthSquared() > distancia)
				{
					distancia = fromPlayer.LengthSquared();
					safeTarget = item;
				}
			}
		}

		public EscapePlayerBehavior(NPCEntity character, List<Vector2> patrolPoints)
			: base(character)
		{
			this.patrolPoints = patrolPoints;
			waitStartTime = Stage.Timer.TotalTime;
			speed = GameGlobals.GuardPatrolSpeed;
			enabled = false;
		}

		public override void OnEnabled()
		{
			waitStartTime = Stage.Timer.TotalTime;
			base.Character.State = NPCState.Alert;
			enabled = true;
			base.OnEnabled();
		}

		public override void Reset()
		{
			enabled = false;
			base.Reset();
		}

		/// <summary>
		/// Returns true while already enabled, so an ongoing escape does not need to see the player
		/// again.
		/// </summary>
		public override bool CheckPrerequisites()
		{
			if (enabled)
			{
				return enabled;
			}
			if (Stage.Player.CharmTimeLeft <= 0 && IsPlayerNear())
			{
				if (GameMath.MinimumAngleDifferenceRadians(GameMath.VectorAngle(Stage.Player.Position - Character.Position), Character.Orientation) <= Character.FOV * 0.5f)
				{
					return true;
				}
				return false;
			}
			return false;
		}

		public override void PerformAction()
		{
			if (enabled)
			{
				bool playerNear = IsPlayerNear() && Stage.Player.CharmTimeLeft <= 0;
				Stage.Threat = (playerNear ? ThreatState.LineOfSight : ThreatState.Suspicious);
				switch (Character.State)
				{
				case NPCState.Alert:
				{
					if (playerNear)
					{
						Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
					}
					// If the player is still near when the alert time passes, the NPC makes noise,
					// reports detection and starts chasing. Otherwise it gives up.
					if (Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardAlertTime)
					{
						if (playerNear)
						{
							Character.MakeNoise();
							waitStartTime = Stage.Timer.TotalTime;
							Character.State = NPCState.Chase;
							calculateSafeTarget();
							Stage.SetPlayerDetected();
						}
						else
						{
							enabled = false;
						}
					}
					break;
				}
				case NPCState.Chase:
				{
					if (playerNear)
					{
						// While the player is near, the path is rebuilt on each update from the
						// NPC's current cell, and index 1 skips the cell it stands in.
						calculatePath();
						pathIndex = 0;
						if (path.Count > 1)
						{
							pathIndex = 1;
						}
					}
					if (path != null && Move(Stage.CellToWorldPos(path[pathIndex]), GameGlobals.GuardChaseSpeed))
					{
						pathIndex++;
						// Reaching index Count−1 ends the run, so for [a,b,c] the NPC stops after
						// reaching b and waits there.
						if (pathIndex >= path.Count - 1)
						{
							pathIndex = 0;
							Character.State = NPCState.ChaseWait;
							waitStartTime = Stage.Timer.TotalTime;
						}
					}
					break;
				}
				case NPCState.ChaseWait:
				{
					if (playerNear)
					{
						waitStartTime = Stage.Timer.TotalTime;
						Character.State = NPCState.Chase;
					}
					else if (Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardWaitAfterChase)
					{
						enabled = false;
					}
					break;
				}
				}
			}
		}
}
