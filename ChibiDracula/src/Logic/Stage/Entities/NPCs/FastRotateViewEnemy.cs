/*
 * Builds a rotating guard with faster reactions. The constructor registers stun, fast chase on
 * sight, noise pursuit, return to start and fast rotation behaviors, in that order. In world index
 * 0 it sets the Id to "Female". Its orientation update skips the base logic while the guard is in
 * PatrolWait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage.Behaviors;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class FastRotateViewEnemy : Enemy
    {
        public FastRotateViewEnemy(Stage stage, Vector2 startingPos, List<int> rotList)
            : base(stage, startingPos)
        {
            ruleSet.AddBehavior(new StunBehavior(this));
            ruleSet.AddBehavior(new ChaseOnViewBehavior(this, GameGlobals.GuardFastMultiplier));
            ruleSet.AddBehavior(new NoisePatrolBehavior(this));
            ruleSet.AddBehavior(new ReturnToPositionBehavior(this, startingPos));
            ruleSet.AddBehavior(new RotateBehavior(this, rotList, GameGlobals.GuardFastMultiplier));
            
            // Only world 0 sets an Id here. Other worlds keep whatever Id the Enemy base assigns.
            switch (stage.Parameters.Level.World.Index)
            {
                case 0:
                    Id = "Female";
                    break;
            }
        }

        protected override void UpdateOrientation()
        {
            // During PatrolWait the base update is skipped, leaving the orientation as other code
            // set it.
            if (State != NPCState.PatrolWait)
                base.UpdateOrientation();
        }
    }
}
