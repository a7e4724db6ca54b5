/*
 * An enemy placed at the first point of its path, with stun, chase-on-view, noise-patrol and
 * random-patrol behaviors added in that order.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs {
	internal class RandomPatrolEnemy : Enemy {
		public RandomPatrolEnemy(Stage stage,List<Vector2> path)
			: base(stage,path[0]) {
			ruleSet.AddBehavior(new StunBehavior(this));
			ruleSet.AddBehavior(new ChaseOnViewBehavior(this));
			ruleSet.AddBehavior(new NoisePatrolBehavior(this));
			ruleSet.AddBehavior(new RandomPatrolBehavior(this,path));
		}
	}
}
