/*
 * The loading screen's control. startLoading() asks for a load, which runs on the next update:
 * the current campaign game loads its stage, the stage's section is built with its scenes and
 * render processes ready, and the game starts; LoadFinished then hands LoadedSection over and the
 * state moves past StageLoaded, so the loading section no longer disposes it. An exception raises
 * LoadError instead.
 */
using System;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Sections;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;

namespace ChibiDracula.Template.Controls
{
    class StageLoader : Control
    {
        public event Action LoadFinished;
        public event Action<Exception> LoadError;

        public ELoadState LoadState { get; private set; }
        public StageSection LoadedSection { get; private set; }

        public StageLoader(Layout layout)
            : base(layout)
        {
        }

        public void startLoading()
        {
            LoadState = ELoadState.Loading;
        }

        public override void Update()
        {
            base.Update();
            if (LoadState != ELoadState.Loading) return;

            try
            {
                var game = (CampaignGameData)GameManager.CurrentGame;
                game.LoadStage();
                LoadedSection = new StageSection(game.Stage);
                LoadedSection.InitScenes();
                LoadedSection.InitRenderProcesses();
                game.StartGame();
                LoadState = ELoadState.StageLoaded;
            }
            catch (Exception ex)
            {
                LoadState = ELoadState.Idle;
                if (LoadError != null) LoadError(ex);
                return;
            }

            if (LoadFinished != null) LoadFinished();
            LoadState = ELoadState.Finished;
        }
    }
}
