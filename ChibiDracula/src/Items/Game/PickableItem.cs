/*
 * Shows a collectible as a sprite tile chosen by its type and power-up, wobbles it now and then
 * while it can be picked, and plays a sound and fades it out when it is picked. waitTime is shared
 * by the constructor, DoUpdate and OnStateChange. It marks the last wobble or the last state
 * change, and both the wobble timer and the fade-out count from it.
 */
using System;
using ChibiDracula.Behaviors;

using Quasar;
using Quasar.Xml;
using Quasar.Global;
using Microsoft.Xna.Framework.Graphics;
using Logic = ChibiDracula.Logic;
using ChibiDracula.Scenes;
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;

namespace ChibiDracula.Items.Game
{
    class PickableItem : EntityItem
    {
        private WobbleBehavior wobble;
        private Logic.Stage.PickableEntity pickable;
        private long waitTime;

        public PickableItem(Logic.Stage.PickableEntity ent, StageScene stageScene)
            : base(ent, stageScene)
        {
            pickable = ent;

            // The sprite is one level tile in size, cut from the pickables sheet, which is read
            // below as a 4 by 4 grid of tiles.
            var s = new Sized2DRectangleMesh((Vector2)pickable.Stage.Level.TileSize,
                TextureManager.Textures["TileSets/Pickables"]);
            s.FirstMaterial.SetForcedAlpha(true);
            s.Shader = ShaderManager.Shaders["GUI"];
            addMesh(s);

            // Tile index by type: keys use tile 1, each listed power-up has its own tile, and
            // coins and unknown types use tile 0. A power-up kind that is not listed keeps index
            // 0.
            int index = 0;
            switch (ent.Type)
            {
                case Logic.Stage.Entities.PickableType.Key:
                    index = 1;
                    break;
                case Logic.Stage.Entities.PickableType.Power:
                    switch (ent.PowerUp)
                    {
                        case ChibiDracula.Logic.Stage.PowerUp.Charm:
                            index = 9;
                            break;
                        case ChibiDracula.Logic.Stage.PowerUp.Decoy:
                            index = 10;
                            break;
                        case ChibiDracula.Logic.Stage.PowerUp.Cloak:
                            index = 8;
                            break;
                        case ChibiDracula.Logic.Stage.PowerUp.Stun:
                            index = 7;
                            break;
                        default:
                            break;
                    }
                    
                    break;
                case Logic.Stage.Entities.PickableType.Coin:
                default:
                    index = 0;
                    break;
            }

            s.SetTile(index, 4, 4);

            wobble = new WobbleBehavior(0.5f);
            addBehavior(wobble);

            ent.OnStateChange += new Action<Logic.Stage.Entity>(OnStateChange);
            // Backdating the start by up to 5000 staggers the items, so each one's first wobble
            // comes between 5000 and 10000 after creation instead of all at once.
            waitTime = pickable.Stage.Timer.TotalTime - GameMath.Random.Next(5000);
        }

        protected override void DoUpdate()
        {
            if (pickable.Enabled)
            {
                // While the item is enabled, a wobble starts whenever more than 10000 has passed
                // since waitTime, and waitTime then restarts the count.
                if (pickable.Stage.Timer.TimeSince(waitTime) > 10000)
                {
                    wobble.Start();
                    waitTime = pickable.Stage.Timer.TotalTime;
                }

                // Alpha eases back toward 1 at the frame interval rate, which fades the item back
                // in after it is re-enabled.
                Alpha = GameMath.Interpolate(Alpha, 1, pickable.Stage.Timer.LastIntervalSeconds);
                Visible = true;
            }
            else if (Visible)
            {
                // After pickup, alpha falls linearly over 500 from the state change: 250 in gives
                // 0.5, 500 or more gives 0, and the item then stops drawing.
                Alpha = 1 - GameMath.Saturate(pickable.Stage.Timer.TimeSince(waitTime) / 500f);
                Visible = Alpha > 0;
            }

            base.DoUpdate();
        }

        private void OnStateChange(Logic.Stage.Entity ent)
        {
            // Being disabled means the item was picked: it plays a sound for its type (Collectible
            // for any other type) and wobbles. Being re-enabled plays Appear. Both paths reset
            // waitTime, which starts either the fade-out or the wobble count.
            if (!pickable.Enabled)
            {
                switch (pickable.Type)
                {
                    case Logic.Stage.Entities.PickableType.Coin:
                        PlaySound("Item/Coin");
                        break;
                    case Logic.Stage.Entities.PickableType.Key:
                        PlaySound("Item/Key");
                        break;
                    case Logic.Stage.Entities.PickableType.Power:
                        PlaySound("Item/PowerPickup");
                        break;
                    default:
                        PlaySound("Item/Collectible");
                        break;
                }
                wobble.Start();
            }
            else
            {
                PlaySound("Item/Appear");
            }
            waitTime = pickable.Stage.Timer.TotalTime;
        }
    }
}
