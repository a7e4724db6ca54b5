/*
 * Renders a stage clock entity as a billboard sprite with an animated face, and gives it sound and
 * a shake. The constructor builds the visuals, creates a looping tick sound and a bell sound, and
 * subscribes to the clock's OnMakeNoise event. Each noise places the bell at the item's position,
 * rings it and starts the wobble. Every update hands the tick sound and the item's position to the
 * stage sound manager, starts or stops the tick by its volume, and mutes it while the stage is not
 * playable. Dispose releases both sounds.
 */
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Behaviors;
using ChibiDracula.Scenes;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Scenes;
using Quasar.Shaders;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Behaviors;
using Quasar.Animation;
using Quasar.Audios;

namespace ChibiDracula.Items.Game
{
    internal class ClockItem : EntityItem
    {
        // --------------------------------------------------
        /// <summary>
        /// Shake behavior.
        /// </summary>
        // --------------------------------------------------
        private WobbleBehavior wobble;

        // --------------------------------------------------
        /// <summary>
        /// The clock entity.
        /// </summary>
        // --------------------------------------------------
        private Clock clock;

        // --------------------------------------------------
        /// <summary>
        /// Clock tick sound.
        /// </summary>
        // --------------------------------------------------
        private SimpleAudio tickSound;

        // --------------------------------------------------
        /// <summary>
        /// Clock bell sound
        /// </summary>
        // --------------------------------------------------
        private SimpleAudio bellSound;

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="clock"></param>
        /// <param name="stageScene"></param>
        // --------------------------------------------------
        public ClockItem(Clock clock, StageScene stageScene)
            : base(clock, stageScene)
        {
            // Kept so DoUpdate can read the clock's stage state on each update.
            this.clock = clock;

            // Add billboard clock
            AtlasDefinition atlas = AtlasManager.Atlas["Interactive"];
            // The static body is the "Clock" region of the "Interactive" atlas, drawn with forced
            // alpha and the GUI shader and offset 32 units on Y.
            Sized2DRectangleMesh renderMesh = new Sized2DRectangleMesh(atlas, "Clock");
            renderMesh.FirstMaterial.SetForcedAlpha(true);
            renderMesh.Shader = ShaderManager.Shaders["GUI"];
            renderMesh.Offset = new Vector2(0, 32);
            addMesh(renderMesh);

            // Clock animation.
            SpriteAnimationSet set = SpriteAnimationSet.Load("Clock");
            // The animated face uses the "Clock" animation set on its own sprite sheet texture and
            // is added as a child, so it moves with this item.
            SpriteAnimationItem animItem = new SpriteAnimationItem(set, TextureManager.Textures["SpriteSheets/Clock"], new Vector2(16, 32));
            // Placed at (1, 20) with z 0.1 relative to this item.
            animItem.Transform.Translation = new Vector3(1, 20, 0.1f);
            animItem.Mesh.Shader = ShaderManager.Shaders["SpriteAnims/SimpleSpriteAnim"];
            animItem.Mesh.FirstMaterial.SetForcedAlpha(true);
            addChild(animItem);

            // Shake wobbler
            wobble = new WobbleBehavior(0.5f);
            // Registered as a behavior so it runs with the item; it does nothing visible until
            // clock_OnMakeNoise calls Start.
            addBehavior(wobble);

            // The handler runs for each noise the clock entity raises, which ties the bell and the
            // shake to game logic rather than to this item's update.
            clock.OnMakeNoise += clock_OnMakeNoise;

            // Sfx
            tickSound = new SimpleAudio(SoundEffectManager.SoundEffects["Stage/ClockTick"]);
            // Looping with zero volume means the tick stays silent and stopped until its volume
            // becomes positive.
            tickSound.Loop = true;
            tickSound.Volume = 0;
            bellSound = new SimpleAudio(SoundEffectManager.SoundEffects["Stage/ClockBell"]);
        }

        // --------------------------------------------------
        /// <summary>
        /// Update.
        /// </summary>
        // --------------------------------------------------
        protected override void DoUpdate()
        {
            // Tick sound.
            stageScene.SoundManager.ApplyLocation(tickSound, this.transform.Translation);
            // Playback follows volume: a positive volume starts a stopped loop and a volume of
            // zero or less stops a playing one, so a loop that is already playing is not
            // restarted.
            if (tickSound.Volume > 0 && !tickSound.Playing)
                tickSound.Start();
            else if (tickSound.Volume <= 0 && tickSound.Playing)
                tickSound.Stop();
            // Outside a playable stage state the factor 0 mutes the tick; otherwise the factor 1
            // leaves the volume unchanged, and the start/stop check above acts on the result in
            // the next update.
            tickSound.Volume *= (clock.Stage.IsInPlayableState ? 1 : 0);

            base.DoUpdate();
        }

        // --------------------------------------------------
        /// <summary>
        /// Stop sound.
        /// </summary>
        // --------------------------------------------------
        public override void Dispose()
        {
            // Each sound is disposed once and its field nulled, so a second Dispose call skips it.
            if (tickSound != null)
            {
                tickSound.Dispose();
                tickSound = null;
            }
            if (bellSound != null)
            {
                bellSound.Dispose();
                bellSound = null;
            }
            base.Dispose();
        }

        // --------------------------------------------------
        /// <summary>
        /// Make Noise, shake, play sound, etc.
        /// </summary>
        /// <param name="obj"></param>
        // --------------------------------------------------
        void clock_OnMakeNoise(Logic.Stage.Entity obj)
        {
            // The bell is placed at the item's current position before it starts, and the wobble
            // runs alongside it.
            stageScene.SoundManager.ApplyLocation(bellSound, transform.Translation);
            bellSound.Start();
            wobble.Start();
        }
    }
}
