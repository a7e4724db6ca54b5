/*
 * Draws a stun area as a child particle system that the base class moves to the entity's position,
 * drawn on the Ceiling layer.
 */
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar;
using Quasar.Particles;
using ChibiDracula.Scenes;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Global;

namespace ChibiDracula.Items.Game
{
    class StunAreaItem : EntityItem
    {
        private ParticleSystem particles;

        public StunAreaItem(StunArea area, StageScene scene)
            : base(area, scene)
        {
            particles = ParticleSystem.Load("StunArea");
            var group = particles.getParticleGroup("Area") as BillboardGroup;
            // A radius of 10 gives a scale of 21, a little over the area's diameter of 20.
            group.globalScale = area.Radius * 2.1f;

            addChild(particles);
            setLayer("Ceiling");
        }

    }
}
