/*
 * Raises OnTouch when a living, unhidden player's box overlaps an entity's box grown by an outer
 * margin. It can also require a clear tile line between the two. A one-shot instance stops
 * checking after its first trigger; other instances fire on every update while the boxes overlap.
 */
using System;
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage.Entities;

namespace ChibiDracula.Logic.Stage.Components
{
    internal class TouchableComponent
    {
        private float outerArea;
        private bool oneShot;
        private bool requireLineOfSight;

        //Variables
        private bool triggered;

        private Action OnTouchDelegate;
        public event Action OnTouch { add { OnTouchDelegate += value; } remove { OnTouchDelegate -= value; } }


        //Constructor
        public TouchableComponent(float outerArea, bool oneShot, bool requireLineOfSight)
        {
            this.oneShot = oneShot;
            this.requireLineOfSight = requireLineOfSight;
            triggered = false;
            this.outerArea = outerArea;
        }

        //Methods
        public void Update(Entity ent)
        {
            Player player = ent.Stage.Player;

            if (triggered && oneShot)
                return;

            if (player.IsAlive && player.State != PlayerState.Hidden)
            {
                // The margin is added to the full size, so each side grows by half of it. A
                // 32-unit entity with outerArea 16 reaches 24 units from its center.
                Vector2 entSize = ent.Size + new Vector2(outerArea);
                if (Entity.DoRectsCollide(ent.Position, entSize, player.Position, player.Size))
                {
                    if (!requireLineOfSight || ent.Stage.Paths.TryTileCast(ent.Stage.WorldPosToCell(ent.Position), ent.Stage.WorldPosToCell(player.Position), true))
                    {
                        // Triggered is set before the event is raised, so a handler already sees a
                        // one-shot instance as spent.
                        triggered = true;

                        if (OnTouchDelegate != null)
                            OnTouchDelegate();
                    }
                }
            }
        }
    }
}
