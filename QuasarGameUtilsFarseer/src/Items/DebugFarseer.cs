/*
 * Wraps a DebugFarseerMesh in a render item so that the fixtures of a Farseer world are drawn as
 * coloured lines. Each update rebuilds the mesh from whatever world is currently assigned.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Global.Vertex;
using Quasar.Meshes.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Shaders;

namespace Quasar.GameUtils.Farseer.Items
{
    public class DebugFarseer : RenderItem
    {
        DebugFarseerMesh debug;

        public DebugFarseer(World world)
        {
            debug = new DebugFarseerMesh(world);
            this.addMesh(debug);
        }

        public World World
        {
            set
            {
                debug.World = value;
            }
        }


        public DebugFarseer(World world, Func<Vector2, Vector3> transformOp)
        {
            debug = new DebugFarseerMesh(world, transformOp);
            this.addMesh(debug);
        }

        /// <summary>
        /// The mesh is rebuilt on every update, before the base update, so the lines follow the
        /// bodies as they move.
        /// </summary>
        protected override void DoUpdate()
        {
            debug.updateMesh();
            base.DoUpdate();
        }

    }
}
