/*
 * Walks an NPC around a list of patrol points. It pauses at each point facing the next target on a
 * four-way direction, then follows a grid path there. The constructor starts in PatrolWait with
 * the second point as target. OnEnabled switches to Patrolling and recomputes the path from the
 * current position, so re-enabling resumes toward the current target. Every PerformAction copies
 * the internal state into Character.State.
 */
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;
using Quasar.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    class PatrolBehavior : NPCBehavior
    {
        NPCState state;

        protected float speed;

        protected List<Vector2> patrolPoints;
        public List<Vector2> PatrolPoints { get { return patrolPoints; } }
        protected int patrolPointIndex;

        List<Int2> path;
        int pathIndex;

        long waitStartTime;

        public PatrolBehavior(NPCEntity character, List<Vector2> patrolPoints)
            : this(character, patrolPoints, 1.0f) { }

        public PatrolBehavior(NPCEntity character, List<Vector2> patrolPoints, float multiplier)
            : base(character)
        {
            this.patrolPoints = patrolPoints;
            this.patrolPointIndex = 0;
            // Advancing from index 0 makes the second point the first target.
            nextPatrolPoint();

            this.state = NPCState.PatrolWait;
            this.waitStartTime = Stage.Timer.TotalTime;

            speed = GameGlobals.GuardPatrolSpeed * multiplier;
        }

        protected virtual void nextPatrolPoint()
        {
            patrolPointIndex++;

            if (patrolPointIndex >= patrolPoints.Count)
            {
                // If the last point shares the first point's cell, the list is a closed loop.
                // Index 0 is skipped so the guard does not pause twice on one cell. For example,
                // A, B, C, A wraps from index 3 to index 1 (B).
                if (Stage.WorldPosToCell(patrolPoints[0]) == Stage.WorldPosToCell(patrolPoints[patrolPoints.Count - 1]) && patrolPoints.Count > 0)
                {
                    patrolPointIndex = 1;
                    return;
                }
                patrolPointIndex = 0;
            }
        }

        public override bool CheckPrerequisites()
        {
            // Always eligible, whatever else is happening.
            return true;
        }

        private void calculatePath()
        {
            path = Stage.Paths.GetPath(Stage.WorldPosToCell(Character.Position), Stage.WorldPosToCell(patrolPoints[patrolPointIndex]));
            pathIndex = 0;
        }

        public override void OnEnabled()
        {
            state = NPCState.Patrolling;

            calculatePath();

            base.OnEnabled();
        }

        private void updateWaitOrientation()
        {
            Vector2 targetCell = Stage.WorldPosToCell(patrolPoints[patrolPointIndex]);
            Vector2 currentCell = Stage.WorldPosToCell(Character.Position);
            // The angle from the current cell to the target cell is snapped to one of four
            // directions before being applied.
            Character.Orientation = GameMath.DirectionToAngle(GameMath.AngleTo4Direction(GameMath.VectorAngle(targetCell - currentCell)));
        }

        public override void PerformAction()
        {
            if (state == NPCState.PatrolWait)
            {
                if (Character.Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardPatrolPause)
                {
                    calculatePath();
                    // If there is no path, an empty path, or a path ending on the current cell,
                    // the NPC is already at the target. It moves on to the next point at once
                    // instead of pausing again.
                    if (path == null || path.Count == 0 || path.Last() == Stage.WorldPosToCell(Character.Position))
                    {
                        nextPatrolPoint();
                        calculatePath();
                    }
                    state = NPCState.Patrolling;
                }
                else
                {
                    updateWaitOrientation();
                }
            }
            else
            {
                // path[pathIndex] starts at 0, so the first target is the start cell of the path.
                if (Move(Stage.CellToWorldPos(path[pathIndex]), speed))
                {
                    pathIndex++;

                    // At the end of the path the behavior picks the next point, starts the pause
                    // timer and turns to face the new target.
                    if (pathIndex >= path.Count)
                    {
                        nextPatrolPoint();

                        waitStartTime = Stage.Timer.TotalTime;
                        state = NPCState.PatrolWait;
                        updateWaitOrientation();
                    }
                }
            }
            // Mirrored so code reading the character state, such as FastRotateViewEnemy's
            // orientation check, sees PatrolWait.
            Character.State = state;
        }
    }
}
