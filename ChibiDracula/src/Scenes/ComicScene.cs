/*
 * Plays a comic as a timed slideshow with skip support. The constructor loads the layout for the
 * comic id, adds a full-screen background, and creates an initially transparent page item for each
 * image in the layout. It then starts a coroutine that the dispatcher advances on every Update.
 * The coroutine waits, reveals pages one by one with their sounds, holds, fades all pages out and
 * finally invokes the end handler. A menu-interact input during the page reveal sets a flag that
 * ends the reveal and jumps to showing every page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quasar.Scenes;
using Quasar.Coroutine;
using Quasar.Meshes;
using Quasar;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Quasar.Audios;
using Quasar.GameUtils.MiGUI.Definition.Decorations;

namespace ChibiDracula.Scenes
{
    class ComicScene : Scene2D
    {
        /// <summary>
        /// A page's texture and its sound effect are both looked up by the same content id.
        /// </summary>
        private class PageItem : RenderItem
        {
            public PageItem(Quasar.Global.Layout2D layout, string id)
            {
                this.Transform.Translation = new Vector3(layout.position, 0);
                var tex = Quasar.Textures.TextureManager.Textures[id];
                var mesh = new Sized2DRectangleMesh(layout.size, tex);
                this.addMesh(mesh);
                this.audio = new SimpleAudio(SoundEffectManager.SoundEffects[id]);
            }

            private SimpleAudio audio;
            public void PlaySound()
            {
                if (this.audio != null)
                    this.audio.Start();
            }



            public override void Dispose()
            {
                if (this.audio != null)
                {
                    this.audio.Dispose();
                    this.audio = null;
                }

                base.Dispose();
            }
        }


        private System.Action comicEndedHandler;
        private CoroutineDispatcher dispatcher;
        private List<PageItem> pages = new List<PageItem>();
        private RenderItem pagesItem;

        public ComicScene(int id,System.Action comicEndedHandler)
        {
            this.comicEndedHandler = comicEndedHandler;

            // Only the first child of the loaded layout is used. It holds the page images.
            var layout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Comics/" + id, Engine.GUISize).Children.First();

            var backgroundId = id;
            // Comic 6 reuses background 1 and has no background of its own.
            if (id == 6)
                backgroundId = 1;
            var sprite = new Sized2DRectangleMesh(new Vector2(1280,960),Quasar.Textures.TextureManager.Textures["Comic/BG" + GameMath.IntToString( backgroundId)]);
            base.Add(new RenderItem(sprite));

            this.pagesItem = new RenderItem();
            this.Add(this.pagesItem);

            // Pages are looked up by the names id_1 up to id_N, where N is the child count. For
            // comic 3, these are "3_1", "3_2" and so on. Children that are not Image are skipped.
            for (int i = 1; i <= layout.ChildCount; i++)
            {
                var pageLayout = layout.FindChildren(GameMath.IntToString(id) + "_" + GameMath.IntToString(i), true);
                var image = pageLayout as Image;
                if (image != null)
                {
                    var page = new PageItem(pageLayout.GetData(), image.ContentPath);
                    page.Alpha = 0;
                    this.pages.Add(page);

                    this.pagesItem.addChild(page);
                }

            }

            this.dispatcher = new CoroutineDispatcher();
            // Nothing advances until Update calls the dispatcher, so the comic's timing depends on
            // the scene being updated.
            this.dispatcher.Start(this.UpdateComic());
        }


        public override void Update()
        {
            this.dispatcher.Update();

            base.Update();
        }

        private IEnumerable UpdateComic()
        {
        
            //wait some time to start
            yield return Coroutines.WaitTime(500);

            // show each page
            yield return Coroutines.DoWhileCondition(this.UpdatePages(), this.CheckSkip);


            // Sets every page to full alpha, whether the reveal finished normally or was skipped
            // part-way.
            foreach (var page in this.pages)
                page.Alpha = 1f;

            yield return Coroutines.WaitTime(1500);
            // Only the pages fade out. The background stays as it is.
            yield return Coroutines.TransitionAlpha(this.pagesItem, 1, 0, 500);


            
            if (this.comicEndedHandler != null)
                this.comicEndedHandler();
        }

        /// <summary>
        /// Checks for inputs to skip to the end of the comic
        /// </summary>
        /// <returns>False when to stop the current coroutine</returns>
        private bool CheckSkip() {
            // Returning false stops the page coroutine, and setting skipAll also stops its loop.
            if (Quasar.Input.InputManager.MenuInteract())
            {
                this.skipAll = true;
                return false;
            }

            return true;
        }

        private bool skipAll = false;
        private IEnumerable UpdatePages() {

            // show each comic page
            for (int i = 0;i < this.pages.Count && !this.skipAll; i++)
            {
                var pi = this.pages[i];
                pi.PlaySound();

                // Each page fades in over 900 and then holds for 2500 before the next page starts,
                // so about 3400 per page.
                yield return Coroutines.TransitionAlpha(pi.Mesh, 0f, 1f, 900);
                yield return Coroutines.WaitTime(2500);

                // Sets the page item's own alpha to 1, since the fade above changes only its mesh
                // and the item was created at alpha 0.
                pi.Alpha = 1f;
            }
        }

    }
}
