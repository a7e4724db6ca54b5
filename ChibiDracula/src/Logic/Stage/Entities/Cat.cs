/*
 * A one-tile entity that reacts to touch through a TouchableComponent, which it updates each frame
 * before the base update. A touch counts only when the player's charm time is used up and at least
 * 3000 on the stage timer has passed since the last counted touch. It then records the time, makes
 * a noise at its position and raises a state change.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Input;
using Quasar.Meshes;
using ChibiDracula.Items.Game;
using ChibiDracula.Logic.Stage.Components;

namespace ChibiDracula.Logic.Stage.Entities
{
    class Cat : Entity
    {
        private TouchableComponent touchable;
        /// <summary>
        /// Holds the timer time of the last counted touch; it starts at -3000, the same gap the
        /// touch handler checks for.
        /// </summary>
        private long waitTime = -3000;
        public Cat(Stage stage, Vector2 position) :
            base(stage, position, stage.Level.TileSize.ToVector2())
        {
            this.touchable = new TouchableComponent(stage.Level.TileSize.X, false, true);
            this.touchable.OnTouch += this.touchable_OnTouch;
        }

        void touchable_OnTouch()
        {
            if (this.Stage.Player.CharmTimeLeft <= 0 && this.Stage.Timer.TimeSince(this.waitTime) >= 3000)
            {
                this.waitTime = this.Stage.Timer.TotalTime;
                this.MakeNoise(Position);
                this.InvokeStateChange();
 
            }
        }

        public override void Update()
        {
            this.touchable.Update(this);

            base.Update();
        }

        public override int GetUpdatePriority()
        {
            return (int)UpdatePriority.Obstacle;
        }
    }

}
