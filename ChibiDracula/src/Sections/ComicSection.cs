/*
 * Game section that shows a single ComicScene for the given comic id on a cleared black
 * background, starts the Comic song list when constructed, and hands the end-of-comic callback on
 * to the scene.
 */
using System;

using Quasar.GameUtils.Sections;

using ChibiDracula.Scenes;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace ChibiDracula.Sections
{
    internal class ComicSection : GameSection
    {
        private int comicId;
        private Action comicEndedAction;

        public ComicSection(int comicId, Action comicEndedAction) : base(ExtendedGameState.Comic)
        {
            this.comicEndedAction = comicEndedAction;
            this.comicId = comicId;

            BaseGame.Instance.Jukebox.StartSonglist("Comic");
        }

        protected override void initScenes()
        {
            ComicScene cs = new ComicScene(comicId, comicEndedAction);

            AddScene(cs, true);
        }

        protected override void initRenderProcesses()
        {
            base.initRenderProcesses();
            // Clears to opaque black before drawing the comic scene.
            mainRenderPass.MustClearColor = true;
            mainRenderPass.BackgroundColor = new Vector4(0, 0, 0, 1);

        }

        public override void Dispose()
        {
            base.Dispose();

        }
    }
}
