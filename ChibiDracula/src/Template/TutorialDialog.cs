/*
 * A modal tutorial dialog holding an image id. It closes on a menu interaction after a short
 * delay, or on a left click on its hidden OK button. Closing records which player pressed, raises
 * OnInteraction and hides the modal through the layout. The completion handler passed in runs only
 * when FinishDialog is called, which then disposes the dialog and so clears the handler.
 */
using System;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Input;
using Quasar.Meshes;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ChibiDracula.Template
{
    /// --------------------------------------------------
    /// <summary>
    /// Tutorial dialog.
    /// </summary>
    /// --------------------------------------------------
    public class TutorialDialog : Container, IModalDialog
    {
        /// <summary>
        /// Returned as ControlType to identify this kind of control.
        /// </summary>
        public const String Type = "TutorialDialog";

        // --------------------------------------------------
        /// <summary>
        /// Event for interactions.
        /// </summary>
        // --------------------------------------------------
        public event Action<TutorialDialog> OnInteraction;

        // --------------------------------------------------
        /// <summary>
        /// Handler to be fired.
        /// </summary>
        // --------------------------------------------------
        private event Action handler;

        // --------------------------------------------------
        /// <summary>
        /// The image
        /// </summary>
        // --------------------------------------------------
        private String image;
        public String Image
        {
            get
            {
                return image;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Control type
        /// </summary>
        // --------------------------------------------------
        public override string ControlType
        {
            get
            {
                return Type;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Active time.
        /// </summary>
        // --------------------------------------------------
        private long activeTime;

        // --------------------------------------------------
        /// <summary>
        /// Who pressed
        /// </summary>
        // --------------------------------------------------
        private PlayerIndex whoPressed;

        // --------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        // --------------------------------------------------
        public TutorialDialog(String image, Action handler, Quasar.GUI.Layout layout)
            : base(layout)
        {
            this.image = image;
            // Menu interaction is ignored until the default timer's TotalTime has moved 250 units
            // past the moment of construction.
            this.activeTime = Timer.DefaultTimer.TotalTime + 250;

            // A null handler is not subscribed, so FinishDialog then calls nothing.
            if (handler != null)
                this.handler += handler;

            // Setup dimensions
            LayoutData = new Layout2D(Engine.GUISize);

            // Ok Button
            var okButton = new ClickButton(new Layout2D(Size), this.Layout);
            // The button is invisible but still subscribed, so any click it receives goes to
            // OnYes.
            okButton.OnClick += OnYes;
            okButton.Visible = false;
            okButton.SetParameter("AtlasImage", "ButtonOk");
            AddControl(okButton);

        }

        // --------------------------------------------------
        /// <summary>
        /// When the player presses ok.
        /// </summary>
        /// <param name="group"></param>
        // --------------------------------------------------
        private void OnYes(ClickButton group, int mouseButton)
        {
            // Left click only
            if (mouseButton != 0)
                return;

            // Mouse clicks are credited to player one.
            EndDialog(PlayerIndex.One);
        }

        // --------------------------------------------------
        /// <summary>
        /// Update.
        /// </summary>
        // --------------------------------------------------
        public override void Update()
        {
            // Check ok/back
            if (Timer.DefaultTimer.TotalTime >= this.activeTime)
            {
                // Starts at player one; MenuInteract receives it by reference and may replace it
                // with the player who interacted.
                PlayerIndex index = PlayerIndex.One;
                if (InputManager.MenuInteract(ref index))
                    EndDialog(index);
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// End the dialog.
        /// </summary>
        // --------------------------------------------------
        private void EndDialog(PlayerIndex whoPressed)
        {
            // Recorded before listeners are notified.
            this.whoPressed = whoPressed;
            if (OnInteraction != null)
                OnInteraction(this);

            // We're outta here.
            Layout.HideModal();
        }

        // --------------------------------------------------
        /// <summary>
        /// Performs the handler call by force.
        /// </summary>
        // --------------------------------------------------
        public void FinishDialog()
        {
            // The handler runs before Dispose clears it, so a second FinishDialog call runs
            // nothing.
            if (handler != null)
                handler();
            Dispose();
        }

        // --------------------------------------------------
        /// <summary>
        /// Destructor.
        /// </summary>
        // --------------------------------------------------
        ~TutorialDialog()
        {
            // The finalizer also clears the handler through Dispose.
            Dispose();
        }

        // --------------------------------------------------
        /// <summary>
        /// Free resources.
        /// </summary>
        // --------------------------------------------------
        public override void Dispose()
        {
            // Only the handler is dropped here.
            this.handler = null;
        }
    }
}
