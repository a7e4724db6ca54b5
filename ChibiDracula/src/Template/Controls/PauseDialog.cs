/*
 * Pause menu control. It loads the "GuiLayouts/Pause" layout, creates Back, Retry and Resume
 * buttons plus gamepad hint buttons, and reports the choice through OnInteraction as a
 * PauseResult. Clicks with button 0 raise the event. Update also maps the menu interact, cancel
 * and secondary inputs to Resume, Exit and Retry. Dispose clears every subscriber.
 */
using System;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Input;

namespace ChibiDracula.Template.Controls
{
    public class PauseDialog : Container
    {
        public const string Type = "PauseDialog";
        public override string ControlType { get { return Type; } }

        public enum PauseResult
        {
            Resume,
            Retry,
            Exit
        }

        /// <summary>
        /// Passes the dialog itself and the chosen result.
        /// </summary>
        public event Action<PauseDialog, PauseResult> OnInteraction;


        public override bool CheckClick(Quasar.Input.PointDevice pointDevice, PointStatus status, int index, Vector2 position)
        {
            return base.CheckClick(pointDevice, status, index, position);
        }

        #region Constructors
        public PauseDialog(Quasar.GUI.Layout layout)
            : base(layout)
        {
            var myLayout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Pause", Engine.GUISize);
            // The "Root" node's data becomes this container's own layout.
            LayoutData = myLayout.FindChildren("Root", false).GetData();

            var backLayout = myLayout.FindChildren("ButtonBack", true);
            var retryLayout = myLayout.FindChildren("ButtonRetry", true);
            var resumeLayout = myLayout.FindChildren("ButtonResume", true);

            // Each button gets its data from the loaded pause layout but is constructed with the
            // layout passed to this constructor.
            var backButton = new ClickButton(backLayout.GetData(), layout);
            backButton.SetParameter("AtlasImage", "ButtonRoundLevels");
            backButton.OnClick += OnBack;

            AddControl(backButton);

            var retryButton = new ClickButton(retryLayout.GetData(), layout);
            retryButton.SetParameter("AtlasImage", "ButtonRetry");
            retryButton.OnClick += OnRetry;

            AddControl(retryButton);

            var resumeButton = new ClickButton(resumeLayout.GetData(), layout);
            resumeButton.SetParameter("AtlasImage", "ButtonPlayBig");
            resumeButton.OnClick += OnResume;

            AddControl(resumeButton);

            //
            //  Gamepad buttons
            //
            var backGamepadLayout = myLayout.FindChildren("GamepadBack", true);
            var retryGamepadLayout = myLayout.FindChildren("GamepadRetry", true);
            var resumeGamepadLayout = myLayout.FindChildren("GamepadResume", true);


            // The gamepad hint buttons have no OnClick handler. They only show the button image
            // beside the matching action, and Update handles the input.
            var backButtonGamepad = new ClickButton(backGamepadLayout.GetData(), layout);
            backButtonGamepad.SetParameter("AtlasImage", "GamepadButtonB");

            AddControl(backButtonGamepad);

            var retryButtonGamepad = new ClickButton(retryGamepadLayout.GetData(), layout);
            retryButtonGamepad.SetParameter("AtlasImage", "GamepadButtonX");

            AddControl(retryButtonGamepad);

            var resumeButtonGamepad = new ClickButton(resumeGamepadLayout.GetData(), layout);
            resumeButtonGamepad.SetParameter("AtlasImage", "GamepadButtonA");

            AddControl(resumeButtonGamepad);
        }

        #endregion

        #region Event Handling
        private void OnBack(ClickButton group, int mouseButton)
        {
            // Only button 0 triggers the action. Any other button index is ignored.
            if (mouseButton != 0) return;

            // The null check avoids an exception when nothing is subscribed.
            if (OnInteraction != null)
                OnInteraction(this, PauseResult.Exit);
        }

        private void OnResume(ClickButton group, int mouseButton)
        {
            if (mouseButton != 0) return;

            if (OnInteraction != null)
                OnInteraction(this, PauseResult.Resume);
        }

        private void OnRetry(ClickButton group, int mouseButton)
        {
            if (mouseButton != 0) return;

            if (OnInteraction != null)
                OnInteraction(this, PauseResult.Retry);
        }
        #endregion

        public override void Update()
        {
            // The base update runs first, so child controls update before the keyboard and gamepad
            // checks.
            base.Update();

            //
            //  Faster menu navigation without touch
            //
            if (InputManager.MenuInteract())
                if (OnInteraction != null) OnInteraction(this, PauseResult.Resume);

            if (InputManager.MenuCancel())
                if (OnInteraction != null) OnInteraction(this, PauseResult.Exit);

            if (InputManager.MenuSecondary())
                if (OnInteraction != null) OnInteraction(this, PauseResult.Retry);

        }

        #region Dispose
        /// <summary>
        /// The finalizer calls Dispose, which only drops the event subscribers.
        /// </summary>
        ~PauseDialog() { Dispose(); }
        public override void Dispose()
        {
            // Clearing the event releases the subscribers' handlers, so later clicks or inputs
            // raise nothing.
            OnInteraction = null;
        }
        #endregion
    }
}
