/*
 * Builds a ranged enemy with a 90-degree view cone and the ranged visual radius. Its behaviors are
 * stun, ranged attack, noise patrol, return to its starting position and rotation through rotList,
 * added in that order.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;
namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class RangedRotateViewEnemy: Enemy
    {
        public RangedRotateViewEnemy(Stage stage, Vector2 startingPos, List<int> rotList)
             : base(stage, startingPos)
        {
            FOV = MathHelper.PiOver2;
            VisualRadius = GameGlobals.GuardVisualRangedRadius;//Set Visual Range of enemy

            ruleSet.AddBehavior(new StunBehavior(this));
            ruleSet.AddBehavior(new RangedBehavior(this));
            ruleSet.AddBehavior(new NoisePatrolBehavior(this));
            ruleSet.AddBehavior(new ReturnToPositionBehavior(this, startingPos));
            ruleSet.AddBehavior(new RotateBehavior(this, rotList));
        }

        protected override void UpdateOrientation()
        {
            // While in PatrolWait, the base orientation update is skipped and the facing is left
            // as it is.
            if (State == NPCState.PatrolWait) return;
            base.UpdateOrientation();
        }
    }
}
