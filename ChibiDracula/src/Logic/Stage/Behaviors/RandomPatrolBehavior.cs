/*
 * Picks each next patrol point at random from the list, overriding only how the inherited patrol
 * behavior chooses its index.
 */
using System.Collections.Generic;
using System;
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    internal class RandomPatrolBehavior : PatrolBehavior
    {
        public RandomPatrolBehavior(NPCEntity character, List<Vector2> patrolPoints)
            : base(character, patrolPoints)
        {
        }

        protected override void nextPatrolPoint()
        {
            // With fewer than two points the loop below could never find a different index, so the
            // current index is kept.
            if (patrolPoints.Count < 2)
            {
                return;
            }

            int val;
            do
            {
                val = GameMath.Random.Next(patrolPoints.Count);
            } while (val == patrolPointIndex);
            patrolPointIndex = val;
        }
    }
}
