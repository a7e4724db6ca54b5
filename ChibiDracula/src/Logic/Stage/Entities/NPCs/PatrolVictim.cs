/*
 * Victim that spawns at the first point of its path, which must hold at least one point, and gets
 * noise-making and patrol behaviors over that path.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    internal class PatrolVictim : Victim
    {
        public PatrolVictim(Stage stage, List<Vector2> path)
            : base(stage, path[0])
        {
            ruleSet.AddBehavior(new MakeNoiseBehavior(this));
            ruleSet.AddBehavior(new PatrolBehavior(this, path));
        }
    }
}
