/*
 * Runs one stage while it is played. The constructor subscribes to the game's stage-finished event
 * and the stage's image-message event, and builds the pause layout and the end-of-stage layout.
 * The scenes are built in the public InitScenes, which has to run before InitRenderProcesses
 * because the render setup reads those scenes. Every frame, MainLoop reads StageState to decide
 * what to pause, resume or update and which overlays to show. Results from the end dialog lead to
 * the next level, level select, the next world, a retry or a trial purchase prompt. Saving is
 * switched off for the section's lifetime and switched back on in Dispose.
 */
using System;
using System.Collections.Generic;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Scenes;
using ChibiDracula.Template;
using ChibiDracula.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using Quasar.Render;
using Quasar.Render.Sorters;
using Quasar.Scenes;
using Quasar.Shaders;

namespace ChibiDracula.Sections
{
    class StageSection : GameSection
    {
        private StageScene stageScene;
        private HUDScene HUDScene;
        
        private Scene layoutScene;
        private Scene gameWonScene;
        private Stage stage;

        private Layout pauseLayout;
        private Layout gameWonLayout;

        private PauseDialog pauseDialog;
      

        /// <summary>
        /// Set when Next lands on a trial-blocked level. While the stage is finished, MainLoop uses
        /// it to show the trial dialog again, or to continue once the game is no longer a trial.
        /// </summary>
        bool trialCausedPause;
        /// <summary>
        /// True only when the pause came from the guide overlay, so MainLoop resumes on its own
        /// once the guide closes. Pauses from Start or a disconnected pad clear it and wait for the
        /// pause menu instead.
        /// </summary>
        bool guideCausedPause;

        public StageSection(Stage stage)
            : base((int)GameSectionIds.Stage)
        {
            StorageManager.Instance.SaveEnabled = false;
            // Dispose removes this handler from the game object.
            GameManager.CurrentGame.OnStageFinished += OnStageFinished;
            this.stage = stage;
            pauseLayout = new Layout("Pause", "PAUSE_TITLE".Translate(), ExtendedGameTemplate.Template);
            pauseDialog = new PauseDialog(pauseLayout);
            pauseDialog.OnInteraction += OnPauseInteraction;
            pauseLayout.AddControl(pauseDialog);
            // Cancel in the pause layout resumes play instead of leaving the stage.
            pauseLayout.OnCancel += OnResume;
            gameWonLayout = new Layout("GameWon", "", ExtendedGameTemplate.Template);


            stage.OnShowImageMessage += OnShowImageMessage;
        }

        private void OnPauseInteraction(PauseDialog arg1, PauseDialog.PauseResult arg2)
        {
            switch (arg2)
            {
                case PauseDialog.PauseResult.Resume:
                    Resume();
                    break;

                case PauseDialog.PauseResult.Retry:
                    Retry();
                    break;

                case PauseDialog.PauseResult.Exit:
                    ForceExit();
                    break;
            }
        }

        

        private void Resume()
        {
            // Clears the player index that Start pinned when it paused the stage.
            InputManager.ClearForcedPlayerIndex();
            stage.Resume();
        }
        private void Retry()
        {
            BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.LoadStageSection;
        }
        private bool OnResume(Layout layout, PlayerIndex whoPressed)
        {
            Resume();
            return true;
        }

        public override void InitSection()
        {
            base.InitSection();
        }

        /// <summary>
        /// The stage scene is created first because the HUD needs its camera. The game-won scene
        /// starts disabled; MainLoop enables it when the stage finishes or shows a message.
        /// </summary>
        public void InitScenes()
        {
            stageScene = new StageScene(stage);
            AddScene(stageScene);

            HUDScene = new HUDScene(stage, stageScene.Camera);
            AddScene(HUDScene, false);

            layoutScene = new LayoutScene(pauseLayout);
            AddScene(layoutScene, false);

            gameWonScene = new LayoutScene(gameWonLayout);
            AddScene(gameWonScene, false);
            gameWonScene.Enabled = false;
        }

        public void InitRenderProcesses()
        {
            initRenderProcesses();
            
        }

        /// <summary>
        /// Left empty; scenes are created through the public InitScenes instead.
        /// </summary>
        protected override void initScenes()
        {
            
        }

        protected override void initRenderProcesses()
        {
            // The stage scene is split into five layer passes drawn in list order. Each one clears
            // depth, so depth from an earlier layer does not hide a later one. Only "Middle" uses
            // ZSorter and renders even when its layer is empty.
            List<SceneRenderData> stageSceneRenderData = new List<SceneRenderData>();

            SceneRenderData data;

            data = new SceneRenderData(stageScene, SimpleSorter.Instance);
            data.SetRenderLayer("Ground");
            data.ClearDepth = true;
            stageSceneRenderData.Add(data);

            data = new SceneRenderData(stageScene, SimpleSorter.Instance);
            data.SetRenderLayer("ViewCones");
            data.ClearDepth = true;
            stageSceneRenderData.Add(data);

            data = new SceneRenderData(stageScene, SimpleSorter.Instance);
            data.SetRenderLayer("Walls");
            data.ClearDepth = true;
            stageSceneRenderData.Add(data);

            data = new SceneRenderData(stageScene, ZSorter.Instance);
            data.SetRenderLayer("Middle");
            data.RenderEmptyLayers = true;
            data.ClearDepth = true;
            stageSceneRenderData.Add(data);

            
            data = new SceneRenderData(stageScene, SimpleSorter.Instance);
            data.SetRenderLayer("Ceiling");
            data.ClearDepth = true;
            stageSceneRenderData.Add(data);

            // The stage layers are drawn in their own pass, cleared each frame to the colour (0,
            // 0, 0.3, 1) with depth cleared too. The pass is wrapped in an extra render process.
            RenderPass2D pass = new RenderPass2D(true);
            pass.MustClearColor = true;
            pass.BackgroundColor = new Vector4(0f, 0f, 0.3f, 1f);
            pass.MustClearDepth = true;
            pass.addSource(stageSceneRenderData);
           
            RenderProcess process = new RenderProcess(pass);
            AddExtraRenderProcess(process);
            // The main pass is replaced with a new one. Its first source draws the extra process's
            // render target through the "XboxGamma" shader, followed by the HUD, the pause layout
            // and the game-won layout in that order.
            mainRenderPass = new RenderPass2D(false);
            MainRenderPass.addSource(new PostprocessScene(process.RenderTarget, ShaderManager.Shaders["XboxGamma"]));
            MainRenderPass.addSource(HUDScene, SimpleSorter.Instance);
            MainRenderPass.addSource(layoutScene, SimpleSorter.Instance);
            MainRenderPass.addSource(gameWonScene, SimpleSorter.Instance);
        }

        private void ForceExit()
        {

            // Goes back to level select for this world with the current level highlighted.
            BaseGame.Instance.NextGameSection = new LevelSelectSection(stage.Parameters.Level.World, stage.Parameters.Level.Index);
        }

        void OnShowImageMessage(Stage stage)
        {
            // Falls back to an empty message when the stage has no sign. Closing the dialog calls
            // stage.HideMessage.
            string message = "";
            if (stage.Sign != null)
            {
                message = stage.Sign.Name;
            }
            gameWonLayout.ShowModal(new TutorialDialog(message, OnShowMessageModeDialog, gameWonLayout));
           
        }

        private void OnShowMessageModeDialog()
        {
            stage.HideMessage();
        }

        void OnStageFinished(IGameData data)
        {
            // Stops the music before showing the end dialog, which reports its choice through
            // OnGameEndedDialogEnd.
            BaseGame.Instance.Jukebox.Stop();
            GameEndedDialog gameEndedDialog = new GameEndedDialog(gameWonLayout, stage);
            gameEndedDialog.OnClose += OnGameEndedDialogEnd;
            gameWonLayout.ShowModal(gameEndedDialog);
            
            
        }
        private void OnGameEndedDialogEnd(GameEndedDialog.GameEndResult obj)
        {
            
            switch (obj)
            {
                case GameEndedDialog.GameEndResult.Back:

                    // A won level moves the highlight one on: winning index 2 shows 3, losing
                    // shows 2. Winning index 4 in a world of 5 levels gives 5, which is not below
                    // LevelCount, so NextWorld runs instead.
                    int prevLevelToShow = stage.Parameters.Level.Index + (stage.WonLevel ? 1 : 0);
                    if (prevLevelToShow >= stage.Parameters.Level.World.LevelCount)
                    {
                        NextWorld();

                    }
                    else
                    {
                        BaseGame.Instance.NextGameSection = new LevelSelectSection(stage.Parameters.Level.World, prevLevelToShow);
                    }
                    break;

                case GameEndedDialog.GameEndResult.Next:

                    int currentLevel = stage.Parameters.Level.Index + (stage.WonLevel ? 1 : 0);
                    if (currentLevel >= stage.Parameters.Level.World.LevelCount)
                    {
                        NextWorld();
                    }

                    else
                    {
                        // The definition is looked up before the trial check, so currentLevel has
                        // to be a valid index here; the branch above guarantees it is below
                        // LevelCount.
                        LevelDefinition currentLevelDefinition = stage.Parameters.Level.World.Levels[currentLevel];
                        if (PlatformInterface.Instance.IsTrial && currentLevel > 5)
                        {
                            // The flag is set even when the dialog cannot be shown now because the
                            // guide or another dialog is open. The Finished case in MainLoop shows
                            // it later.
                            trialCausedPause = true;
                            if (!PlatformInterface.Instance.IsGuideVisible && !gameWonLayout.IsDialogShown)
                            {
                                ShowTrialDialog();
                            }
                        }
                        else
                        {
                            var levelData = CampaignPersistentGameData.Instance.CampaignUnlockData.GetLevelData(currentLevelDefinition);
                            // An unlocked next level is loaded directly with the same parameter
                            // sequence LevelSelectSection uses. A locked one opens level select on
                            // that level instead.
                            if (levelData.Unlocked)
                            {
                                CampaignPersistentGameData.Instance.InitGameParameters();
                                CampaignPersistentGameData.Instance.GameParameters.Level = currentLevelDefinition;
                                CampaignPersistentGameData.Instance.PrepareNextRound();
                                BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.LoadStageSection;
                            }
                            else
                            {
                                BaseGame.Instance.NextGameSection = new LevelSelectSection(stage.Parameters.Level.World, currentLevel);
                            }
                        }
                    }
                    break;

                case GameEndedDialog.GameEndResult.Retry:
                    BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.LoadStageSection;
                    break;
            }

        }

        private void ShowTrialDialog()
        {
            AdvancedDialog dialog = new AdvancedDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], LanguageManager.Texts["TRIAL_ENDED"], DialogOptions.OkAndCancel, OnTrialEndDialog, gameWonLayout);

            gameWonLayout.ShowModal(dialog);
        }

        /// <summary>
        /// OK opens the purchase flow. Cancel returns to level select with index 5 highlighted.
        /// </summary>
        private void OnTrialEndDialog(DialogResult result, PlayerIndex whoPressed)
        {
            switch (result)
            {
                case DialogResult.OK:
                    PlatformInterface.Instance.TryBuy(whoPressed, gameWonLayout);
                    
                    
                    break;

                case DialogResult.Cancel:
                    BaseGame.Instance.NextGameSection = new LevelSelectSection(stage.Parameters.Level.World, 5);
                    break;


            }
        }
        private void NextWorld()
        {
            // After the last world, comic 6 plays and then world select opens on the last world.
            // Otherwise world select opens on the current world's index.
            if (stage.Parameters.Level.World.Index == WorldDefinitionManager.Worlds.Count-1)
            {
                BaseGame.Instance.NextGameSection = new ComicSection(6, () => { BaseGame.Instance.NextGameSection = new WorldSelectSection(WorldDefinitionManager.Worlds.Count - 1); });
            }
            else
            {
                BaseGame.Instance.NextGameSection = new WorldSelectSection(stage.Parameters.Level.World.Index);
            }
        }


        public override void MainLoop()
        {
            // The HUD is hidden once the stage is finished.
            HUDScene.Enabled = !stage.IsFinished;
            
            switch (stage.StageState)
            {
                case StageState.Paused:
                    // Music is muted while paused and set back to full in every other state.
                    BaseGame.Instance.Jukebox.Volume = 0;
                    // Only a guide-caused pause resumes by itself, and only once the guide has
                    // closed. Any other pause keeps the pause menu updating.
                    if (guideCausedPause && !PlatformInterface.Instance.IsGuideVisible)
                    {
                        guideCausedPause = false;
                        Resume();
                    }

                    else
                    {
                        pauseLayout.Update();
                    }
                    break;

                case StageState.Finished:

                    // With trialCausedPause set, the trial dialog is shown again whenever no
                    // dialog is open. If the game is no longer a trial, the Next path runs again,
                    // and this time it passes the trial check and loads the level.
                    if (trialCausedPause && PlatformInterface.Instance.IsTrial && !gameWonLayout.IsDialogShown)
                    {
                        ShowTrialDialog();
                    }
                    if (trialCausedPause && !PlatformInterface.Instance.IsTrial)
                    {
                        OnGameEndedDialogEnd(GameEndedDialog.GameEndResult.Next);
                    }

                    BaseGame.Instance.Jukebox.Volume = 1;
                    gameWonLayout.Update();
                    break;

                case StageState.ShowingMessage:
                    BaseGame.Instance.Jukebox.Volume = 1;
                    gameWonLayout.Update();
                    break;

                default:
                    BaseGame.Instance.Jukebox.Volume = 1;
                    // Only the stage player's own pad is checked. A disconnect or a Start press
                    // pauses with the pause menu. Start also pins menu input to that player until
                    // Resume clears it.
                    Player player = stage.Player;
                    if (!Gamepad.Instance(player.Owner).Connected)
                    {
                        guideCausedPause = false;
                        stage.Pause();
                    }
                    if (InputManager.MenuStart(player.Owner))
                    {
                        guideCausedPause = false;
                        InputManager.SetForcedPlayerIndex(player.Owner);
                        stage.Pause();
                    }
                    // The guide check comes last, so when Start and the guide both happen in one
                    // frame, guideCausedPause ends up true.
                    if (PlatformInterface.Instance.IsGuideVisible)
                    {
                        guideCausedPause = true;
                        stage.Pause();
                    }

                    break;

            }
            layoutScene.Enabled = stage.IsPaused;
            // The end layout is visible both when the stage is finished and while it shows a
            // message, matching the cases that update gameWonLayout.
            gameWonScene.Enabled = stage.StageState == StageState.Finished || stage.StageState == StageState.ShowingMessage;
        }

        /// <summary>
        /// Restores saving and music volume and removes the stage-finished handler from the game
        /// object. It then disposes the scenes and clears the shared antialias pass. The GC runs
        /// twice around WaitForPendingFinalizers, so objects released by finalizers are collected
        /// in the second pass.
        /// </summary>
        public override void Dispose()
        {
            StorageManager.Instance.SaveEnabled = true;
            BaseGame.Instance.Jukebox.Volume = 1;
            if(GameManager.CurrentGame != null)
                GameManager.CurrentGame.OnStageFinished -= OnStageFinished;
            if (stageScene != null)
                stageScene.Dispose();
            stageScene = null;
            if (HUDScene != null)
                HUDScene.Dispose();

            ChibiDraculaGame.AntialiasPass.Clear();

            HUDScene = null;
            stage = null;
            base.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
