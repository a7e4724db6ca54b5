/*
 * An enemy whose rule set gets stun, chase-on-view, noise patrol, return-to-start and rotate
 * behaviors, the last one fed the given rotation list. It keeps its current facing while in the
 * patrol wait state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class RotateViewEnemy : Enemy
    {
        public RotateViewEnemy(Stage stage, Vector2 startingPos, List<int> rotList) : base(stage, startingPos)
        {
            ruleSet.AddBehavior(new StunBehavior(this));
            ruleSet.AddBehavior(new ChaseOnViewBehavior(this));
            ruleSet.AddBehavior(new NoisePatrolBehavior(this));
            ruleSet.AddBehavior(new ReturnToPositionBehavior(this, startingPos));
            ruleSet.AddBehavior(new RotateBehavior(this, rotList));

            switch (stage.Parameters.Level.World.Index)
            {
                case 0:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    break;
                // Only world index 1 changes Id; every other index keeps the Id set by the base
                // constructor.
                case 1:
                    Id = "Female";
                    break;
            }
        }

        protected override void UpdateOrientation()
        {
            // Skipping the base update leaves Orientation as it was for the whole wait.
            if (State == NPCState.PatrolWait)
                return;

            base.UpdateOrientation();
        }
    }
}
