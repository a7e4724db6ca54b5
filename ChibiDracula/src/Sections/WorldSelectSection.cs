/*
 * Runs the world selection screen: a WorldSelectScene for choosing a world plus a GUI layout
 * showing button instructions. A chosen world goes straight to its level select once it has
 * unlocked stars; otherwise its comic plays first and then leads to level select. MainLoop updates
 * the layout, maps menu cancel to the main menu, and maps the secondary button to comic 1, which
 * then returns here at the world the scene shows.
 */
using System;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Scenes;
using ChibiDracula.Template;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.Input;
using Quasar.Language;

namespace ChibiDracula.Sections
{
    class WorldSelectSection : GameSection
    {
        private WorldSelectScene scene;

        private readonly Layout guiLayout;
        private LayoutScene layoutScene;

        /// <summary>
        /// Index the scene starts on; the comic callback passes the scene's current index back in,
        /// so the screen reopens at the same world.
        /// </summary>
        private readonly int initialIndex;

        public WorldSelectSection()
            :this(0)
        {
            
        }

        public WorldSelectSection(int initialIndex)
            : base(BaseGame.GameSectionWorldSelect)
        {
            this.initialIndex = initialIndex;
            this.guiLayout = new Layout("", LanguageExtender.Translate("WORLD_SELECT"), ExtendedGameTemplate.Template);
           
                

            var instructions = new ButtonInstructions(this.guiLayout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Accept, LanguageExtender.Translate("OK"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Secondary, LanguageExtender.Translate("SEE_COMIC"));
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            this.guiLayout.AddControl(instructions);
        }

        private void Back_OnClick(ClickButton group, int mouseButton)
        {
            this.Back();
        }

        private void Comic_OnClick(ClickButton group, int mouseButton)
        {
            Comic_OnClick();
        }

        private void Comic_OnClick()
        {
            BaseGame.Instance.NextGameSection = new ComicSection(1, () =>
            {
                // scene.CurrentItemIndex is read when the callback runs after the comic, not when
                // the comic is started.
                BaseGame.Instance.NextGameSection = new WorldSelectSection(scene.CurrentItemIndex);
            });
        }

        protected override void initScenes()
        {
            // The scene is built here, so initialIndex must already be set by the constructor.
            this.scene = new WorldSelectScene(initialIndex);
            this.scene.OnWorldSelected += this.OnWorldSelected;
            this.AddScene(this.scene, true);

            this.layoutScene = new LayoutScene(this.guiLayout);
            this.AddScene(this.layoutScene, false);
        }

        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();
            // Adds the GUI layout scene as a render source after the base setup; layoutScene is
            // created in initScenes, so that must already have run.
            this.mainRenderPass.addSource(this.layoutScene);
        }

        private void OnWorldSelected(WorldDefinition world)
        {
            var persistent = GameManager.PersistentData as CampaignPersistentGameData;
            // With no campaign data, or with no unlocked stars in this world, the comic comes
            // first; a world with 0 stars gets its comic before level select.
            if (persistent != null && persistent.CampaignUnlockData.GetWorldData(world.Index).UnlockedStars > 0)
            {
                BaseGame.Instance.NextGameSection = new LevelSelectSection(world);
            }
            else
            {
                BaseGame.Instance.NextGameSection = new ComicSection(world.ComicId,
                    () => { BaseGame.Instance.NextGameSection = new LevelSelectSection(world); });
            }
        }

        private void Back()
        {
            BaseGame.Instance.NextGameSectionId = BaseGame.GameSectionMainMenu;
        }

        public override void MainLoop()
        {
            this.guiLayout.Update();

            // Both checks run every frame, so cancel and secondary can each set a next section in
            // the same frame.
            if (InputManager.MenuCancel())
            {
                Back();
            }
            if (InputManager.MenuSecondary())
            {
                Comic_OnClick();
            }
            base.MainLoop();
        }
    }
}
