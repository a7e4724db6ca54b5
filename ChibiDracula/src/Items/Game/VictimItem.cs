/*
 * Drives a victim's skinned model from its state. Each state change picks an animation and may
 * play an alert or death sound; noise plays a scream; each update shows charm particles while the
 * player's charm lasts. After death the model fades out over 1250 ms and then hides, and a
 * sleeping victim snores about every 3.5 s. waitTime is shared: it holds the fade start once dead
 * and the last snore time while asleep.
 */
using System;
using Quasar;
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;
using ChibiDracula.Logic;
using ChibiDracula.Scenes;
using Quasar.Shaders;
using Quasar.Meshes.SkinnedBodies;
using Quasar.Particles;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Microsoft.Xna.Framework.Input;

namespace ChibiDracula.Items.Game
{
    class VictimItem : CharacterItem
    {
        private Victim victim;

        private Quasar.Meshes.SkinnedMesh skinnedMesh;
        private ParticleSystem charmParticles;

        private string screamSfxId;
        private string alertSfxId;
        private string dieSfxId;

        private long waitTime = -1;

        public VictimItem(Victim victim, StageScene scene)
            : base(victim, GetModelPath(victim), scene)
        {
            this.victim = victim;
            // The model must be skinned, because the cast result is used without a null check.
            skinnedMesh = modelItem.Mesh as SkinnedMesh;
            skinnedMesh.Timer = victim.Stage.Timer;
            skinnedMesh.SetAnimation("Default");
            skinnedMesh.DebugColor = Color.LightGreen;

            victim.OnStateChange += new Action<Entity>(OnStateChange);
            victim.OnMakeNoise+=new Action<Entity>(victim_OnMakeNoise);
            modelItem.Transform.Scale = new Vector3(0.64f);

            // Called once directly, so the starting state gets its animation without waiting for a
            // change event.
            OnStateChange(victim);


            charmParticles = ParticleSystem.Load("Charmed");
            charmParticles.EnableEmitters = false;
            addChild(charmParticles);

            // Sound IDs are built from the victim's Id; for example, Id Male gives NPC/ScreamMale.
            screamSfxId = "NPC/Scream" + victim.Id;
            alertSfxId = "NPC/Alert" + victim.Id;
            dieSfxId = "NPC/Die" + victim.Id;

            // The first snore is delayed by a random 0 to 3499 ms, so first snores are spread out
            // across sleeping victims.
            waitTime = victim.Stage.Timer.TotalTime + GameMath.Random.Next(GameGlobals.SnoreTime);
        }

        void victim_OnMakeNoise(Entity obj)
        {
            PlaySound(screamSfxId);
        }

        private void OnStateChange(Entity entity)
        {
            string animName = "IDLE";

            switch (victim.State)
            {
                default: break;
                case NPCState.Idle:
                case NPCState.PatrolWait: animName = victim.IsSleeping ? "IDLESLEEP" : "IDLE"; break;
                case NPCState.Alert:
                    PlaySound(alertSfxId);
                    animName = "ALERT"; break;
                case NPCState.BeingEaten: animName = "ATTACKED"; break;
                case NPCState.Chase: animName = "RUN"; break;
                case NPCState.ChaseWait: animName = "SCARED"; break;
                case NPCState.Patrolling: animName = victim.IsSleeping ? "SLEEPWALK" : "WALK"; break;                
                case NPCState.Dead:
                    waitTime = victim.Stage.Timer.TotalTime; 
                    animName = "DEATH"; 
                    PlaySound(dieSfxId); 
                    break;
            }

            // The animation is set only when it differs from the current one, so a repeated state
            // does not restart it.
            if (!skinnedMesh.IsCurrentAnimation(animName))
                skinnedMesh.SetAnimation(animName);
        }

        //Update
        protected override void DoUpdate()
        {
            charmParticles.EnableEmitters = victim.Stage.Player.CharmTimeLeft > 0;
            if(Visible)
            {
            if (waitTime >= 0)
            {
                if (victim.State == NPCState.Dead)
                {
                    // t runs from 0 at death to 1 after 1250 ms. At 625 ms the alpha is 0.5, and
                    // once t reaches 1 the item hides, which also ends further checks here.
                    float t = victim.Stage.Timer.TimeSince(waitTime) / 1250f;

                    skinnedMesh.Alpha = GameMath.Saturate(1 - t);
                    if (t >= 1)
                        Visible = false;
                }
                else if (victim.IsSleeping && victim.State!=NPCState.BeingEaten)
                {
                    // waitTime is reset after each snore, so snores repeat every 3500 ms or
                    // slightly more, depending on frame timing.
                    if (victim.Stage.Timer.TimeSince(waitTime) > GameGlobals.SnoreTime)
                    {
                        waitTime = victim.Stage.Timer.TotalTime;
                        PlaySound("NPC/Snore");
                    }
                }
            }
            }

            base.DoUpdate();
        }
    }
}
