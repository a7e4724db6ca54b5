/*
 * Builds a victim that escapes the player along its patrol points, returns to its first patrol
 * point and rotates through rotList, keeping its facing unchanged while in PatrolWait.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.Particles;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class RunawayVictim : Victim
    {
        public RunawayVictim(Stage stage, List<Vector2> patrolPoints, List<int> rotList)
            : base(stage, patrolPoints[0])
        {
            ruleSet.AddBehavior(new EscapePlayerBehavior(this, patrolPoints));
            // The return target is the first patrol point shifted half a tile on both axes: with
            // 64x64 tiles, (128, 64) becomes (160, 96). patrolPoints must hold at least one point.
            ruleSet.AddBehavior(new ReturnToPositionBehavior(this, patrolPoints[0] + stage.Level.TileSize * .5f));
            ruleSet.AddBehavior(new RotateBehavior(this, rotList));
        }

        protected override void UpdateOrientation()
        {
            if (State == NPCState.PatrolWait) return;
            base.UpdateOrientation();
        }


    }
}
