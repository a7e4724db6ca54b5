/*
 * Draws and voices a decoy entity. A state change makes the sprite visible at zero alpha and
 * starts a looping prepare sound. While the countdown runs, the sprite fades in and wobbles faster
 * as time runs out, and the prepare volume rises. When the decoy makes noise, the loop stops, the
 * activate sound plays at the item's location, and the sprite shakes and fades out over 1.2 s
 * before hiding. Both handlers reset eventTime, which is the reference for all time-since values.
 */
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Scenes;
using Quasar;
using Quasar.Audios;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Audio;

namespace ChibiDracula.Items.Game
{
    class DecoyItem : EntityItem
    {
        Decoy decoy;

        RenderItem spriteItem;
        Sized2DRectangleMesh sprite;
        Vector2 baseSize;
        long eventTime;

        SimpleAudio prepareAudio;
        SimpleAudio activateAudio;

        public DecoyItem(Decoy ent, StageScene scene)
            : base(ent, scene)
        {
            decoy = ent;

            sprite = new Sized2DRectangleMesh(new Vector2(64), TextureManager.Textures["SpriteSheets/Mandragora"]);
            sprite.SetTile(0, 2, 1);
            baseSize = sprite.Size;
            spriteItem = new RenderItem(sprite);

            addChild(spriteItem);
            
            decoy.OnStateChange += decoy_OnStateChange;
            decoy.OnMakeNoise += decoy_OnMakeNoise;
            // Stays hidden until the decoy's first state change.
            Visible = false;

            prepareAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Item/DecoyPrepare"]);
            // The prepare sound loops until the noise handler stops it.
            prepareAudio.Loop = true;
            activateAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Item/DecoyActivate"]);
        }

        public override void Dispose()
        {
            // Fields are nulled after disposal, so a second Dispose call skips them.
            if (prepareAudio != null)
            {
                prepareAudio.Dispose();
                prepareAudio = null;
            }
            if (activateAudio != null)
            {
                activateAudio.Dispose();
                activateAudio = null;
            }
            base.Dispose();
        }

        void decoy_OnMakeNoise(Entity obj)
        {
            eventTime = decoy.Stage.Timer.TotalTime;
            
            stageScene.SoundManager.ApplyLocation(activateAudio, Transform.Translation);
            activateAudio.Volume = 1f;
            activateAudio.Start();
            prepareAudio.Stop();
        }

        void decoy_OnStateChange(Entity obj)
        {
            Visible = true;
            prepareAudio.Start();
            // The chained assignment sets both the prepare volume and the sprite alpha to 0.
            prepareAudio.Volume = sprite.Alpha = 0f;
            eventTime = decoy.Stage.Timer.TotalTime;
        }

        protected override void DoUpdate()
        {
            if (Visible)
            {
                // Milliseconds since the last state change or noise event, truncated to an int.
                int timeSince = (int)decoy.Stage.Timer.TimeSince(eventTime);
                if (decoy.CountdownTimeLeft > 0)
                {
                    // The fade-in step is twice the last frame's seconds, so at about 60 frames
                    // per second it moves roughly 3% of the way toward full alpha each frame.
                    sprite.Alpha = GameMath.Interpolate(sprite.Alpha, 1f, (decoy.Stage.Timer.LastIntervalSeconds * 2f));
                    sprite.SetTile(0, 2, 1);

                    // Countdown progress clamped to 0..1. 4000 ms or more left gives 0, 1000 ms
                    // gives 0.75, and values approach 1 as the countdown nears zero.
                    float delta = GameMath.Saturate(1f - decoy.CountdownTimeLeft / 4000f);

                    stageScene.SoundManager.ApplyLocation(prepareAudio, Transform.Translation);
                    // The prepare sound is silent whenever the stage is not in a playable state,
                    // but it keeps running.
                    prepareAudio.Volume = decoy.Stage.IsInPlayableState ? delta : 0f;

                    // Wobble amplitude grows with delta, and the oscillation rate is scaled by a
                    // factor from 1 to 16 as delta rises. Sine on X and cosine on Y keep the two
                    // axes out of phase.
                    float scaleX = GameMath.Interpolate(1f, 1.2f, delta * (float)Math.Sin(timeSince * 0.001f * GameMath.Interpolate(1f, 16f, delta)));
                    float scaleY = GameMath.Interpolate(1f, 1.2f, delta * (float)Math.Cos(timeSince * 0.001f * GameMath.Interpolate(1f, 16f, delta)));
                    spriteItem.Transform.Scale = new Vector3(scaleX, scaleY, 1f);
                }
                else
                {
                    sprite.SetTile(1, 2, 1);
                    spriteItem.Transform.Scale = Vector3.One;
                    // A fast horizontal shake of 7% of the tile width, about 4.5 units with
                    // 64-unit tiles.
                    float transX = (float)Math.Sin(decoy.Stage.Timer.TotalTimeSeconds * 85f) * decoy.Stage.Level.TileSize.X * 0.07f;
                    spriteItem.Transform.Translation = new Vector3(transX, 0f, 0f);
                    // Alpha falls linearly from 1 to 0 over 1200 ms after the noise event; at 600
                    // ms it is 0.5.
                    sprite.Alpha = 1f - GameMath.Saturate(timeSince / 1200f);
                    if (sprite.Alpha <= 0f)
                    {
                        // Once hidden, nothing is updated here until the next state change makes
                        // the item visible again.
                        Visible = false;
                    }
                }
            }
            // The base update runs every frame, whether the item is visible or not.
            base.DoUpdate();
        }
    }
}
