/*
 * An NPC behavior that makes a guard notice the player, turn alert, chase along a grid path and
 * then give up. CheckPrerequisites selects it when the player is too close or in the view cone,
 * and keeps it selected while isPursuing is set. OnEnabled sets Alert and starts the timer.
 * PerformAction then runs each update as a state machine over Alert, Chase, ChaseTired and
 * ChaseWait, timing each state from waitStartTime and setting the stage threat on every call.
 * Pursuit ends from Alert when the alert time runs out with the player not nearby, or from
 * ChaseWait after guardWaitAfterChase passes.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using ChibiDracula.Logic.Path;
using Quasar;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    class ChaseOnViewBehavior : NPCBehavior
    {
        /// <summary>
        /// Cells toward the player's cell; null forces a new search on the next Chase update.
        /// </summary>
        private List<Int2> path;
        /// <summary>
        /// Entry of path being walked toward.
        /// </summary>
        private int pathIndex;
        private bool isPursuing;
        /// <summary>
        /// Stage-timer time at which the current state began; every state transition resets it.
        /// </summary>
        private long waitStartTime;

        protected float guardChaseSpeed;
        protected float guardChaseTimeWithoutBeingTired;
        protected float guardAlertTime;
        protected float guardWaitAfterChase;

        public ChaseOnViewBehavior(NPCEntity character)
            : this(character, 1f)
        { }

        public ChaseOnViewBehavior(NPCEntity character, float multiplier)
            : base(character)
        {
            isPursuing = false;

            guardChaseSpeed = GameGlobals.GuardChaseSpeed * multiplier;
            guardChaseTimeWithoutBeingTired = GameGlobals.GuardChaseTimeWithoutBeingTired;
            // A higher multiplier shortens the alert time, e.g. 2 halves the base. Adding 120
            // times a random factor spreads timings between guards.
            guardAlertTime = GameGlobals.GuardAlertTime / multiplier + 120f * GameMath.Random.NextFloat();
            guardWaitAfterChase = GameGlobals.GuardWaitAfterChase + 400 * GameMath.Random.NextFloat();
        }

        /// <summary>
        /// A guard already chasing keeps Chase; any other state becomes Alert.
        /// </summary>
        public override void OnEnabled()
        {
            waitStartTime = Stage.Timer.TotalTime;

            if (Character.State != NPCState.Chase)
            {
                Character.State = NPCState.Alert;
            }

            isPursuing = true;

            base.OnEnabled();
        }

        public override void Reset()
        {
            isPursuing = false;

            base.Reset();
        }

        /// <summary>
        /// Once pursuing, the behavior stays selected even if the player leaves view.
        /// </summary>
        public override bool CheckPrerequisites()
        {
            if (isPursuing == true)
            {
                return isPursuing;
            }

            return IsPlayerTooClose() || IsPlayerInViewCone();
        }

        public override void PerformAction()
        {
            if (!isPursuing)
            {
                return;
            }

            bool isPlayerNearBy = IsPlayerTooClose() || IsPlayerNear();
            // Threat is LineOfSight while the player is near, otherwise Suspicious.
            Stage.Threat = isPlayerNearBy ? ThreatState.LineOfSight : ThreatState.Suspicious;

            switch (Character.State)
            {
                case NPCState.Alert:
                    if (isPlayerNearBy)
                    {
                        Character.Orientation = GameMath.VectorAngle(Stage.Player.Position - Character.Position);
                    }

                    // After the alert time, pursuit continues only if the player is still near;
                    // otherwise isPursuing drops and the behavior stops being selected.
                    if (Stage.Timer.TimeSince(waitStartTime) > guardAlertTime)
                    {
                        isPursuing = isPlayerNearBy;
                        if (isPursuing)
                        {
                            path = null;
                            waitStartTime = Stage.Timer.TotalTime;
                            Character.State = NPCState.Chase;
                            Stage.SetPlayerDetected();
                        }
                    }
                    break;
                case NPCState.Chase:
                    if (Stage.Timer.TimeSince(waitStartTime) >= GameGlobals.GuardChaseTimeWithoutBeingTired)
                    {
                        waitStartTime = Stage.Timer.TotalTime;
                        Character.State = NPCState.ChaseTired;
                    }
                    else if (Stage.Player.State == PlayerState.Dead)
                    {
                        Character.State = NPCState.ChaseWait;
                        waitStartTime = Stage.Timer.TotalTime;
                    }
                    else
                    {
                        // While the player is near, the path is recomputed every update; otherwise
                        // the stored path is followed.
                        if (isPlayerNearBy || path == null)
                        {
                            Int2 cell = Stage.WorldPosToCell(Character.Position);
                            Int2 playerCell = Stage.WorldPosToCell(Stage.Player.Position);

                            path = Stage.Paths.GetPath(cell, playerCell);

                            pathIndex = 0;
                            if (path.Count > 1)
                            {
                                // Entry 0 is skipped when there is more than one entry.
                                pathIndex = 1;
                            }
                        }

                        if (path != null)
                        {
                            // Move target is Path or Player
                            Vector2 posToMove = (path.Count > 1) ? Stage.CellToWorldPos(path[pathIndex]) : Stage.Player.Position;

                            if (Move(posToMove, guardChaseSpeed))
                            {
                                pathIndex++;

                                // The last entry is not walked. For a 4-entry path, entries 1 and
                                // 2 are reached, the index becomes 3, and the guard switches to
                                // ChaseWait.
                                if (pathIndex >= path.Count - 1)
                                {
                                    pathIndex = 0;
                                    Character.State = NPCState.ChaseWait;
                                    waitStartTime = Stage.Timer.TotalTime;
                                }
                            }
                        }
                    }
                    break;
                // After the tired time the guard returns to Alert and must pass the alert delay
                // again before chasing.
                case NPCState.ChaseTired:
                    if (Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardTiredTime)
                    {
                        waitStartTime = Stage.Timer.TotalTime;
                        Character.State = NPCState.Alert;
                    }
                    break;
                case NPCState.ChaseWait:
                    // Seeing the player during the wait restarts the Alert step rather than ending
                    // pursuit.
                    if (isPlayerNearBy)
                    {
                        waitStartTime = Stage.Timer.TotalTime;
                        Character.State = NPCState.Alert;
                    }
                    else if (Stage.Timer.TimeSince(waitStartTime) > guardWaitAfterChase)
                    {
                        isPursuing = false;
                        Character.State = NPCState.Alert;
                    }
                    break;
            }
        }
    }
}
