/*
 * Base render item for a stage entity. Each update it moves its transform to the entity's world
 * position and sets its depth from the entity's height on the level. It plays sounds at its own
 * position.
 */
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

namespace ChibiDracula.Items.Game
{
    class EntityItem : RenderItem
    {
		protected StageScene stageScene;

        private Entity entity;
        protected Entity Entity 
        {
            get { return entity; }
        }

        public EntityItem(Entity ent, StageScene stageScene)
        {
            entity = ent;
			this.stageScene = stageScene;
        }

		protected void PlaySound(string soundID)
		{
            // Only X and Y come from the item; Z is the listener's, so sounds are placed at the
            // listener's depth.
            stageScene.SoundManager.Play(soundID, new Vector3(GameMath.ToVector2(Transform.Translation), stageScene.SoundManager.Listener.WorldTranslation.Z));
        }

        protected override void DoUpdate()
        {
            Vector3 pos = GameGlobals.WorldPosition(entity.Position);
            // Depth is 5000 plus 2500 times the negated Y share of the level height. When pos.Y is
            // minus half the level height, Z = 5000 + 0.5 * 2500 = 6250.
            pos.Z = 5000f + (-pos.Y / entity.Stage.Level.Size.Y) * 2500f;
            Transform.Translation = pos;
            
            base.DoUpdate();
        }
    }
}
