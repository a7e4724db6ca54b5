/*
 * A timed lure. Init places it and starts a 4000 ms countdown. When the countdown reaches zero,
 * the decoy makes noise at its own position once and disables itself. It updates ahead of enemies,
 * at priority 250 against their 200.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;

namespace ChibiDracula.Logic.Stage.Entities
{
    internal class Decoy : Entity
    {
        private long waitTime;

        private const int TIME = GameGlobals.PlayerPowerDecoyCountdown;
        private int countdownTimeLeft;
        public int CountdownTimeLeft
        {
            get { return countdownTimeLeft; }
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        //Constructor
        public Decoy(Stage stage)
            : base(stage, Vector2.Zero, stage.Level.TileSize.ToVector2())
        {
            // While enabled is false, the countdown is computed but never acted on until Init is
            // called.
            waitTime = -99999;
            enabled = false;
        }

        //Methods
        public void Init(Vector2 position)
        {
            Position = position;
            waitTime = Stage.Timer.TotalTime;
            enabled = true;

            InvokeStateChange();
        }

        //Update
        public override void Update()
        {
            // Elapsed time is subtracted from 4000 and the result is kept within 0..4000; for
            // example, 1500 ms after Init leaves 2500.
            countdownTimeLeft = GameMath.Clamp(0, TIME, (int)(TIME - Stage.Timer.TimeSince(waitTime)));

            if (Enabled)
            {
                if (CountdownTimeLeft <= 0)
                {
                    MakeNoise(Position);
                    // The decoy is disabled even when the player's charm blocks the noise, so a
                    // decoy that expires under charm stays silent.
                    enabled = false;
                }
            }

            base.Update();
        }

        //IComparable<Entity> Overrides
        public override int GetUpdatePriority()
        {
            return (int)UpdatePriority.Obstacle;
        }
    }
}
