/*
 * Renders an exit hideout as a door sprite with a glow sprite drawn at the same offset. It makes
 * the glow pulse while the exit entity reports that it can be left. The constructor builds both
 * meshes from one atlas and shader, and each update only adjusts the glow's alpha before handing
 * over to the base behaviour.
 */
using System;

using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Scenes;
using ChibiDracula.Scenes;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Items.Game;

namespace ChibiDracula.Items.Game
{
    /// <summary>
    /// Exit item.
    /// </summary>
    class ExitItem : EntityItem
    {
        private ExitHideout exit;
        private Sized2DRectangleMesh glow;

        /// <summary>
        /// Inits the exit item.
        /// </summary>
        /// <param name="exit">Exit entity.</param>
        /// <param name="scene">Scene.</param>
        public ExitItem(ExitHideout exit, StageScene scene) : base(exit, scene)
        {
            this.exit = exit;
            AtlasDefinition atlas = AtlasManager.Atlas["Interactive"];
            Sized2DRectangleMesh door = new Sized2DRectangleMesh(atlas, "Exit");
            door.Shader = ShaderManager.Shaders["GUI"];
            // Lifts the door by 35% of the entity height, so an exit 100 units tall draws its door
            // 35 units up.
            door.Offset = new Vector2(0, -exit.Size.Y * 0.35f);
            addMesh(door);
            glow = new Sized2DRectangleMesh(atlas, "Exit_Decoration");
            glow.Shader = ShaderManager.Shaders["GUI"];
            glow.Offset = door.Offset;
            addMesh(glow);
            glow.Alpha = 0;
        }

        /// <summary>
        /// Main behavior.
        /// </summary>
        protected override void DoUpdate()
        {
            if (exit.CanExit)
            {
                // TotalTime is divided by 1000 and doubled, so alpha swings between 0.5 and 1.0
                // around 0.75.
                glow.Alpha = (float)Math.Sin(exit.Stage.Timer.TotalTime * 2 / 1000.0f) * 0.25f + 0.75f;
            }

            base.DoUpdate();
        }
    }
}
