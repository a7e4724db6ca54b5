/*
 * Runs the title screen. It resets game, input and storage state, shows a pulsing logo with a
 * press-to-start prompt, and moves to the main menu when a player starts. The constructor wires a
 * hidden PressAToStart control, which requires sign-in and storage, to OnSelected, and routes
 * cancel to an exit prompt. initRenderProcesses builds a scene holding the logo, the prompt text
 * and a full-screen fader, and MainLoop animates them each frame from the fade state and progress.
 */
using System;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Template;
using ChibiDracula.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Particles;
using Quasar.Render;
using Quasar.Scenes;
using Quasar.Textures;
using static Quasar.Global.Timer;

namespace ChibiDracula.Sections
{
    class LogoSection : GUIFadeSection
    {


        #region Constants and Fields

        /// <summary>
        /// Static, so it survives across instances; cleared when a player first starts, so later
        /// visits to this screen keep the fader hidden.
        /// </summary>
        private static bool isFirstStart = true;

        private PressAToStart pressAToStart;
        private RenderItem logoItem;

        #endregion

        #region Constructor

        public LogoSection()
            : base(BaseGame.GameSectionLogo, new Layout("Logo", "", ExtendedGameTemplate.Template))
        {
            // Each construction clears the game manager, player input indices and storage devices
            // before the start control is set up.
            GameManager.Clear();
            InputManager.ClearIndices();
            StorageManager.Instance.ClearStorageDevices();

            this.pressAToStart = new PressAToStart(this.Layout);
            this.pressAToStart.NeedsSignIn = true;
            this.pressAToStart.CheckStorage = true;
            this.pressAToStart.MandatoryStorage = true;
            this.pressAToStart.OnSelected += this.OnSelected;
            this.pressAToStart.Visible = false;
            this.Layout.AddControl(this.pressAToStart);

            // Cancel shows the exit prompt and is reported as handled.
            this.Layout.OnCancel += (l, p) =>
                                    {
                                        this.PromptExit(p);
                                        return true;
                                    };
        }

        private void PromptExit(PlayerIndex whoPressed)
        {
            this.Layout.ShowDialog(LanguageManager.Texts["EXIT"],
                                   LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.YesNo, this.OnExitDialog);
        }

        private void OnExitDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                // Only a Yes answer ends the game; No leaves the screen as it is.
                BaseGame.Instance.FinishGame();
            }
        }

        #endregion

        #region GameSection Support

        protected override void initRenderProcesses()
        {
            base.initRenderProcesses(); //In case there is additonal control rendering

            var fadeScene = new Scene2D();
            AddScene(fadeScene, false);

            this.logoItem =
                new RenderItem(new Sized2DRectangleMesh(new Vector2(1024f, 512f), TextureManager.Textures["GUI/Logo"]));
            fadeScene.Add(this.logoItem);

            this.text = new TextMesh(GameTemplate.StandardFont,
                   new TextDrawProperties(HorizontalAlignment.Center));
            this.text.Text = LanguageExtender.Translate("PRESS_TO_START");
            // Offsets the prompt by 35% of the GUI height along negative y; with a GUI height of
            // 720 the offset is -252.
            this.text.Offset = new Vector2(0f, Engine.GUISize.Y * -.35f);
            fadeScene.Add(new RenderItem(this.text));

            this.faderItem =
                new RenderItem(new Sized2DRectangleMesh(Engine.GUISize, Vector3.Zero));
            this.faderItem.Mesh.Alpha = 1f;
            // A z of 1 separates the fader from the logo and text, which stay at z 0.
            this.faderItem.Transform.Translation = new Vector3(0f, 0f, 1f);
            fadeScene.Add(this.faderItem);

            // The fade scene is inserted as the first source of the main render pass, ahead of the
            // sources the base class added.
            this.MainRenderPass.insertSource(0, fadeScene);
        }

        protected virtual void OnSelected(PlayerIndex obj)
        {
            // Presses during a fade are ignored, so a second transition cannot start.
            if (this.IsFading) return;

            GameTemplate.InteractionAudio.Start();

            this.SetNextSection(new MainMenuSection());
            isFirstStart = false;
        }

        #endregion


        #region Disposable

        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion


        #region GameItem

        /// <summary>
        /// Kept between frames so the FadeIn scaling starts from the last pulse scale.
        /// </summary>
        private float logoScale = 1f;
        private RenderItem faderItem;
        private TextMesh text;

        public override void MainLoop()
        {

            if (State != FadeState.FadeIn)
            {
                // Pulses between 0.75 and 1.25 with a period of 2π/0.2, about 31.4 seconds.
                logoScale = 1f + .25f * (float)Math.Sin(DefaultTimer.TotalTimeSeconds * .2f);
                logoItem.Transform.Scale = new Vector3(logoScale);
            }
            else
            {
                // During FadeIn, the scale eases from the last pulse value toward 1 as
                // FadeProgress rises, and the alpha below falls from 1.
                logoItem.Transform.Scale = new Vector3(GameMath.Hermite(logoScale, 1f, this.FadeProgress));
            }
            logoItem.Alpha = State == FadeState.FadeIn ? GameMath.Hermite(1 - this.FadeProgress) : 1f;

            this.text.Alpha = (IsFading ? 0 : 1);
          

            faderItem.Visible = isFirstStart;
            // During FadeOut the fader goes from opaque to clear, so a progress of 0.25 gives an
            // alpha of 0.75; in other states it is clear.
            faderItem.Mesh.Alpha = State == FadeState.FadeOut ? 1f - this.FadeProgress : 0f;

            base.MainLoop();
        }

        #endregion
    }
}
