/*
 * Presents the campaign world map on top of MapSelectScene. It adds decorative clouds, a castle
 * and an animated vampire, supplies one WorldItem icon per world, and loads the marker path from
 * the WorldMaps XML. A pick raises one of two events, chosen by whether the saved unlock data
 * marks that world as unlocked. The starting highlight comes from BestLevelIndex, which in trial
 * mode falls back to the first world.
 */
using System;
using System.Xml.Linq;
using Quasar.Animation;
using Quasar.ContentPipeline;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.MiGUI;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Meshes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Textures;
using Quasar;
using Quasar.Shaders;
using Quasar.Behaviors;
using ChibiDracula.Logic.Mode.Campaign;

namespace ChibiDracula.Scenes
{
    class WorldSelectScene : MapSelectScene
    {
        public WorldSelectScene()
            : this(0)
        {
        }

        public WorldSelectScene(int initialIndex)
            : base(initialIndex)
        {
            // Assigned before calling Init, so the texture key is already set for whatever Init
            // does with it.
            sceneTexture = "WorldMaps/Worlds";
            Init();
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            var texture = TextureManager.Textures["WorldMaps/Clouds"];
            var cloud = new Sized2DRectangleMesh(new Vector2(texture.Width, texture.Height), texture);
            RenderItem item = new RenderItem(cloud);
            // The start height comes from the texture height: a cloud texture 400 px tall gives
            // 520 - 400 * 0.35 = 380.
            item.addBehavior(new FloatBehavior(new Vector3(0f, 520 - (texture.Height * 0.35f), 0f), new Vector3(100f, 0f, 0f), 60f));
            base.Add(item);

            texture = TextureManager.Textures["WorldMaps/Castle"];
            // The cloud variable is reused to hold the castle mesh; the first mesh is already held
            // by its RenderItem.
            cloud = new Sized2DRectangleMesh(new Vector2(texture.Width, texture.Height), texture);
            item = new RenderItem(cloud);
            item.Transform.Translation = new Vector3(-540f, -100f, 0f);
            base.Add(item);

            // The vampire animation uses a 150 x 150 quad and its own sprite-animation shader.
            var animation = new SpriteAnimationItem(SpriteAnimationManager.Sets["Vampire"], TextureManager.Textures["WorldMaps/Vampire"], new Vector2(150));
            animation.Mesh.Shader = ShaderManager.Shaders["SpriteAnims/SimpleSpriteAnim"];
            animation.Transform.Translation = new Vector3(-320f, 20f, 0f);
            base.Add(animation);
        }

        protected override float MarkerHeight
        {
            get
            {
                return 120f;
            }
        }

        protected override PathLevelItem CreatePathLevelItem(int index)
        {
            // The path index is turned into a world definition, so the order of path points must
            // match the manager's world order.
            var world = WorldDefinitionManager.GetWorld(index);
            return new WorldItem(world);
        }

        public event Action<WorldDefinition> OnWorldSelected;
        public event Action<WorldDefinition> OnIncorrectWorldSelected;

        protected override void ItemPicked(int index)
        {
            // The interaction sound plays for every pick, whether the world is locked or not.
            GameTemplate.InteractionAudio.Start();

            var world = WorldDefinitionManager.GetWorld(index);
            // Unlock data is looked up by the world's own Index rather than by the path index that
            // was picked.
            var unlockData = CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(world.Index);
            if (unlockData.Unlocked)
            {
                // Both events are null-checked, so with no subscribers a pick only plays the
                // sound.
                if (OnWorldSelected != null)
                {
                    OnWorldSelected(world);
                }
            }
            else
            {
                if (OnIncorrectWorldSelected != null)
                {
                    OnIncorrectWorldSelected(world);
                }
            }
        }

        public override void Update()
        {
            base.Update();
        }

        protected override void LoadPointData()
        {
            // Reads the WorldMaps XmlSource asset, parses it, and hands the Root/Worlds/Path
            // element to the base loader. A missing Worlds element throws at the next step.
            XmlSource src = Engine.ContentManager.Load<XmlSource>("WorldMaps");
            XDocument doc = XDocument.Parse(src.XmlCode);
            var wds = doc.Root.Element("Worlds");
            var path = wds.Element("Path");
            LoadLevelPointData(path);
        }

        protected override int BestLevelIndex
        {
            get
            {
                // In trial mode any positive index is clamped to 0: a first-not-completed index of
                // 3 gives 0 in trial and 3 in the full game. Zero or negative values pass through
                // in both modes.
                int value = CampaignPersistentGameData.Instance.CampaignUnlockData.GetFirstNotCompletedIndex();
                if ((!PlatformInterface.Instance.IsTrial) || (value <= 0))
                {
                    return value;
                }
                return 0;
            }
        }

        class WorldItem : PathLevelItem
        {
            Sized2DRectangleMesh icon;

            public override Layout2D Layout
            {
                get
                {
                    // Layout is taken from the icon mesh, so the item is positioned and sized by
                    // its icon.
                    return icon.Layout;
                }
            }

            public WorldItem(WorldDefinition world)
            {
                var worldData = CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(world.Index);
                var atlas = AtlasManager.Atlas["GUI"];
                // The atlas region name is built from the world Id, so an Id of 2 needs a
                // "ButtonWorld2" entry in the GUI atlas.
                icon = new Sized2DRectangleMesh(atlas, "ButtonWorld" + world.Id);
                addMesh(icon);
            }
        }
    }
}
