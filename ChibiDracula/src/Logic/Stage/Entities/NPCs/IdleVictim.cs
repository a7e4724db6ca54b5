/*
 * A victim that starts asleep with an idle behavior, facing 225 degrees plus a random fraction of
 * a quarter turn. It turns only while being eaten or dead; in every other state UpdateOrientation
 * skips the base update and keeps that facing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using ChibiDracula.Logic.Stage.Behaviors;
using Quasar;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    class IdleVictim : Victim
    {
        public IdleVictim (Stage stage, Vector2 startPos) :
            base (stage, startPos)
        {
            ruleSet.AddBehavior(new IdleBehavior(this));

            isSleeping = true;

            Orientation = MathHelper.ToRadians(225) + MathHelper.PiOver2 * GameMath.Random.NextFloat();
        }

        protected override void UpdateOrientation()
        {
            if (State == NPCState.BeingEaten || State == NPCState.Dead)
            {
                base.UpdateOrientation();
            }
        }
    }
}
