/*
 * Implements a modal dialog laid out from the "GuiLayouts/Dialog" definition, with either an OK
 * button or Yes and No buttons, plus matching gamepad button images. A left mouse click on a
 * button, or menu interact or cancel input once the optional delay has passed, calls EndDialog.
 * EndDialog stores the result and the answering player, raises OnInteraction and hides the modal.
 * The DialogHandler is not called then: FinishDialog calls it with the stored values and disposes
 * the dialog, which drops the handler.
 */
#region Using Statements
using System;
using Quasar.Global;
using Quasar.GUI;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.GameUtils.MiGUI;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GameUtils.MiGUI.Definition.Decorations;
using Quasar.GameUtils.Game;
using static Quasar.Global.Timer;	
using Layout = Quasar.GUI.Layout;
#endregion

namespace ChibiDracula.Template
{
	public class AdvancedDialog : Container, IModalDialog
	{

		#region Constants and Fields

		public const string Type = "AdvancedDialog";

		private DialogOptions options;
		private string title;
		private string text;

		private event Action<AdvancedDialog, DialogResult> interact;

		private event DialogHandler handler;
		/// <summary>
		/// Timer value before which Update ignores input: the creation time plus the delay, so a
		/// delay of 0 accepts input at once.
		/// </summary>
		private long activeTime;

		private Layout2D content;
		private Quasar.GameUtils.MiGUI.Definition.Layout iLayout;
		private DialogResult result;
		private PlayerIndex whoPressed;
		#endregion

		#region Properties

		public override string ControlType { get { return AdvancedDialog.Type; } }
		public DialogOptions Options { get { return options; } }

		public string Title { get { return title; } }

		public string Text { get { return text; } }

		public event Action<AdvancedDialog, DialogResult> OnInteraction
		{
			add
			{
				interact += value;
			}

			remove
			{
				interact -= value;
			}
		}
		public Layout2D ContentLayout { get { return content; } }

		public Quasar.GameUtils.MiGUI.Definition.Layout ILayout { get { return iLayout; } }

		#endregion

		#region Constructor

		public AdvancedDialog(string title, string message, DialogOptions options, DialogHandler handler, Layout layout)
			:this(title, message, options, handler, 0, layout)
		{}

		public AdvancedDialog(string title, string message, DialogOptions options, DialogHandler handler, int delay, Layout layout)
			: base(layout)
		{
		    this.options = options;
		    this.handler = handler;
		    this.activeTime = DefaultTimer.TotalTime + delay;

		    iLayout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Dialog", Engine.GUISize);

		    // The dialog takes its own placement data from the layout's Root element.
		    LayoutData = iLayout.FindChildren("Root", false).GetData();

			// Ok gets a single confirm button; every other option value gets the Yes/No pair.
			if (options == DialogOptions.Ok)
			{
			    var buttonLayout = iLayout.FindChildren("ButtonOk", true);

				var butOk = new ClickButton(buttonLayout.GetData(),  layout);
				butOk.SetParameter("AtlasImage", "ButtonOk");

				butOk.OnClick += OnYes;
				AddControl(butOk);

                // Gamepad button images are added without a click handler, so clicking them does
                // nothing.
                var gamepadOk = new ClickButton(iLayout.FindChildren("GamepadOk", true).GetData(), layout);
                gamepadOk.SetParameter("AtlasImage", "GamepadButtonA");
                AddControl(gamepadOk);
			}
			else
			{
                var yesButton = iLayout.FindChildren("ButtonYes", true);
			    var btnYes = new ClickButton(yesButton.GetData(), layout);
				btnYes.SetParameter("AtlasImage", "ButtonOk");

				btnYes.OnClick += OnYes;
				AddControl(btnYes);

			    var noButton = iLayout.FindChildren("ButtonNo", true);
			    var btnNo = new ClickButton(noButton.GetData(), layout);
				btnNo.SetParameter("AtlasImage", "ButtonCancel");

				btnNo.OnClick += OnNo;
				AddControl(btnNo);

                var gYesButton = iLayout.FindChildren("GamepadYes", true);
                var gamepadYes = new ClickButton(gYesButton.GetData(), layout);
                gamepadYes.SetParameter("AtlasImage", "GamepadButtonA");
                AddControl(gamepadYes);

                var gNoButton = iLayout.FindChildren("GamepadNo", true);
                var gamepadNo = new ClickButton(gNoButton.GetData(), layout);
                gamepadNo.SetParameter("AtlasImage", "GamepadButtonB");
                AddControl(gamepadNo);
			}
			
            TextArea titleArea = iLayout.FindChildren("Title", true) as TextArea;
            titleArea.Text = title;

            TextArea content = iLayout.FindChildren("Content", true) as TextArea;
            content.Text = message;

		    // In trial mode the title and message scales are reduced to 93% and 95% of their
		    // layout values.
		    if (PlatformInterface.Instance.IsTrial)
		    {
                titleArea.Scale *= 0.93f;
                content.Scale *= .95f;
		    }
		}

		private void OnYes(ClickButton group, int mouseButton)
		{
			// Only mouse button 0 answers; the player index falls back to default(PlayerIndex),
			// which is PlayerIndex.One.
			if (mouseButton != 0) return;
			EndDialog(DialogResult.Yes, default(PlayerIndex));
		}

		private void OnNo(ClickButton group, int mouseButton)
		{
			if (mouseButton != 0) return;
			EndDialog(DialogResult.No, default(PlayerIndex));
		}

		public override void Update()
		{
		    // Input during the delay is ignored: with a delay of 500, nothing is read until 500
		    // timer units after construction.
		    if (DefaultTimer.TotalTime < activeTime) return;

			PlayerIndex index = PlayerIndex.One;
			switch (options)
			{
				case DialogOptions.Ok:
					// Ok dialogs listen only for the interact input, and the out index records
					// which player pressed it.
					if (InputManager.MenuInteract(out index)) EndDialog(DialogResult.Yes, index);
					return;

				case DialogOptions.YesNo:
					if (InputManager.MenuInteract(out index)) EndDialog(DialogResult.Yes, index);
					if (InputManager.MenuCancel(out index)) EndDialog(DialogResult.No, index);
					break;
			}
		}

		private void EndDialog(DialogResult result, PlayerIndex whoPressed)
		{
			this.result = result;
			this.whoPressed = whoPressed;

			// Listeners receive the result now, while the DialogHandler waits for FinishDialog.
			if (interact != null) interact(this, result);

			Layout.HideModal();
		}

		public void FinishDialog()
		{
			// Runs the handler with the stored result; Dispose then clears it, so a later
			// FinishDialog call does not invoke it again.
			if (handler != null) handler(result, whoPressed);
		    Dispose();
		}

		~AdvancedDialog()
		{
		    Dispose();
		}

        public override void Dispose()
        {
            handler = null;
        }

	    #endregion
	}
}
