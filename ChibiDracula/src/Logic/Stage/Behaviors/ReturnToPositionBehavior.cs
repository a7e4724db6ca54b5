/*
 * Moves an NPC back to a stored position along a grid path. OnEnabled computes the path from the
 * NPC's current cell to the target cell and restarts at its first node. CheckPrerequisites keeps
 * the behavior active until the path is used up or the NPC is near the target. PerformAction walks
 * node by node at patrol speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ChibiDracula.Logic.Stage.Behaviors
{
    /// <summary>
    /// Return to the last patrol/watch position
    /// </summary>
    class ReturnToPositionBehavior : NPCBehavior
    {
        private List<Int2> path;
        private int pathIndex=0;
        private Vector2 target;


        public ReturnToPositionBehavior(NPCEntity ent, Vector2 position)
            : base(ent)
        {
            this.target = position;
        }

        public override void Reset()
        {
            this.path = null;

            base.Reset();
        }

        public override void OnEnabled()
        {
            // The path is only computed here, so PerformAction relies on OnEnabled having run
            // after Reset cleared it.
            this.path = this.Stage.Paths.GetPath(this.Stage.WorldPosToCell(this.Character.Position), this.Stage.WorldPosToCell(this.target));
            this.pathIndex = 0;

            base.OnEnabled();
        }

        public override bool CheckPrerequisites()
        {
            if (this.path != null && this.pathIndex >= this.path.Count)
                return false;

            // Squared distance is compared with a plain 0.1 × tile width. With a tile width of 64,
            // this stops within about 2.5 units.
            return (this.target - this.Character.Position).LengthSquared() > this.Stage.Level.TileSize.X * 0.1f;
        }

        public override void PerformAction()
        {
            this.Character.State = NPCState.Patrolling;
            if (this.pathIndex >= this.path.Count)
                return;

            // Advances to the next node only once Move reports it has reached the current one.
            if (this.Move(this.Stage.CellToWorldPos(this.path[this.pathIndex]), GameGlobals.GuardPatrolSpeed))
                this.pathIndex++;
        }

    }
}
