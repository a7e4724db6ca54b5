/*
 * Defines NPCs the player can drink from. A Victim gets a random Male or Female Id, a square
 * collider that follows it, and enlarged mouse bounds. Interact lets the player drink, switching
 * the victim to BeingEaten and timing it; Update turns it Dead once the drink time has passed.
 * While being eaten or dead it faces the player. SleepWalkerVictim starts asleep and patrols a
 * given path.
 */
using System;
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;
using Quasar.Global;
using ChibiDracula.Logic.Stage.Components;

namespace ChibiDracula.Logic.Stage.Entities.NPCs
{
    abstract class Victim : NPCEntity, Interactable, IEntity
    {
        long waitTime;
        private CollidableComponent collision;

        public Victim(Stage stage, Vector2 startPos)
            : base(stage, startPos, stage.Level.TileSize.X*0.45f)
        {
            Id = GameMath.Random.NextBool() ? "Male" : "Female";
            collision = new CollidableComponent(stage, startPos, new Vector2(Radius * 2), false);
        }

        public Vector2 MousePosition { get { return Position + new Vector2(0, Radius * 0.5f); } }

        public Vector2 MouseSize { get { return Size + new Vector2(0, Radius); } }
        public float OuterArea
        {
            get { return (Stage.Level.TileSize.X * 0.5f); }
        }


        public void Interact()
        {
            if (Stage.Player.Drink(this))
            {
                // A victim caught while alert makes noise and reports the player before being
                // eaten.
                if (State == NPCState.Alert)
                {
                    MakeNoise();
                    Stage.SetPlayerDetected();
                }
                   
                State = NPCState.BeingEaten;
                // waitTime marks when drinking began; Update compares the time since then with
                // GameGlobals.PlayerDrinkTime.
                waitTime = Stage.Timer.TotalTime;
                collision.Enabled = false;
            }
        }
        protected override void UpdateOrientation()
        {
            if (State == NPCState.BeingEaten || State == NPCState.Dead)
            {
                Orientation = GameMath.VectorAngle(Stage.Player.Position - this.Position);
            }
            else
            {
                base.UpdateOrientation();
            }
        }

        public virtual bool IsEnabled
        {
            get
            {
                return IsAlive;
            }
        }

        public override void Update()
        {
            // The elapsed time must be strictly greater than the drink time, and the base update
            // then runs with the new state.
            if (State == NPCState.BeingEaten && Stage.Timer.TimeSince(waitTime) > GameGlobals.PlayerDrinkTime)
            {
                State = NPCState.Dead;
            }

            base.Update();

            // Keeps the collider on the victim after the base update has moved it.
            collision.Position = this.Position;
        }
        public override int GetUpdatePriority()
        {
            return (int)UpdatePriority.Victim;
        }

        public bool IsAvailable
        {
            get { return this.IsAlive; }
        }
    }

    class SleepWalkerVictim : Victim
    {
        public SleepWalkerVictim(Stage stage, List<Vector2> path) :
            base(stage, path[0])
        {
            isSleeping = true;

            ruleSet.AddBehavior(new PatrolBehavior(this, path));
        }
    }
}
