/*
 * Adds effects to an exit hideout: a looping open sound, a particle system above the exit, and a
 * wisp that travels from the player toward the exit. Each update compares CanExit with the last
 * value seen, starting the sound and restarting the wisp trail on a change. It then turns both
 * particle systems on or off. The wisp sits in world space and is stepped by hand along a
 * direction fixed when its trail restarts.
 */
using System;

using Quasar.Particles;
using Quasar.Scenes;
using ChibiDracula.Scenes;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using ChibiDracula.Logic.Stage.Entities;
using Quasar.Global;

namespace ChibiDracula.Items.Game
{
    /// <summary>
    /// Exit particles item.
    /// </summary>
    class ExitParticlesItem : EntityItem
    {
        /// <summary>
        /// Starts false, so a first update with an open exit counts as a change.
        /// </summary>
        private bool couldExit;
        private ExitHideout exit;

        private Quasar.Particles.ParticleSystem ps;
        private Quasar.Particles.ParticleSystem wisp;

        private SimpleAudio exitSound;

        private Vector2 wispDir;
        private Vector2 wispPos;
        private long wispStart;

        /// <summary>
        /// Inits the exit particles item.
        /// </summary>
        /// <param name="exit">Exit entity.</param>
        /// <param name="scene">Scene.</param>
        public ExitParticlesItem(ExitHideout exit, StageScene scene) : base(exit, scene)
        {
            this.exit = exit;
            ps = ParticleSystem.Load("Exit");
            ps.Transform.Translation = new Vector3(0, 0, 200);
            ps.Timer = exit.Stage.Timer;
            ps.setLayer("Ceiling");
            addChild(ps);

            ps.EnableEmitters = false;

            wisp = ParticleSystem.Load("ExitWisp");
            wisp.setLayer("Ceiling");
            // The wisp's translation is set from world positions in DoUpdate, so it must not
            // follow the parent transform.
            wisp.Transform.IgnoreParent = true;
            addChild(wisp);

            ps.EnableEmitters = false;

            exitSound = new SimpleAudio(Quasar.Audios.SoundEffectManager.SoundEffects["Stage/ExitOpen"]);
            exitSound.Loop = true;
        }

        public override void Dispose()
        {
            // The field is null after the first Dispose, so a second call skips the sound.
            if (exitSound != null)
            {
                exitSound.Stop();
                exitSound.Dispose();
                exitSound = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Restarts the wisp at the player, aims it at the exit and stamps the start time used for
        /// the timeout.
        /// </summary>
        private void resetTrail()
        {
            wispStart = exit.Stage.Timer.TotalTime;
            wispPos = exit.Stage.Player.Position;
            wispDir = exit.Position - exit.Stage.Player.Position;
            wispDir.Normalize();
        }

        /// <summary>
        /// Main behavior.
        /// </summary>
        protected override void DoUpdate()
        {
            // Runs on a change in either direction.
            if(couldExit != exit.CanExit)
            {
                exitSound.Start();
                couldExit = exit.CanExit;
                resetTrail();
            }

            if (exitSound.Playing)
            {
                stageScene.SoundManager.ApplyLocation(exitSound, 
                                                      this.Transform.Translation);
                // Mutes the sound outside playable states, after ApplyLocation has set its volume.
                exitSound.Volume *= exit.Stage.IsInPlayableState ? 1 : 0;
            }

            if (exit.CanExit)
            {
                ps.EnableEmitters = wisp.EnableEmitters = true;
                wisp.Transform.Translation = wispPos.ToVector3();
                // 64 * 4 = 256 units per second, scaled by the frame interval.
                wispPos += wispDir * 64 * 4 * exit.Stage.Timer.LastIntervalSeconds;
                // Restarts after 6000 units of TotalTime, or once the wisp is within 8 units of
                // the exit (squared distance 64).
                if (exit.Stage.Timer.TimeSince(wispStart) > 2000 * 3 || 
                    (wispPos - exit.Position).LengthSquared() <= 64)
                {
                    resetTrail();
                }
            }
            else
            {
                ps.EnableEmitters = wisp.EnableEmitters = false;
            }
            base.DoUpdate();
        }
    }
}
