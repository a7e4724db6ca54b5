/*
 * A victim that can raise noise alarms and otherwise runs RotateBehavior over rotList.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs {
	internal class RotateViewVictim : Victim {
		public RotateViewVictim(Stage stage,Vector2 startPos,List<int> rotList)
			: base(stage,startPos) {
			ruleSet.AddBehavior(new MakeNoiseBehavior(this));
			ruleSet.AddBehavior(new RotateBehavior(this,rotList));
		}

		/// <summary>
		/// The base orientation update is skipped while in PatrolWait.
		/// </summary>
		protected override void UpdateOrientation() {
			if(State != NPCState.PatrolWait)
				base.UpdateOrientation();
		}
	}
}
