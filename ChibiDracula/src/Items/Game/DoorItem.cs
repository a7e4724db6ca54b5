/*
 * Shows a door entity as a skinned 3D model, chosen from the door's lock state and the stage's
 * world. It plays an opening animation and a door sound when the entity reports a state change.
 * The model's animation clock is the stage timer, and each update resets the model to a fixed tilt
 * about the X axis.
 */
using System;
using System.Linq;
using Quasar;
using ChibiDracula.Scenes;
using Quasar.Meshes;
using Quasar.Xml;
using ChibiDracula.Logic.Stage.Entities;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Items.Game
{
    internal class DoorItem : EntityItem
    {
        #region Variables
        // --------------------------------------------------
        /// <summary>
        /// Model item
        /// </summary>
        // --------------------------------------------------
        private RenderItem modelItem;

        // --------------------------------------------------
        /// <summary>
        /// Skinned mesh
        /// </summary>
        // --------------------------------------------------
        private SkinnedMesh skinnedMesh;

        // --------------------------------------------------
        /// <summary>
        /// The door entity.
        /// </summary>
        // --------------------------------------------------
        private Door door;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="door"></param>
        /// <param name="stageScene"></param>
        public DoorItem(Door door, StageScene stageScene)
            : base(door, stageScene)
        {
            this.door = door;
            // Every state change the door raises plays the "Open" animation and the door sound,
            // whatever the new state is.
            door.OnStateChange += door_OnStateChange;
            String world = door.Stage.Parameters.Level.World.Id;
            // The model name is the base name plus the world Id; for example a locked door in
            // world "2" loads "Objects/DoorLocked2". The choice is made once here, so a later
            // state change keeps this model.
            modelItem = ModelLoader.LoadModelDefinition((door.State == Logic.Stage.Entities.DoorState.Locked ? "Objects/DoorLocked" : "Objects/Door") + world);
            addChild(modelItem);
            // The state-change handler uses this cast result to set the animation.
            skinnedMesh = modelItem.Mesh as SkinnedMesh;
            // Tying the mesh to the stage timer makes its animation advance with stage time.
            skinnedMesh.Timer = door.Stage.Timer;
            // Shifts the model down by half the tile height on Y relative to this item.
            modelItem.Transform.Translation = new Vector3(0, -door.Stage.Level.TileSize.Y / 2, 0);
        }

        #region Door State Change Handling
        // --------------------------------------------------
        /// <summary>
        /// Player opens/closes door.
        /// </summary>
        /// <param name="obj"></param>
        // --------------------------------------------------
        void door_OnStateChange(Logic.Stage.Entity obj)
        {
            skinnedMesh.SetAnimation("Open");
            stageScene.SoundManager.Play("Stage/Door", this.Transform.Translation);
        }
        #endregion

        #region Updating
        // --------------------------------------------------
        /// <summary>
        /// Update.
        /// </summary>
        // --------------------------------------------------
        protected override void DoUpdate()
        {
            // Override rotation from billboard
            modelItem.Transform.Rotation = Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(Vector3.UnitX, 0.5105088f);

            // The rotation set just above replaces whatever rotation the model had before the base
            // update runs, on every update.
            base.DoUpdate();
        }
        #endregion
    }
}
