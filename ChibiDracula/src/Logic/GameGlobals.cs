/*
 * Holds gameplay tuning constants and small shared helpers for interaction overlap tests, 2D-to-3D
 * positions and level unlock thresholds. Some radii count tiles. For example, NoiseBehavior
 * multiplies GuardSoundAwareRadius by the level tile width. The patrol behaviors compare durations
 * with differences of the stage timer, and speeds are passed to Move.
 */
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic
{
    static class GameGlobals
    {
        public const int TileSize = 64;

        public const int GuardVisualAwareRadius = 4;
        public const int GuardVisualRangedRadius = 5;
        public const float GuardPresenceAwareRadius = 0.5f;
        /// <summary>
        /// This counts tiles. With 64-unit tiles, a noise must be under 512 units away for a guard
        /// to hear it.
        /// </summary>
        public const int GuardSoundAwareRadius = 8;
        public const int GuardAlertTime = 1200;
        public const int GuardShootTime = 3000;
        public const int GuardSoundAlertTime = 1500;
        /// <summary>
        /// PatrolBehavior multiplies this by its multiplier. For example, GuardFastMultiplier gives
        /// 0.08 × 1.25 = 0.1.
        /// </summary>
        public const float GuardPatrolSpeed = 0.08f;
        public const int GuardPatrolPause = 3000;
        public const int GuardRotatePause = 4000;
        /// <summary>
        /// FastRotateViewEnemy passes this multiplier to its chase and rotate behaviors.
        /// </summary>
        public const float GuardFastMultiplier = 1.25f;
        public const float GuardChaseSpeed = 0.19999999f;
        public const int GuardChaseTimeWithoutBeingTired = 2000;
        public const int GuardTiredTime = 3000;
        public const int GuardWaitAfterChase = 4000;
        public const int GuardStunTime = 7000;
        public const float GuardFOV = MathHelper.TwoPi / 3;
        public const float RangedGuardFOV = MathHelper.PiOver2;

        public const int SnoreTime = 3500;
        public const int HideoutWaitTime = 500;

        public const int PlayerStunTime = 1500;
        public const float PlayerStunScale = 0.5f;
        public const int PlayerPowerStunArea = 6;
        public const int PlayerPowerCharmTime = 8000;
        public const int PlayerPowerDecoyCountdown = 4000;
        public const int PlayerPowerCloakTime = 6000;
        public const int PlayerDrinkTime = 2000;
        public const float BiteRadius = 40f;
        public const int PlayerSpeed = 200;

        public const float NPCRotateSpeed = 8f;
        public const float TouchSize = 32f;
        public const int NoiseAwareRepeatTime = 3000;
        public const float BlobShadowOffset = 0.47f;
        public const int PowerUpRecoverTime = 10000;

        public static bool CheckInteraction(Interactable ent, Player player)
        {
            // The interactable's rectangle is grown by OuterArea on both axes and then tested for
            // overlap with the player's rectangle. A disabled interactable always returns false.
            if (ent.IsEnabled && Entity.DoRectsCollide(ent.Position, ent.Size + new Vector2(ent.OuterArea), player.Position, player.Size))
                return true;

            return false;
        }

        public static bool CheckMouseInteraction(Interactable ent, Vector2 mousePos)
        {
            // The mouse test uses the entity's separate MousePosition and MouseSize against a 32
            // by 32 TouchSize square at the pointer.
            if (ent.IsEnabled && Entity.DoRectsCollide(ent.MousePosition, ent.MouseSize, mousePos, new Vector2(TouchSize)))
                return true;

            return false;
        }

        public static Vector3 WorldPosition(Vector2 pos)
        {
            // Z is always 0, so every world position derived here lies on one plane.
            return new Vector3(pos.X, pos.Y, 0f);
        }

        public static int LevelUnlockStars(int levelIndex)
        {
            // Uses integer division. Level 0 needs 0 stars, 1 needs 1, 3 needs 4, and 4 needs 6.
            return levelIndex + levelIndex / 2;
        }
    }
}
