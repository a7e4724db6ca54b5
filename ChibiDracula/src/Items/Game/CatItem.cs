/*
 * Draws a cat entity as an animated sprite with a charm particle effect, and shakes the sprite
 * sideways while its meow plays. The constructor subscribes to the cat's state-change event. Each
 * change plays a sound, starts the "Meow" animation and stamps angryTime with the stage clock.
 * DoUpdate then checks the time since that stamp against the animation period to decide whether to
 * offset the sprite, and switches the particles on or off from the player's remaining charm time.
 */
using System;
using Microsoft.Xna.Framework;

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
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Behaviors;

namespace ChibiDracula.Items.Game
{
    class CatItem : EntityItem
    {
        Cat cat;
        SpriteAnimationItem catSprite;
        int angryAnimLength;
        long angryTime;

        public CatItem(Cat cat, StageScene stageScene)
            : base(cat, stageScene)
        {
            this.cat = cat;

            cat.OnStateChange += cat_OnStateChange;

            var spriteSet = SpriteAnimationSet.Load("Cat");

            // The sprite is sized to the level's tile size, so it scales with whatever tile
            // dimensions the stage uses.
            catSprite = new SpriteAnimationItem(spriteSet, TextureManager.Textures["SpriteSheets/Cat"], cat.Stage.Level.TileSize);
            catSprite.Mesh.Shader = ShaderManager.Shaders["SpriteAnims/SimpleSpriteAnim"];

            addChild(catSprite);

            // The length of the Meow animation defines the shake window that DoUpdate tests
            // against.
            angryAnimLength = spriteSet.GetAnimation("Meow").Period;
            // The stamp is pushed one full period back, so the shake window is measured from
            // before the clock starts rather than from zero.
            angryTime = -angryAnimLength;

            //
            //  Charm particles
            //
            charmParticles = Quasar.Particles.ParticleSystem.Load("Charmed");
            charmParticles.EnableEmitters = false;

            addChild(charmParticles);
        }


        Quasar.Particles.ParticleSystem charmParticles;

        protected override void DoUpdate()
        {
            // Every cat reads the player's charm time, so all of them emit charm particles
            // together and stop when it reaches zero.
            charmParticles.EnableEmitters = cat.Stage.Player.CharmTimeLeft > 0 ? true : false;

            // Inside the window the offset is sin(totalSeconds * 80) times 5% of the tile width.
            // For example, 64-unit tiles give an amplitude of 3.2 units. Outside the window it is
            // 0, which puts the sprite back in place.
            float xoffs = cat.Stage.Timer.TimeSince(angryTime) <= angryAnimLength ?
                (float)Math.Sin(cat.Stage.Timer.TotalTimeSeconds * 80) * cat.Stage.Level.TileSize.X * 0.05f :
                0f;

            catSprite.Transform.Translation = new Vector3(xoffs, 0, 0);

            base.DoUpdate();
        }


        void cat_OnStateChange(Logic.Stage.Entity obj)
        {
            PlaySound("Stage/Cat");
            catSprite.startAnimation("Meow");

            // This stamp opens the shake window that DoUpdate measures. A new state change
            // restarts the window.
            angryTime = cat.Stage.Timer.TotalTime;
        }
    }
}
