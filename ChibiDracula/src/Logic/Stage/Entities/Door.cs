/*
 * A door entity the player can interact with. A closed or locked door blocks movement through its
 * collision component, and Interact opens it, spending one of the player's keys if it was locked.
 * State changes raise InvokeStateChange only when the value actually changes.
 */
using Microsoft.Xna.Framework;

using ChibiDracula.Logic.Stage.Entities.NPCs;
using ChibiDracula.Logic.Stage.Components;
using ChibiDracula.Meshes;
using ChibiDracula.Logic.Path;
using Quasar;
using Quasar.Global;

namespace ChibiDracula.Logic.Stage.Entities
{
    public enum DoorState
    {
        Open,
        Closed,
        Locked,
    }

    class Door : Entity, Interactable
    {
        CollidableComponent collision;
        DoorState state;

        public DoorState State
        {
            get { return state; }
            protected set
            {
                // Assigning the same state again fires no event.
                bool sendEvent = (state != value);
                state = value;

                if (sendEvent)
                {
                    InvokeStateChange();
                }
            }
        }

        #region Interactable Methods

        public Vector2 MousePosition
        {
            get { return Position; }
        }

        public Vector2 MouseSize
        {
            get { return Size; }
        }

        public virtual bool IsEnabled
        {
            // An open door no longer offers interaction.
            get { return state != DoorState.Open; }
        }

        public bool IsAvailable
        {
            // A locked door is available only while the player holds at least one key.
            get { return state != DoorState.Locked || Stage.Player.Keys > 0; }
        }

        #endregion

        public Door(Stage stage, Vector2 startPosition, Vector2 size, bool isLocked)
            : base(stage, startPosition, size)
        {
            state = isLocked ? DoorState.Locked : DoorState.Closed;

            collision = new CollidableComponent(stage, startPosition, size);
            collision.IsViewable = false;
        }

        public float OuterArea
        {
            // Half the level's tile width.
            get { return Stage.Level.TileSize.X * 0.5f; }
        }

        public void Interact()
        {
            if (IsAvailable)
            {
                // The locked check must run before State changes, or the key would never be spent.
                if (State == DoorState.Locked)
                {
                    Stage.Player.UseKey();
                }

                State = DoorState.Open;
                // Disabling the collision lets entities pass through the open door.
                collision.Enabled = false;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override int GetUpdatePriority()
        {
            return (int)UpdatePriority.Door;
        }
    }
}
