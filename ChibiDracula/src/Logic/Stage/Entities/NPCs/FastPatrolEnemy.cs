/*
 * An enemy that starts at the first point of its patrol path and gets stun, chase-on-sight, noise
 * and patrol behaviors; the chase and patrol behaviors are built with 1.25 as their extra
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Xml;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class FastPatrolEnemy : Enemy
    {
        /// <summary>
        /// The path needs at least one point, because path[0] is read first.
        /// </summary>
        public FastPatrolEnemy(Stage stage, List<Vector2> path)
            : base(stage, path[0])
        {
            ruleSet.AddBehavior(new StunBehavior(this));
            ruleSet.AddBehavior(new ChaseOnViewBehavior(this, GameGlobals.GuardFastMultiplier));
            ruleSet.AddBehavior(new NoisePatrolBehavior(this));
            ruleSet.AddBehavior(new PatrolBehavior(this, path, GameGlobals.GuardFastMultiplier));

            switch (stage.Parameters.Level.World.Index)
            {
                case 0:
                    // Only world index 0 changes the Id; other worlds keep the Male default.
                    Id = "Female"; break;
            }
        }
    }
}
