/*
 * Makes an NPC react to noise messages. It picks the nearest available noise within hearing range,
 * consumes it, turns toward it, and pathfinds there. It walks until it is close with a clear line
 * of sight, then waits before giving up. NoiseBehavior holds the search, and NoisePatrolBehavior
 * adds the state machine. CheckNoise's out parameter fills noisePos, which OnEnabled reads to
 * build the path. PerformAction steps Alert to Chase to ChaseWait and clears isPursuing when the
 * pursuit ends.
 */
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;
using Quasar.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    abstract class NoiseBehavior : NPCBehavior
    {
        public const string NoiseTargetID = "NoiseTarget";
        public const string NoiseSourceID = "NoiseSource";

        /// <summary>
        /// Returns true with the position of the closest available "NoiseTarget" message inside
        /// hearing range, and consumes that message. It returns false with Vector2.Zero when
        /// nothing qualifies.
        /// </summary>
        public bool CheckNoise(out Vector2 noisePosition)
        {
            noisePosition = Vector2.Zero;
            if (Stage.MessageManager.Count == 0)
                return false;

            // The squared larger side of the level serves as the starting "closest" bound. The
            // hearing limit below narrows it further.
            float closestDist = Stage.Level.Size.X > Stage.Level.Size.Y ? Stage.Level.Size.X : Stage.Level.Size.Y;
            closestDist = closestDist * closestDist;
            Message nearestNoise = null;
            // Hearing range is tile width × 8, squared so it can be compared with LengthSquared.
            // For example, 64 × 8 = 512, which squares to 262144.
            float maxDist = Stage.Level.TileSize.X * GameGlobals.GuardSoundAwareRadius;
            maxDist *= maxDist;

            foreach (Message mes in Stage.MessageManager.Messages)
            {
                if (mes.IsAvailable)
                {
                    if (mes.ID == NoiseTargetID)
                    {
                        float dist = (mes.Position - Character.Position).LengthSquared();
                        // The test uses strict less-than, so on a tie the first message in
                        // iteration order is kept.
                        if (dist < maxDist && dist < closestDist)
                        {
                            nearestNoise = mes;
                            closestDist = dist;
                        }
                    }
                }
            }

            if (nearestNoise != null)
            {
                noisePosition = nearestNoise.Position;
                // Only the chosen message is consumed. Other noises stay available to other
                // listeners.
                nearestNoise.Consume();
            }
            return (nearestNoise != null);
        }

        public NoiseBehavior(NPCEntity ent)
            : base(ent)
        {

        }
    }

    class NoisePatrolBehavior : NoiseBehavior
    {
        List<Int2> path;
        int pathIndex;

        float minSightDistSq;

        long waitStartTime;

        bool isPursuing;

        Vector2 noisePos;

        public NoisePatrolBehavior(NPCEntity character)
            : base(character)
        {
            noisePos = Vector2.Zero;

            // Visual radius in tiles × tile width × a random factor between 0.5 and 1, then
            // squared. For example, 4 × 64 × 0.75 = 192, which squares to 36864. Each guard draws
            // its own factor, so guards stop at different distances.
            minSightDistSq = character.VisualRadius * Stage.Level.TileSize.X * GameMath.Random.NextFloat(0.5f, 1.0f);
            minSightDistSq *= minSightDistSq;
        }

        public override bool CheckPrerequisites()
        {
            // Short-circuits while pursuing. No new noise is consumed and noisePos is not
            // overwritten in the middle of a pursuit.
            return (isPursuing || CheckNoise(out noisePos));
        }

        public override void Reset()
        {
            // Clearing the flag lets CheckPrerequisites depend on a fresh noise again.
            isPursuing = false;
            base.Reset();
        }

        public override void OnEnabled()
        {
            // The NPC faces the noise straight away, so it looks toward the noise during the Alert
            // pause before moving.
            Character.Orientation = GameMath.VectorAngle(noisePos - Character.Position);
            Int2 followerPos = Stage.WorldPosToCell(Character.Position);
            Int2 noisePosInt = Stage.WorldPosToCell(noisePos);

            // The path runs from cell to cell. A null or one-cell result is caught later by
            // isPathValid and ends the pursuit.
            path = Stage.Paths.GetPath(followerPos, noisePosInt);

            pathIndex = 0;

            isPursuing = true;

            Character.State = NPCState.Alert;

            // Stamped here so the Alert pause counts from the moment the noise was heard.
            this.waitStartTime = Stage.Timer.TotalTime;

            base.OnEnabled();
        }

        private bool isPathValid()
        {
            // At least two cells are needed because Chase always moves toward path[pathIndex + 1].
            return path != null && path.Count > 1;
        }

        private bool isCharacterCloseToNoise()
        {
            Vector2 dest = Stage.CellToWorldPos(path.Last());

            Vector2 distVec = Character.Position - dest;

            float distSq = distVec.LengthSquared();

            // Stopping requires both being within minSightDistSq of the last path cell and a clear
            // raycast to it.
            if (distSq <= minSightDistSq && Stage.TryRaycast(Character.Position, dest, true))
                return true;

            return false;
        }

        public override void PerformAction()
        {
            if (isPursuing)
            {
                switch (Character.State)
                {
                    case NPCState.Alert:
                        // The NPC stands alert for GuardSoundAlertTime before it starts to chase.
                        if (Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardSoundAlertTime)
                        {
                            Character.State = NPCState.Chase;
                        }
                        break;

                    case NPCState.Chase:
                        if (isPathValid())
                        {
                            if (isCharacterCloseToNoise())
                            {
                                pathIndex = 0;
                                Character.State = NPCState.ChaseWait;
                                waitStartTime = Stage.Timer.TotalTime;
                            }
                            else
                            {
                                // The NPC heads for the cell after the current index. The index
                                // advances only when Move returns true.
                                if (Move(Stage.CellToWorldPos(path[pathIndex + 1]), GameGlobals.GuardChaseSpeed))
                                {
                                    pathIndex++;
                                }
                            }
                        }
                        else
                        {
                            // An unusable path ends the pursuit, so the next CheckPrerequisites
                            // needs a new noise.
                            isPursuing = false;
                        }
                        break;

                    case NPCState.ChaseWait:
                        // After GuardWaitAfterChase the flag clears and the behavior stops
                        // claiming the NPC.
                        if (Stage.Timer.TimeSince(waitStartTime) > GameGlobals.GuardWaitAfterChase)
                        {
                            isPursuing = false;
                        }
                        break;
                }
            }
        }
    }
}
