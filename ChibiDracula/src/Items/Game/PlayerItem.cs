/*
 * Draws and animates the vampire player: a skinned model whose animation follows the player's
 * state and movement, a cloak model attached to a head bone that grows in while the cloak lasts,
 * sweat, charm, bite and holy-burn effects, and the sounds tied to them. The constructor builds
 * these parts and subscribes to the player's state-change, power-up and command events. Those
 * handlers play one-off sounds and set state animations, while DoUpdate runs every frame to fade
 * effects in and out and to choose the movement animation.
 */
using System;
using ChibiDracula.Behaviors;
using ChibiDracula.Scenes;

using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Logic = ChibiDracula.Logic;
using Quasar.Xml;
using Quasar.Particles;
using Microsoft.Xna.Framework.Audio;
using Quasar.Audios;
using Quasar.Behaviors;

namespace ChibiDracula.Items.Game
{
    class PlayerItem : CharacterItem
    {
        private const float DEFAULT_SCALE = 0.64f;
        
        private Logic.Stage.Player player;
        private Quasar.Meshes.SkinnedMesh skinnedMesh;

        private RenderItem cloakItem;
        private Element cloakParent;

        private ParticleSystem charmParticles;
        private ParticleSystem bloodParticles;

        private RenderItem sweatItem;

        private SimpleAudio holyBurnSound;
        private ParticleSystem holyBurnParticles;

        public override void Dispose()
        {
            // Only the holy-burn sound is disposed here, and the field is cleared so a second
            // Dispose skips it; everything else is left to the base class.
            if (holyBurnSound != null)
            {
                holyBurnSound.Dispose();
                holyBurnSound = null;
            }
            base.Dispose();
        }

        public PlayerItem(Logic.Stage.Player player, StageScene scene)
            : base(player, "VampireModel", scene)
        {
            this.player = player;

            skinnedMesh = modelItem.Mesh as SkinnedMesh;
            skinnedMesh.Timer = player.Stage.Timer;
            skinnedMesh.DebugColor = Color.LightBlue;
            shadowItem.Transform.Scale = new Vector3(0.5f);
            modelItem.Transform.Scale = new Vector3(DEFAULT_SCALE);

            // One of two cloak models is chosen at random for each player item.
            cloakItem = ModelLoader.LoadModelDefinition(GameMath.Random.NextBool() ? "CloakBarrelModel" : "CloakBoxModel");
            cloakItem.Mesh.FirstMaterial.SetForcedAlpha(true);

            // If the bone name is missing from the map, TryGetValue leaves neckBoneID at 0, and
            // the cloak then follows bone 0.
            int neckBoneID = 0;
            skinnedMesh.SkinningData.BoneMap.TryGetValue("vampiro_head_JT", out neckBoneID);

            // The cloak starts at zero scale, so it stays invisible until DoUpdate grows it during
            // a cloak.
            cloakItem.Transform.Scale = Vector3.Zero;
            cloakParent = new Element();
            cloakParent.addChild(cloakItem);
            modelItem.addChild(cloakParent);
            cloakParent.addBehavior(new Quasar.Behaviors.BoneBehavior(skinnedMesh, neckBoneID));

            var sweat = new Sized2DRectangleMesh(TextureManager.Textures["Sweat"]);
            sweatItem = new RenderItem(sweat);
            // The sweat sprite floats 2.15 player radii above the origin, e.g. a radius of 20 puts
            // it at a height of 43.
            sweatItem.Transform.Translation = new Vector3(0, player.Radius * 2.15f, 0);
            addChild(sweatItem);

            // The charm and holy-burn emitters start off and are switched each frame in DoUpdate.
            // The bite blood is only emitted through Burst.
            charmParticles = ParticleSystem.Load("Charmed");
            charmParticles.EnableEmitters = false;
            addChild(charmParticles);

            bloodParticles = ParticleSystem.Load("Bite");
            bloodParticles.Transform.Translation = new Vector3(-9.6f, 82.2f, 60f);
            modelItem.addChild(bloodParticles);

            // The holy-burn sound loops. DoUpdate starts and stops it and fades its volume.
            holyBurnSound = new SimpleAudio(SoundEffectManager.SoundEffects["Player/HolyStun"]);
            holyBurnSound.Loop = true;

            holyBurnParticles = ParticleSystem.Load("HolyBurn");
            holyBurnParticles.EnableEmitters = false;
            holyBurnParticles.Transform.Translation = new Vector3(0, 64, 0);
            modelItem.addChild(holyBurnParticles);

            player.OnStateChange += new Action<ChibiDracula.Logic.Stage.Entity>(player_OnStateChange);
            player.OnPowerUpActivate += new Action<Logic.Stage.Player>(player_OnPowerUpActivate);
            player.OnCommand += new Action(player_OnCommand);

            // Sets the movement animation once, so the model shows the right pose before the first
            // update.
            updateAnimation();
        }

        void player_OnCommand()
        {
            // Plays the command voice on roughly three commands in ten.
            if (GameMath.Random.NextFloat() < 0.3f)
            {
                PlaySound("Player/Command");
            }
        }

        void player_OnPowerUpActivate(Logic.Stage.Player obj)
        {
            // Each power-up kind has its own activation sound; any other value stays silent.
            switch (obj.PowerUp)
            {
                case ChibiDracula.Logic.Stage.PowerUp.Stun:
                    PlaySound("Item/PowerStun"); break;
                case ChibiDracula.Logic.Stage.PowerUp.Decoy:
                    PlaySound("Item/PowerDecoy"); break;
                case ChibiDracula.Logic.Stage.PowerUp.Cloak:
                    PlaySound("Item/PowerCloak"); break;
                case ChibiDracula.Logic.Stage.PowerUp.Charm:
                    PlaySound("Item/PowerCharm"); break;
                default:
                    break;
            }
        }

        protected override void OnAnimationTrigger(string triggerName, Vector3 triggerPosition)
        {
            // Animation events carry sounds and effects: a bite plays the drinking sound and
            // bursts blood, and steps and jumps play footstep sounds. The base handler still runs
            // for every trigger.
            switch (triggerName)
            {
                case "Bite":
                    PlaySound("Player/Drink");
                    bloodParticles.Burst();
                    break;
                case "PlayerStep":
                    PlaySound("Footsteps/Player");
                    break;
                case "PlayerJump":
                    PlaySound("Footsteps/PlayerJump");
                    break;
                default:
                    break;
            }
            base.OnAnimationTrigger(triggerName, triggerPosition);
        }

        private void player_OnStateChange(Logic.Stage.Entity obj)
        {
            // Only Hidden, Drinking and Dead force an animation here; other states are left to
            // updateAnimation. The IsCurrentAnimation checks avoid restarting an animation that is
            // already playing. Dead also plays the loss jingle and stops the music.
            switch (player.State)
            {
                case ChibiDracula.Logic.Stage.PlayerState.Hidden:
                    if (!skinnedMesh.IsCurrentAnimation("IDLE"))
                    {
                        skinnedMesh.SetAnimation("IDLE");
                    }
                    break;
                case ChibiDracula.Logic.Stage.PlayerState.Drinking:
                    if (!skinnedMesh.IsCurrentAnimation("BITE"))
                    {
                        skinnedMesh.SetAnimation("BITE");
                    }
                    break;
                case ChibiDracula.Logic.Stage.PlayerState.Dead:
                    if (!skinnedMesh.IsCurrentAnimation("DEAD"))
                    {
                        skinnedMesh.SetAnimation("DEAD");
                    }
                    
                    stageScene.SoundManager.Play("PlayerLostJingle");
                    Quasar.GameUtils.Game.BaseGame.Instance.Jukebox.Stop();
                    break;
            }
        }

        private void updateAnimation()
        {
            // Outside the Normal state, the animation set by player_OnStateChange is kept.
            if (player.State != Logic.Stage.PlayerState.Standard)
            {
                return;
            }

            // Standing still gives IDLE. Moving while stunned gives WALK. Moving while not stunned
            // gives RUN when the stage threat is LineOfSight, and SNEAK otherwise.
            string current = "IDLE";
            if (player.IsMoving)
            {
                if (player.StunTimeLeft > 0)
                {
                    current = "WALK";
                }
                else
                {
                    var threat = player.Stage.Threat;
                    if (threat == Logic.Stage.ThreatState.LineOfSight)
                    {
                        current = "RUN";
                    }
                    else
                    {
                        current = "SNEAK";
                    }
                }
            }

            if (!skinnedMesh.IsCurrentAnimation(current))
            {
                skinnedMesh.SetAnimation(current);
            }
        }

        protected override void DoUpdate()
        {
            // The holy-burn emitters double as the burning flag. When a stun begins, turning them
            // on also starts the sound at volume 0 so it fades in. When the stun ends, they are
            // turned off and the sound fades out below.
            if (!holyBurnParticles.EnableEmitters
                && player.StunTimeLeft > 0)
            {
                holyBurnParticles.EnableEmitters = true;
                holyBurnSound.Volume = 0;
                holyBurnSound.Start();
            }
            else if (holyBurnParticles.EnableEmitters
                && player.StunTimeLeft <= 0)
            {
                holyBurnParticles.EnableEmitters = false;
            }

            if (player.Stage.IsInPlayableState && holyBurnSound.Playing)
            {
                // Moves the volume toward 1 while burning and toward 0 otherwise, at four times
                // the frame interval.
                holyBurnSound.Volume = GameMath.Interpolate(
                    holyBurnSound.Volume,
                    holyBurnParticles.EnableEmitters ? 1 : 0,
                    player.Stage.Timer.LastIntervalSeconds * 4);
            }

            // Outside a playable state the volume is forced to 0, but the sound keeps playing. The
            // Stop below runs only in a playable state, once the faded volume is at or below 0.01.
            holyBurnSound.Volume *= (player.Stage.IsInPlayableState ? 1 : 0);

            if (player.Stage.IsInPlayableState && holyBurnSound.Volume <= 0.01f)
            {
                holyBurnSound.Stop();
            }

            // The whole item is hidden while the player is Hidden.
            Visible = player.State != Logic.Stage.PlayerState.Hidden;

            updateAnimation();

            // The cloak's scale eases toward one while the cloak lasts and back toward zero
            // afterwards, at six times the frame interval.
            cloakItem.Transform.Scale = Vector3.Lerp(
                cloakItem.Transform.Scale,
                player.CloakTimeLeft > 0 ? Vector3.One : Vector3.Zero,
                player.Stage.Timer.LastIntervalSeconds * 6);

            charmParticles.EnableEmitters = player.CharmTimeLeft > 0;

            // Sweat shows while the player is stunned or in line of sight, and it blinks.
            // TotalTime is cut into 150-unit slices counted in threes, and the third slice hides
            // it: 300–449 gives 2 and hides it, and 450 starts again at 0.
            sweatItem.Visible = (player.IsStunned || player.Stage.Threat == Logic.Stage.ThreatState.LineOfSight)
                && !(player.Stage.Timer.TotalTime / 150 % 3 == 2);

            base.DoUpdate();
        }
    }

}
