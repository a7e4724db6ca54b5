/*
 * Makes an NPC stunned when an available "Stun" message lies within six tiles of it, then forces
 * it into ChaseTired until GuardStunTime has passed. CheckPrerequisites decides whether the
 * behavior applies. OnEnabled latches the stunned flag and records the start time. PerformAction
 * keeps the state forced and releases the flag once the time is up, and Reset clears the flag.
 */
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    class StunBehavior : NPCBehavior
    {
        public const string StunMsgID = "Stun";
        /// <summary>
        /// Stays true from OnEnabled until the stun time has elapsed, keeping CheckPrerequisites
        /// true without scanning messages again.
        /// </summary>
        private bool stunned = false;
        private long waitTime;

        public StunBehavior(NPCEntity ent)
            : base(ent)
        { }

        public override void Reset()
        {
            stunned = false;
            base.Reset();
        }

        private bool CheckStun()
        {
            if (this.Stage.MessageManager.Count > 0)
            {
                bool withinRange;
                float dist;

                // Check if anything is within an n tile radius
                var distr = this.Stage.Level.TileSize.X * 6.0f;
                // The radius is squared once so it can be compared with squared distances; with
                // 32-unit tiles the radius is 192 and the compared value is 36864.
                distr *= distr;

                foreach (var smsg in this.Stage.MessageManager.Messages)
                {
                    withinRange = false;

                    foreach (var msg in this.Stage.MessageManager.Messages)
                    {
                        if (!(msg.IsAvailable && msg.ID == StunMsgID)) continue;
                        dist = (msg.Position - this.Character.Position).LengthSquared();

                        if (!(dist < distr)) continue;
                        withinRange = true;
                        break;
                    }

                    if (withinRange)
                        return true;
                }
            }

            return false;
        }

        public override void OnEnabled()
        {
            stunned = true;
            // Start of the stun, in the stage timer's units, for PerformAction to measure against.
            waitTime = this.Stage.Timer.TotalTime;
            base.OnEnabled();
        }

        public override bool CheckPrerequisites()
        {
            return stunned ? true : CheckStun();
        }

        public override void PerformAction()
        {
            Character.State = NPCState.ChaseTired;

            // The state is still set to ChaseTired on the frame the flag clears; the next
            // prerequisite check then rescans messages.
            if (this.Stage.Timer.TimeSince(waitTime) > GameGlobals.GuardStunTime)
            {
                stunned = false;
            }
        }
    }
}
