using System;
using Quasar.Scenes;
using Quasar.Global;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage
{
    /// --------------------------------------------------
    /// <summary>
    /// In-game behavior for enemies.
    /// </summary>
    /// --------------------------------------------------
    abstract class Behavior
    {
        // --------------------------------------------------
        /// <summary>
        /// THis behavior was enabled last time?
        /// </summary>
        // --------------------------------------------------
        private bool lastCheck = false;

        // --------------------------------------------------
        /// <summary>
        /// Update behavior.
        /// </summary>
        // --------------------------------------------------
        public bool Update()
        {
            bool prerequisites = CheckPrerequisites();
            if (prerequisites)
            {
                if (lastCheck == false)
                    this.OnEnabled();
                PerformAction();
            }
            lastCheck = prerequisites;
            return prerequisites;
        }

        // --------------------------------------------------
        /// <summary>
        /// Checks if the behavior may happen right now.
        /// </summary>
        // --------------------------------------------------
        public abstract bool CheckPrerequisites();

        // --------------------------------------------------
        /// <summary>
        /// Perform the behavior, if this behavior is active.
        /// </summary>
        // --------------------------------------------------
        public abstract void PerformAction();

        // --------------------------------------------------
        /// <summary>
        /// Get the sound of this behavior
        /// </summary>
        // --------------------------------------------------
        public virtual String GetSoundName()
        {
            return null;
        }

        // --------------------------------------------------
        /// <summary>
        /// Get the animation of this behavior.
        /// </summary>
        // --------------------------------------------------
        public virtual String GetAnimationName()
        {
            return null;
        }

        // --------------------------------------------------
        /// <summary>
        /// Enabled was turned on.
        /// </summary>
        // --------------------------------------------------
        public virtual void OnEnabled()
        {
        }

        // --------------------------------------------------
        /// <summary>
        /// Reset the behavior's parameters.
        /// </summary>
        // --------------------------------------------------
        public virtual void Reset()
        {
            lastCheck = false;
        }
    }
}
