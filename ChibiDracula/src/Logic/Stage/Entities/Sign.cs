/*
 * A readable in-level sign. Interacting switches it to Show and asks the stage to display it, and
 * the next Update sets the field back to Hide, so the sign can be read again.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;
using ChibiDracula.Logic.Stage.Components;

namespace ChibiDracula.Logic.Stage.Entities
{
    class Sign : Entity, Interactable, IEntity
    {
        CollidableComponent collision;

        protected string name;
        SignState state;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public SignState State
        {
            get
            {
                return state;
            }
            protected set
            {
                // The state-change event fires only on a real change; assigning the current value
                // again does nothing.
                bool changed = (state != value);
                state = value;
                if (changed)
                {
                    InvokeStateChange();
                }
            }
        }

        public Vector2 MousePosition
        {
            get
            {
                // Mouse picking uses the entity's own position and size.
                return Position;
            }
        }

        public Vector2 MouseSize
        {
            get
            {
                return Size;
            }
        }

        public virtual bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        public Sign(Stage stage, Vector2 startPosition, Vector2 size, string name)
            : base(stage, startPosition, size)
        {
            this.name = name;
            // Goes through the property, so a change event fires if Hide differs from the field's
            // default value.
            State = SignState.Hide;
            collision = new CollidableComponent(stage, startPosition, size);
        }

        public float OuterArea
        {
            get
            {
                // Half a tile width: with 64-unit tiles the outer area is 32.
                return Stage.Level.TileSize.X * 0.5f;
            }
        }

        public void Interact()
        {
            // Prevents a second ShowSign call while the sign is already shown within the same
            // update.
            if (state != SignState.Show)
            {
                State = SignState.Show;
                Stage.ShowSign(this);
            }
        }

        public override void Update()
        {
            base.Update();
            if (state == SignState.Show)
            {
                // Writes the field directly, so no state-change event fires when the sign hides,
                // unlike when it is shown.
                state = SignState.Hide;
            }
        }
    }
}
