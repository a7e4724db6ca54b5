/*
 * Renders a sign entity as a static signpost sprite and wobbles it when the sign switches to its
 * Hide state. The constructor builds the mesh from the "Interactive" atlas using the GUI shader,
 * adds a wobble behavior and subscribes to the sign's state-change event. The handler checks the
 * new state and starts the wobble.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar;
using Quasar.Elements;
using Quasar.Meshes;
using Quasar.Scenes;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Global;
using Quasar.Input;
using Quasar.Animation;

using ChibiDracula.Logic;
using ChibiDracula.Scenes;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Behaviors;


namespace ChibiDracula.Items.Game
{
    class SignItem : EntityItem
    {
        WobbleBehavior wobble;
        Sign sign;

        public SignItem(Sign sign, StageScene scene)
            : base(sign, scene)
        {
            this.sign = sign;

            // The signpost tile comes from the "Interactive" atlas, not the GUI atlas, even though
            // it is drawn with the GUI shader.
            var atlas = AtlasManager.Atlas["Interactive"];

            //
            //  Resting sign
            //

            var restingSign = new Sized2DRectangleMesh(atlas, "SignPost");
            restingSign.FirstMaterial.SetForcedAlpha(true);
            restingSign.Shader = ShaderManager.Shaders["GUI"];
            addMesh(restingSign);

            wobble = new WobbleBehavior(0.5f);
            addBehavior(wobble);

            sign.OnStateChange += new Action<Entity>(OnStateChange);
        }

        void OnStateChange(Entity obj)
        {
            // Only a change to Hide starts the wobble. All other state changes are ignored.
            if (sign.State == SignState.Hide)
            {
                wobble.Start();
            }
        }

    }
}
