/*
 * Shows the level choice for one world. A LevelSelectScene lets the player pick a level, and a
 * LayoutScene drawn over it carries the button hints and any modal dialog. MainLoop updates the
 * layout first and turns the level scene off while a dialog is open, so input goes to the dialog.
 * With no dialog open, back input returns to world select and secondary input opens the world's
 * comic. A selected level either raises the trial dialog or fills the campaign parameters and
 * switches to the stage-loading section.
 */
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Scenes;
using ChibiDracula.Template;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using System;

namespace ChibiDracula.Sections
{
    class LevelSelectSection : GameSection
    {

        LevelSelectScene scene;

        private WorldDefinition world;

        private Layout guiLayout;
        private LayoutScene layoutScene;

        /// <summary>
        /// The scene is only built in initScenes, so the starting selection is kept here until
        /// then.
        /// </summary>
        private int initialIndex;
        /// <summary>
        /// Opens with the first level selected.
        /// </summary>
        public LevelSelectSection(WorldDefinition world) 
            : this(world, 0)
        {
            
        }

        public LevelSelectSection(WorldDefinition world, int selectedIndex)
            : base((int)GameSectionIds.LevelSelect)
        {
            this.world = world;
            this.initialIndex = selectedIndex;
            guiLayout = new Layout("", world.Name.Translate(), ExtendedGameTemplate.Template);

            ButtonInstructions instructions = new ButtonInstructions(guiLayout);
            instructions.AddInstructions(InputManager.MenuInputCodes.MenuOk, "OK".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.MenuSecondary, "SEE_COMIC".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.MenuBack, "BACK".Translate());
            
            guiLayout.AddControl(instructions);
        }
        
        private void Back_OnClick(ClickButton group, int mouseButton)
        {
            Back();
        }
        private void Comic_OnClick(ClickButton group, int mouseButton)
        {
            Comic_OnClick();
        }
        /// <summary>
        /// The return callback reads scene.CurrentItemIndex when it runs rather than when the comic
        /// opens. The rebuilt section therefore reopens on whatever level was highlighted at that
        /// point.
        /// </summary>
        private void Comic_OnClick()
        {
            BaseGame.Instance.NextGameSection = new ComicSection(world.ComicId, () => { BaseGame.Instance.NextGameSection = new LevelSelectSection(world, scene.CurrentItemIndex); });
        }
        /// <summary>
        /// initRenderProcesses reads layoutScene, so this method has to run before it.
        /// </summary>
        protected override void initScenes()
        {
            scene = new LevelSelectScene(world, initialIndex);
	        scene.OnLevelSelected += OnLevelSelected;
            scene.OnIncorrectLevelSelected += OnIncorrectLevelSelected;
	        AddScene( scene, true);

            layoutScene = new LayoutScene(guiLayout);
            AddScene(layoutScene, false);
        }

        private void OnIncorrectLevelSelected(LevelDefinition obj)
        {
            // The translated text is used as a format string, so a level with StarsRequired 12
            // puts 12 where {0} stands.
            guiLayout.ShowModal(new AdvancedDialog("LEVEL_NOT_AVAILABLE".Translate(), string.Format("MORE_STARS_NEEDED_{0}".Translate(), obj.StarsRequired), DialogOptions.Ok, null, guiLayout));
        }

        /// <summary>
        /// Only OK acts here. Cancel just closes the dialog and leaves the player on this screen.
        /// </summary>
        private void OnTrialEndDialog(DialogResult result, PlayerIndex whoPressed)
        {
            switch(result)
            {
                case DialogResult.OK:
                    PlatformInterface.Instance.TryBuy(whoPressed, guiLayout);
                    break;
            }
        }
        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();

            // Adds the layout scene to the main pass built by the base method, so the hints and
            // dialogs are rendered.
            mainRenderPass.addSource(layoutScene);
        }
        

        private void OnLevelSelected(LevelDefinition level)
        {

            // In trial mode any level index above 5 is blocked, for example index 6. The
            // IsDialogShown check stops a second dialog from stacking if a selection fires again
            // while one is open.
            if(PlatformInterface.Instance.IsTrial && level.Index > 5)
            {
                if(!guiLayout.IsDialogShown)
                    guiLayout.ShowModal(new AdvancedDialog("TRIAL_ENDED_TITLE".Translate(), "TRIAL_ENDED".Translate(), DialogOptions.OkAndCancel, OnTrialEndDialog, guiLayout));
            }
            else
            {
                
                // The parameters are reset first, then given the level, then PrepareNextRound
                // runs, and only after that is the loading section requested by id.
                CampaignPersistentGameData.Instance.InitGameParameters();
                CampaignPersistentGameData.Instance.GameParameters.Level = level;
                CampaignPersistentGameData.Instance.PrepareNextRound();
                BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.LoadStageSection;
            }
        }
        private void Back()
        {
            BaseGame.Instance.NextGameSection = new WorldSelectSection();
        }

        public override void MainLoop()
        {
            
            // The layout is updated before IsDialogShown is read, so a dialog closed this frame
            // reactivates the scene in the same frame.
            guiLayout.Update();
            if (!guiLayout.IsDialogShown)
            {
                scene.Active = true;
                if (InputManager.MenuCancel())
                {
                    Back();
                }
                // Both inputs are checked in one frame. If back and secondary arrive together, the
                // comic's NextGameSection overwrites the one set by Back.
                if (InputManager.MenuSecondary())
                {
                    Comic_OnClick();
                }
            }
            else
            {
                scene.Active = false;
            }
            // Runs after Active is set, so the scene already sees this frame's active state.
            base.MainLoop();
            
        }
    }
}
