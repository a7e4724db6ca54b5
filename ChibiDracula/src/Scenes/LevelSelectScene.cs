/*
 * Shows one world's map for level selection. It picks the map texture from the world index, reads
 * that world's path points from the WorldMaps XML, and builds one icon per level plus a frame
 * showing stars won out of stars possible. Each icon reflects saved progress. It shows a locked
 * coffin in trial beyond level 5 or when too few stars are unlocked, and an open coffin with a
 * three-star rating once completed. Picking a level plays a sound, then raises OnLevelSelected if
 * the level is unlocked and OnIncorrectLevelSelected otherwise.
 */
#region Using Statements
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Quasar;
using Quasar.Global;
using Quasar.GameUtils.Template;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.GameUtils.Game;
using ChibiDracula.Logic.Mode.Campaign;
using System.Xml.Linq;
using Quasar.ContentPipeline;
#endregion
namespace ChibiDracula.Scenes
{
    //--------------------------------------------------------------------------------------------------------------------
    internal class LevelSelectScene : MapSelectScene
    {
        /// <summary>
        /// Raised with the picked level when it is unlocked; OnIncorrectLevelSelected is raised for
        /// a locked one.
        /// </summary>
        public event Action<LevelDefinition> OnLevelSelected;
        public event Action<LevelDefinition> OnIncorrectLevelSelected;


        #region Properties
        protected override float MarkerHeight
        {
            //Point on wich the make will be placed
            get { return 150; }
        }
        #endregion

        #region Members

        /// <summary>
        /// Trial limit used by BestLevelIndex.
        /// </summary>
        int MAX_TRIAL_LEVELS = 5;
        WorldDefinition world;
        #endregion

        #region Constructors

        public LevelSelectScene(WorldDefinition world, int levelIndex) : base(levelIndex)
        {
            this.world = world;

            // World index 0 loads WorldMaps/World1.
            this.sceneTexture = "WorldMaps/World" + (world.Index + 1);

            // world is assigned before Init; the overrides in this class read it.
            this.Init();
        }
        #endregion

        protected override int BestLevelIndex
        {
            get
            {
                int candidate = CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(world.Index).GetFirstNotCompletedIndex();

                // In trial a candidate past 5 is capped at 6: with the first unfinished level at 8
                // the result is 6, while 5 passes through unchanged.
                if (PlatformInterface.Instance.IsTrial && candidate > MAX_TRIAL_LEVELS)
                {
                    return MAX_TRIAL_LEVELS + 1;
                }

                return candidate;
            }
        }

        #region Methods

        protected override void CreateScene()
        {
            base.CreateScene();

            AtlasDefinition guiAtlas = AtlasManager.Atlas["GUI"];

            //Create title frame
            float frameHeight = Engine.GUIHeight * 0.44f;
            float frameScale = 0.56f;
            
            float titleScale = 0.65f;
            // The frame is placed 180 units left of the GUI's horizontal middle, at 44% of its
            // height; its 512 by 128 size is then scaled by 0.56.
            var frameLayout = new Layout2D(new Vector2((Engine.GUIWidth / 2) - (180), frameHeight), new Vector2(512, 128));
            var frame = new Sized2DRectangleMesh(guiAtlas, "SmallFrame") { Layout = frameLayout };
            frame.Size *= frameScale;
            var frameItem = new RenderItem(frame);

            #region title

            // The same layout is then resized to 155 by 48 and split into a label part and a star
            // part.
            frameLayout.size = new Vector2(155, 48);
            Layout2D labelLayout, starLayout;
            Layout2D.HorizontalFixedFloatLayout(frameLayout, 120, 0, out labelLayout, out starLayout);

            var pointsText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties
            {
                Layout = labelLayout,
                Scale = titleScale,
                HAlignment = Quasar.Meshes.Text.HorizontalAlignment.Right,
                VAlignment = Quasar.Meshes.Text.VerticalAlignment.Bottom
            }, 10);

            pointsText.Offset += new Vector2(0, -3);
            pointsText.StringBuilder.AppendNumber(CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(world.Index).UnlockedStars);
            pointsText.StringBuilder.Append("/");
            // Possible stars are three per level, so a world of 10 levels reads, for example,
            // 12/30.
            pointsText.StringBuilder.AppendNumber(CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(world.Index).LevelCount * 3); ;

            frameItem.addMesh(pointsText);

            // Squares the star area so the icon is not stretched.
            Layout2D.KeepAspectRatio(starLayout, 1, out starLayout);

            var starIcon = new Sized2DRectangleMesh(guiAtlas, "StarOn");
            starIcon.Layout = starLayout;
            starIcon.Offset += new Vector2(-6, 3);
            frameItem.addMesh(starIcon);
            #endregion
            #region bottom panel

            this.Add(frameItem);

            #endregion
        }
        protected override MapSelectScene.PathLevelItem CreatePathLevelItem(int index)
        {
            var level = world.Levels[index];

            return new LevelItem(level);
        }
        protected override void ItemPicked(int index)
        {
            // The interaction sound plays on every pick, locked or not.
            GameTemplate.InteractionAudio.Start();

            var level = this.world.Levels[index];
            var levelData = CampaignPersistentGameData.Instance.CampaignUnlockData.GetLevelData(level);


            // Each event is raised only if it has subscribers.
            if (levelData.Unlocked)
            {
                if (OnLevelSelected != null)
                    OnLevelSelected(level);
            }
            else if (OnIncorrectLevelSelected != null)
                OnIncorrectLevelSelected(level);
        }

        public override void Update()
        {
            base.Update();
        }

        protected override void LoadPointData()
        {
            var levelsSource = Engine.ContentManager.Load<XmlSource>("WorldMaps");

            XDocument doc = XDocument.Parse(levelsSource.XmlCode);
            foreach (XElement tempWorldElement in doc.Root.Elements("World"))
            {

                int index = tempWorldElement.ParseIntAttribute("index");
                // Only the first World element with a matching index attribute is used; with no
                // match no path points are loaded.
                if (index == world.Index)
                {
                    var pathElement = tempWorldElement.Element("Path");

                    LoadLevelPointData(pathElement);
                    return;
                }
            }

        }
        #endregion
        #region LevelItem class

        private class LevelItem : MapSelectScene.PathLevelItem
        {
            private Sized2DRectangleMesh icon;

            /// <summary>
            /// The item's layout is the coffin icon's layout, not the map base's.
            /// </summary>
            public override Layout2D Layout
            {
                get { return icon.Layout; }
            }

            public LevelItem(LevelDefinition level)
            {
                var levelData = CampaignPersistentGameData.Instance.CampaignUnlockData.GetLevelData(level);

                //Load atlas and create icon
                AtlasDefinition atlas = AtlasManager.Atlas["GUI"];

                Sized2DRectangleMesh mapIcon = new Sized2DRectangleMesh(atlas, "MapBaseOff");
                mapIcon.Size *= 0.65f;
                addMesh(mapIcon);

                // Trial levels with an index above 5 show only a locked coffin, with no stars and
                // no required-star count.
                if (PlatformInterface.Instance.IsTrial && level.Index > 5)
                {
                    icon = new Sized2DRectangleMesh(atlas, "CoffinLocked");
                    icon.Size *= 0.75f;
                    addMesh(icon);
                }
                else
                {
                    icon = new Sized2DRectangleMesh(atlas, "CoffinOpen");
                    icon.Size *= 0.65f;
                    addMesh(icon);
                    // The open coffin is offset 50 along Y; the required-star text is placed
                    // relative to this offset.
                    icon.Offset = new Vector2(0, 50);

                    if (levelData.Completed)
                    {
                        mapIcon.SetTile(atlas, "MapBaseOn");
                        mapIcon.Size *= 0.65f;

                        int starCount = levelData.BestStars;
                        // Three stars sit at X offsets -32, 0 and 32, and the outer two (i = 0 and
                        // 2) are shifted by -6 in Y. The first BestStars of them switch to StarOn,
                        // so 2 best stars lights the left and middle ones.
                        for (int i = 0; i < 3; ++i)
                        {
                            Sized2DRectangleMesh starIcon = new Sized2DRectangleMesh(atlas, "StarOff");
                            starIcon.Size *= 0.65f;

                            starIcon.Offset = new Vector2(32 * (i - 1), 120);
                            if (i % 2 == 0)
                                starIcon.Offset += new Vector2(0, -6);

                            if (i < starCount)
                            {
                                starIcon.SetTile(atlas, "StarOn");
                                starIcon.Size *= 0.65f;
                            }

                            addMesh(starIcon);

                        }

                    }
                    else if (CampaignPersistentGameData.Instance.CampaignUnlockData.GetWorldData(level.World.Index).UnlockedStars < levelData.RequiredStars)
                    {
                        var requiredStarsText = new TextMesh(Quasar.GameUtils.Template.GameTemplate.StandardFont, new TextDrawProperties(0.7f, HorizontalAlignment.Center), 4);
                        requiredStarsText.StringBuilder.AppendNumber(levelData.RequiredStars);
                        requiredStarsText.Diffuse = GameMath.RGBToVector(147, 122, 105);

                        var textItem = new RenderItem(requiredStarsText);

                        // The text sits at the coffin's Y offset plus 21, so Y is 71, and is
                        // tilted by -0.1 radians about Z.
                        textItem.Transform.Translation = new Vector3(
                             -4, icon.Offset.Y + 21, 0);
                        textItem.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -0.1f);


                        addChild(textItem);

                        icon.SetTile(atlas, "CoffinLocked");
                        icon.Size *= 0.75f;
                    }
                }
            }
        }

        #endregion
    }
    //--------------------------------------------------------------------------------------------------------------------
}
