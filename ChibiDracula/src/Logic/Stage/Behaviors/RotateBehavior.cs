/*
 * Turns an NPC in quarter-turn steps through a list of orientation indices, holding each one for a
 * fixed pause. The constructor fills an empty list with 0 to 3 and applies the first entry. Each
 * PerformAction marks the NPC as PatrolWait. Once the pause has elapsed since the last turn, it
 * advances to the next entry, wrapping at the end, and applies it. OnEnabled reapplies the current
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    /// --------------------------------------------------
    /// <summary>
    /// Rotate in 90 degree angles.
    /// </summary>
    /// --------------------------------------------------
    class RotateBehavior : NPCBehavior
    {
        // --------------------------------------------------
        /// <summary>
        /// Preset time
        /// </summary>
        // --------------------------------------------------
        private long waitTime;

        // --------------------------------------------------
        /// <summary>
        /// For example, 0 1 2 1
        /// </summary>
        // --------------------------------------------------
        private int rotIndex;
        /// <summary>
        /// Orientation indices visited in order; an entry n becomes n mod 4 quarter turns.
        /// </summary>
        private List<int> rotList;

        // --------------------------------------------------
        /// <summary>
        /// Time to wait between rotations.
        /// </summary>
        // --------------------------------------------------
        private float pauseTime;

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="rotationList"></param>
        // --------------------------------------------------
        public RotateBehavior(NPCEntity character, List<int> rotationList)
            : this (character, rotationList, 1.0f)
        {
        }

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="rotationList"></param>
        /// <param name="multiplier"></param>
        // --------------------------------------------------
        public RotateBehavior(NPCEntity character, List<int> rotationList, float multiplier)
            : base(character)
        {
            // A larger multiplier shortens the pause; for example 2 halves GuardRotatePause. Under
            // float division a multiplier of 0 gives an infinite pause.
            pauseTime = GameGlobals.GuardRotatePause / multiplier;
            waitTime = this.Stage.Timer.TotalTime;
            rotIndex = 0;
            rotList = rotationList;
            // An empty list is filled in place with 0, 1, 2, 3, so the caller's list changes too
            // and the NPC cycles through all four directions.
            if (rotList.Count <= 0)
            {
                rotList.Add(0);
                rotList.Add(1);
                rotList.Add(2);
                rotList.Add(3);
            }

            applyRotation();
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the NPC may move.
        /// </summary>
        // --------------------------------------------------
        public override bool CheckPrerequisites()
        {
            // Always true, so Update runs PerformAction on every call and calls OnEnabled only on
            // the first call after construction or Reset.
            return true;
        }

        // --------------------------------------------------
        /// <summary>
        /// Performs the wait time and rotation checks.
        /// </summary>
        // --------------------------------------------------
        public override void PerformAction()
        {
            // The state is written on every action, so the NPC reports PatrolWait while this
            // behavior runs.
            this.Character.State = NPCState.PatrolWait;

            // With a single entry the NPC never turns and keeps that orientation.
            if (rotList.Count > 1)
            {
                // Wait until you can rotate again ...
                if (this.Stage.Timer.TimeSince(waitTime) >= pauseTime)
                {
                    // Rotate
                    rotIndex++;
                    // Wraps to the first entry; with the list 0 1 2 1 the orientations repeat as
                    // 0, 1, 2, 1, 0, and so on.
                    if (rotIndex >= rotList.Count)
                        rotIndex = 0;
                    applyRotation();

                    // Wait
                    waitTime = this.Stage.Timer.TotalTime;
                }
            }
        }

        #region Overrides
        // --------------------------------------------------
        /// <summary>
        /// Enable on reset.
        /// </summary>
        // --------------------------------------------------
        public override void OnEnabled()
        {
            // Restores the orientation of the current entry when the behavior becomes active
            // again.
            applyRotation();
            base.OnEnabled();
        }
        #endregion

        #region Private Methods
        // --------------------------------------------------
        /// <summary>
        /// Applies the currently set rotation to the character.
        /// </summary>
        // --------------------------------------------------
        private void applyRotation()
        {
            // The C# remainder keeps the sign, so an entry of 5 gives 1 (a quarter turn) while -1
            // gives -1 (minus a quarter turn).
            int pos = rotList[rotIndex] % 4;
            Character.Orientation = MathHelper.PiOver2 * pos;
        }
        #endregion
    }
}
