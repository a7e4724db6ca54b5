/*
 * Shows a trap-door hideout as a sprite from the "Interactive" atlas that switches between an
 * empty and a full tile as the trap's state changes. The constructor builds the sprite and a
 * wobble behaviour, then subscribes to the trap's state-change and interact events. The handlers
 * play the hide sound, swap the tile and start the wobble.
 */
using System;
using ChibiDracula.Behaviors;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Scenes;
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Shaders;
using Quasar.Textures;
using Quasar.Xml;

namespace ChibiDracula.Items.Game
{
    class TrapDoorItem : EntityItem
    {
        private WobbleBehavior wobble;
        private TrapDoor trap;
        private string emptyAtlasId;
        private string fullAtlasId;
        private Sized2DRectangleMesh sprite;
        private AtlasDefinition atlas;

        public TrapDoorItem(TrapDoor trap, StageScene stageScene)
            :base (trap, stageScene)
        {
            this.trap = trap;
            atlas = AtlasManager.Atlas["Interactive"];
            GenerateAtlasIds();
            sprite = new Sized2DRectangleMesh(atlas, emptyAtlasId);
            sprite.FirstMaterial.SetForcedAlpha(true);
            sprite.Shader = ShaderManager.Shaders["GUI"];
            addMesh(sprite);

            wobble = new WobbleBehavior(0.5f);
            addBehavior(wobble);

            trap.OnStateChange += new Action<Logic.Stage.Entity>(OnStateChange);
            trap.OnInteract += new Action<TrapDoor>(trap_OnInteract);
        }

        void trap_OnInteract(TrapDoor obj)
        {
            wobble.Start();
        }

        private void GenerateAtlasIds()
        {
            // Tile names come from the trap's ID: the empty tile uses the ID as is and the full
            // tile adds "_Full", so the atlas must contain both.
            emptyAtlasId = trap.ID;
            fullAtlasId = trap.ID + "_Full";
        }

        private void OnStateChange(Logic.Stage.Entity ent)
        {
            // The sound plays on every state change, both into and out of the hideout. Only
            // becoming Full also wobbles; any other state shows the empty tile.
            PlaySound("Player/Hide");
            
            if (trap.State == HideoutState.Full)
            {
                wobble.Start();
                sprite.SetTile(atlas, fullAtlasId);
                return;
            }

            sprite.SetTile(atlas, emptyAtlasId);
        }
    }
}
