/*
 * Draws an enemy NPC with a skinned model and drives its animation, sounds and projectile from the
 * enemy's state changes. The constructor sets up the mesh and applies the current state once. It
 * picks a shooting sound from the world index. For the two ranged enemy types it adds a projectile
 * item and finds the hand bone the projectile is fired from. OnStateChange maps each NPC state to
 * an animation and plays alert, chase and tired voice sounds plus stage chimes. In the Shooting
 * state it converts the hand bone to world space and shows the projectile aimed at the player's
 * position. Dispose releases the shooting sound.
 */
using System;
using System.Linq;
using Quasar;
using Quasar.Scenes;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Quasar.Meshes;
using Microsoft.Xna.Framework;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Scenes;
using Quasar.Audios;
using Quasar.Global;

namespace ChibiDracula.Items.Game
{
    internal class EnemyItem : CharacterItem
    {
        // --------------------------------------------------
        /// <summary>
        /// The enemy
        /// </summary>
        // --------------------------------------------------
        private Enemy enemy;

        // --------------------------------------------------
        /// <summary>
        /// Skinned mesh for the body.
        /// </summary>
        // --------------------------------------------------
        private SkinnedMesh skinnedMesh;

        // --------------------------------------------------
        /// <summary>
        /// projectile item for ranged enemies.
        /// </summary>
        // --------------------------------------------------
        private ProjectileItem projectile;

        // --------------------------------------------------
        /// <summary>
        /// Projectile bone index if ranged.
        /// </summary>
        // --------------------------------------------------
        private int projectileBoneIndex;

        // --------------------------------------------------
        /// <summary>
        /// Is this enemy ranged?
        /// </summary>
        // --------------------------------------------------
        private bool isRanged;

        // --------------------------------------------------
        /// <summary>
        /// Alert sfx Id
        /// </summary>
        // --------------------------------------------------
        private string alertSfxId;

        // --------------------------------------------------
        /// <summary>
        /// Chase sfx id
        /// </summary>
        // --------------------------------------------------
        private string chaseSfxId;

        // --------------------------------------------------
        /// <summary>
        /// Tired sfx id
        /// </summary>
        // --------------------------------------------------
        private string tiredSfxId;

        // --------------------------------------------------
        /// <summary>
        /// Shoot sound.
        /// </summary>
        // --------------------------------------------------
        private SimpleAudio shootSound;

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="enemy"></param>
        /// <param name="scene"></param>
        // --------------------------------------------------
        public EnemyItem(Enemy enemy, StageScene scene)
            : base(enemy, GetModelPath(enemy), scene)
        {
            this.enemy = enemy;

            // Determine skinned mesh
            skinnedMesh = modelItem.Mesh as SkinnedMesh;
            // Animations advance with the stage timer.
            skinnedMesh.Timer = enemy.Stage.Timer;
            skinnedMesh.DebugColor = Color.Orange;
            // Shrinks the model uniformly to 0.64 of its loaded size.
            modelItem.Transform.Scale = new Vector3(0.64f);

            // Listen to entity changes
            enemy.OnStateChange += OnStateChange;
            // Called once directly so the mesh shows the animation for the state the enemy already
            // has, since subscribing alone does not run the handler.
            OnStateChange(enemy);

            // Sfx prefs
            alertSfxId = "NPC/Alert" + enemy.Id;
            // Voice sound ids are the category prefix followed by the enemy's Id, so each enemy
            // kind looks up its own alert, chase and tired sounds.
            chaseSfxId = "NPC/Chase" + enemy.Id;
            tiredSfxId = "NPC/Tired" + enemy.Id;
            // World index 2 uses the holy shot, index 3 the arrow, and every other index the gun
            // sound.
            switch (enemy.Stage.Parameters.Level.World.Index)
            {
                case 2:
                    shootSound = new SimpleAudio(SoundEffectManager.SoundEffects["NPC/ShootHoly"]);
                    break;

                case 3:
                    shootSound = new SimpleAudio(SoundEffectManager.SoundEffects["NPC/ShootArrow"]);
                    break;
               
                default:
                    shootSound = new SimpleAudio(SoundEffectManager.SoundEffects["NPC/ShootGun"]);
                    break;
            }

            // Ranged?
            if (enemy is RangedPatrolEnemy || enemy is RangedRotateViewEnemy)
            {
                // Only these two enemy types get a projectile item and a bone index. For all
                // others projectile stays null and isRanged stays false, which also selects ALERT
                // instead of AIM.
                isRanged = true;
                projectile = new ProjectileItem();
                addChild(projectile);

                // Find bone index
                foreach (var pair in skinnedMesh.SkinningData.BoneMap)
                    if (pair.Key.Contains("hand_RT_JT"))
                    {
                        // Uses the first bone, in the bone map's enumeration order, whose name
                        // contains "hand_RT_JT". If no name matches, the index stays 0.
                        projectileBoneIndex = pair.Value;
                        break;
                    }
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Destructor
        /// </summary>
        // --------------------------------------------------
        public override void Dispose()
        {
            // Sfx
            if (shootSound != null)
            {
                // Nulling after disposal makes repeated Dispose calls skip the sound.
                shootSound.Dispose();
                shootSound = null;
            }

            base.Dispose();
        }

        // --------------------------------------------------
        /// <summary>
        /// Displays according to current state.
        /// </summary>
        /// <param name="ent"></param>
        // --------------------------------------------------
        void OnStateChange(Logic.Stage.Entity ent)
        {
            // States without a case, such as PatrolWait or Dead, keep these IDLE defaults.
            String animation = "IDLE";
            String queueAnimation = "";
            // Set only for shooting, so each new shot replays SHOOT from the start even when it is
            // already the current animation.
            bool forceRestart = false;

            switch (enemy.State)
            {
                case Logic.Stage.NPCState.Alert:
                    PlaySound(alertSfxId);
                    stageScene.SoundManager.Play("Stage/AlertChime");
                    // Ranged enemies aim instead of playing the alert pose.
                    animation = isRanged ? "AIM" : "ALERT";
                    break;

                case Logic.Stage.NPCState.Chase:
                    // The chase chime goes through the stage sound manager, while the chase voice
                    // comes from PlaySound with this enemy's id.
                    stageScene.SoundManager.Play("Stage/ChaseChime");
                    PlaySound(chaseSfxId);
                    animation = "RUN";
                    break;

                case Logic.Stage.NPCState.Patrolling:
                    animation = "WALK";
                    break;

                case Logic.Stage.NPCState.ChaseTired:
                    PlaySound(tiredSfxId);
                    animation = "TIRED";
                    break;

                case Logic.Stage.NPCState.Shooting:
                    stageScene.SoundManager.ApplyLocation(shootSound, transform.Translation);
                    // The shot is placed at the enemy's position and set to full volume before it
                    // starts.
                    shootSound.Volume = 1;
                    shootSound.Start(0.1f);
                    animation = "SHOOT";
                    forceRestart = true;

                    // Put projectile
                    Matrix boneTransform = new Matrix();
                    // The bone matrix is in model space. Its translation is passed through the
                    // model item's transform to get a world point, and the 2D form of that point
                    // is where the projectile appears, aimed at the player's current position.
                    skinnedMesh.GetBonePosition(projectileBoneIndex, ref boneTransform);
                    Vector3 projectileVec = boneTransform.Translation;
                    Vector3 projectileWorldVec;
                    modelItem.Transform.TransformPoint(ref projectileVec, out projectileWorldVec);
                    projectile.Show(projectileWorldVec.ToVector2(), enemy.Stage.Player.Position);
                    break;
            }

            // The animation is set and restarted only when it differs from the current one or a
            // restart is forced, so repeated events for the same state don't reset a running WALK
            // or RUN.
            if (!skinnedMesh.IsCurrentAnimation(animation) || forceRestart)
            {
                skinnedMesh.SetAnimation(animation);
                skinnedMesh.RestartAnimation();
                if (queueAnimation.Length > 0)
                    skinnedMesh.EnqueueAnimation(queueAnimation);
            }
        }
    }
}
