/*
 * An enemy that starts at the first point of its path and gets stun, chase-on-sight, noise-patrol
 * and path-patrol behaviors, added to its rule set in that order.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
	internal class PatrolEnemy : Enemy
	{
		/// <summary>
		/// path must contain at least one point, because path[0] is read before anything else.
		/// </summary>
		public PatrolEnemy(Stage stage, List<Vector2> path) : base(stage, path[0])
		{
			this.ruleSet.AddBehavior(new StunBehavior(this));
			this.ruleSet.AddBehavior(new ChaseOnViewBehavior(this));
			this.ruleSet.AddBehavior(new NoisePatrolBehavior(this));
			this.ruleSet.AddBehavior(new PatrolBehavior(this, path));

			// Only world index 1 changes the Id, to "Female"; other worlds keep the base Id.
			switch (stage.Parameters.Level.World.Index)
			{
				case 1:
					this.Id = "Female";
					break;

			}
		}
	}
}
