/*
 * Models a trap door as a one-tile hideout that sends the player to another trap door. Interacting
 * with an empty door the player touches hides the player in the door the stage names as next,
 * marks that door Full and raises OnInteract. Interacting with a door that is not Empty unhides
 * the player and empties it. Doors order by their tag strings.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.Meshes;
using Quasar.Particles;

namespace ChibiDracula.Logic.Stage.Entities
{

    class TrapDoor : Hideout, IComparable<TrapDoor>
    {
        #region Constants and Fields

        private string tag;

        private event Action<TrapDoor> interact;

        #endregion

        #region Properties

        public string Tag { get { return tag; } }

        public event Action<TrapDoor> OnInteract
        {
            add
            {
                interact += value;
            }

            remove
            {
                interact -= value;
            }
        }

        #endregion

        #region Constructors

        public TrapDoor(Stage stage, Vector2 position, string id, string tag)
            : base(stage, position, stage.Level.TileSize, id, 3, false)
        {
            this.tag = tag;
            // The exit position is the door's own position.
            this.exitPosition = position;
        }

        #endregion

        #region Entity Support

        public override float OuterArea { get { return 0f; } }

        public override void Interact()
        {
            if (State == HideoutState.Empty)
            {
                var trapDoor = this.Stage.GetNextTrapDoor(this);
                // The destination is looked up first; nothing changes unless the player overlaps
                // this door and Hide into the destination succeeds.
                if (Entity.DoEntitiesCollide(this, this.Stage.Player))
                {
                    if (this.Stage.Player.Hide(trapDoor))
                    {
                        this.State = HideoutState.Empty;
                        trapDoor.State = HideoutState.Full;
                        if (interact != null)
                            interact(this);
                    }
                }

                return;
            }
            // Reached when this door is not Empty: the player is unhidden and the door emptied.
            this.Stage.Player.Unhide();
            this.State = HideoutState.Empty;
        }

        public override bool IsAvailable { get { return true; } }

        #region IComparable<TrapDoor> Members

        public int CompareTo(TrapDoor other)
        {
            // Ordering follows string comparison of the tags, so a door tagged "A" sorts before
            // one tagged "B".
            return Tag.CompareTo(other.Tag);
        }

        #endregion

        #endregion
    }
}
