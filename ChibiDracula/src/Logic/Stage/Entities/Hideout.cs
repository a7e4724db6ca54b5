/*
 * A hiding spot the player enters and leaves through Interact. It has an optional solid body and
 * an exit point placed half a tile beyond one chosen side. Its Empty/Full state raises the entity
 * state-change event only when the state actually changes. The interaction range comes from the
 * tile size, and the mouse area from its own box.
 */
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage.Components;
using ChibiDracula.Logic.Stage;
using Quasar.Global;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Xml;

namespace ChibiDracula.Logic.Stage.Entities
{
    internal class Hideout : Entity, Interactable, IEntity
    {
        private CollidableComponent collision;

        private HideoutState state;
        public HideoutState State
        {
            get { return state; }
            protected set 
            {
                // The old and new states are compared before assigning, so writing the same state
                // again raises no event. The constructor sets the field directly, so no event
                // fires at creation.
                bool invoke = state != value;
                state = value;
                if (invoke)
                    InvokeStateChange();
            }
        }

        protected Vector2 exitPosition;
        public Vector2 MousePosition
        {
            get { return Position; }
        }

        public Vector2 MouseSize
        {
            get { return Size; }
        }

        public Vector2 ExitPosition
        {
            get { return exitPosition; }
        }

        private string id;
        public string ID
        {
            get { return id; }
        }

        public Hideout(Stage stage, Vector2 startPosition, Vector2 size, string id, int exitDirection, bool collidable)
            : base(stage, startPosition, size)
        {
            this.id = id;
            this.state = HideoutState.Empty;

            if (collidable)
                collision = new CollidableComponent(stage, startPosition, size);

            Vector2 deltaExitPosition = new Vector2();
            // Directions 0, 1 and 2 map to +X, +Y and -X, and any other value falls through to -Y.
            // For a 64-wide hideout with 32-wide tiles, direction 0 puts the exit 32 + 16 = 48
            // units to the right.
            switch (exitDirection)
            {
                case 0: deltaExitPosition.X = size.X * 0.5f + stage.Level.TileSize.X * 0.5f; break;
                case 1: deltaExitPosition.Y = size.Y * 0.5f + stage.Level.TileSize.X * 0.5f; break;
                case 2: deltaExitPosition.X = -size.X * 0.5f - stage.Level.TileSize.X * 0.5f; break;
                case 3:
                default: deltaExitPosition.Y = -size.Y * 0.5f - stage.Level.TileSize.X * 0.5f; break;
            }
            exitPosition = startPosition + deltaExitPosition;
        }

        public override void Update()
        {
            base.Update();
        }

        //Interactable Members
        public virtual float OuterArea
        {
            get { return Stage.Level.TileSize.X * 0.5f; }
        }

        public virtual bool IsEnabled
        {
            get { return true; }
        }

        public virtual void Interact()
        {
            if (State == HideoutState.Empty)
            {
                // The hideout becomes Full only if the player accepts the hide. Leaving always
                // unhides the player and empties the hideout.
                if (Stage.Player.Hide(this))
                    State = HideoutState.Full;
            }
            else
            {
                Stage.Player.Unhide();
                State = HideoutState.Empty;
            }
        }

        public virtual bool IsAvailable
        {
            get { return true; }
        }
    }
}
