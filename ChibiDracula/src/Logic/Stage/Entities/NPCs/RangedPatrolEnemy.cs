/*
 * An enemy that starts at the first point of its patrol path and sees within a 90 degree field of
 * view out to the ranged guard radius. It gets stun, ranged, noise-patrol and patrol behaviours,
 * added in that order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class RangedPatrolEnemy : Enemy
    {
        /// <summary>
        /// path[0] is read before anything else, so the path must hold at least one point.
        /// </summary>
        public RangedPatrolEnemy(Stage stage, List<Vector2> path)
            : base(stage, path[0])
        {
            this.FOV = MathHelper.PiOver2;
            this.VisualRadius = GameGlobals.GuardVisualRangedRadius;
            this.ruleSet.AddBehavior(new Logic.Stage.Behaviors.StunBehavior(this));
            this.ruleSet.AddBehavior(new Behaviors.RangedBehavior(this));
            this.ruleSet.AddBehavior(new Behaviors.NoisePatrolBehavior(this));
            this.ruleSet.AddBehavior(new Behaviors.PatrolBehavior(this, path));
        }
    }


}
