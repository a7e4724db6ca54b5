/*
 * Runs while a stage loads. The constructor stops the jukebox and adds a StageLoader control to
 * the section layout. initScenes starts loading and shows a loading item, and when the loader
 * reports completion its section becomes the game's next section. Load errors go to
 * BaseGame.ErrorFound. Disposing while still loading or after the load disposes the loaded
 * section.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Scenes;
using ChibiDracula.Items;
using ChibiDracula.Template.Controls;
using Quasar.GameUtils.Game;
using Quasar;
#endregion

namespace ChibiDracula.Sections
{
    //--------------------------------------------------------------------------------------------------------------------
    class LoadingSection : GUISection
    {
        StageLoader loader;

        Scene loadingScene;
        LoadingItem loadingItem;

        public LoadingSection()
            : base(SectionHibernationTime.MediumHibernation,  new Quasar.GUI.Layout("","",ChibiDracula.Template.ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(this.Layout);
            loader.LoadFinished += OnFinishLoad;
            loader.LoadError += OnLoadError;

            this.Layout.AddControl(loader);
            BaseGame.Instance.Jukebox.Stop();
        }
        protected override void initScenes()
        {
            base.initScenes();

            // Loading starts before the loading scene is built; LoadFinished and LoadError were
            // subscribed in the constructor, so both handlers are already in place.
            loader.startLoading();

            loadingItem = new LoadingItem();

            loadingScene = new Scene2D();
            loadingScene.Add(loadingItem);

            AddScene(loadingScene, true);
        }
        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();

            // The clear colour is transparent black.
            this.mainRenderPass.BackgroundColor = Vector4.Zero;
            this.mainRenderPass.MustClearColor = true;

        }
        private void OnLoadError(System.Exception ex)
        {
            BaseGame.Instance.ErrorFound(ex);
        }
        private void OnFinishLoad()
        {
            BaseGame.Instance.NextGameSection = loader.LoadedSection;
        }

        public override void MainLoop()
        {
            // Presence is set to InGame on every pass of the loop, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.InGame);
            base.MainLoop();

        }

        public override void Dispose()
        {
             if (loader.LoadState == Quasar.GameUtils.Template.Controls.ELoadState.StageLoaded ||
                 loader.LoadState == Quasar.GameUtils.Template.Controls.ELoadState.Loading)
             {
                 // Any exception from disposing the loaded section is caught and ignored, so
                 // base.Dispose still runs.
                 try
                 {
                     if (loader.LoadedSection != null)
                         loader.LoadedSection.Dispose();

                 }
                 catch (System.Exception)
                 {
                 }
             }

            base.Dispose();
        }
    }
    //--------------------------------------------------------------------------------------------------------------------
}
