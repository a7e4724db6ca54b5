/*
 * A credits container whose layout data and two buttons come from the "GuiLayouts/Credits"
 * definition: a clickable back button and a gamepad-prompt button. OnInteraction is raised either
 * by a left-click on the close button or by the menu interact input, which is checked on every
 * Update. Dispose clears all subscribers.
 */
using System;
using Quasar.GameUtils.MiGUI;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.Input;

namespace ChibiDracula.Template.Controls
{
    class CreditsDialog : Container
    {
        public const string Type = "CreditsDialog";

        public override string ControlType
        {
            get
            {
                return Type;
            }
        }

        public event Action<CreditsDialog> OnInteraction;

        public CreditsDialog(Quasar.GUI.Layout layout) :
        base(layout)
        {
            var definition = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Credits", Engine.GUISize);
            // The Root node's data replaces the container's own layout data, so the credits
            // definition drives the container's placement.
            LayoutData = definition.FindChildren("Root", false).GetData();

            var closeDef = definition.FindChildren("ButtonClose", true);
            var close = new ClickButton(closeDef.GetData(), layout);
            close.SetParameter("AtlasImage", "ButtonBack");
            close.OnClick += OnClose;
            AddControl(close);

            var gclose = definition.FindChildren("GamepadClose", true);
            var gctrl = new ClickButton(gclose.GetData(), layout);
            gctrl.SetParameter("AtlasImage", "GamepadButtonA");
            // The gamepad button has no click handler; a gamepad close goes through the interact
            // check in Update.
            AddControl(gctrl);
        }

        void OnClose(ClickButton group, int mouseButton)
        {
            // Only mouse button 0 closes the dialog; other buttons are ignored.
            if (mouseButton != 0)
            {
                return;
            }
            if (OnInteraction != null)
            {
                OnInteraction(this);
            }
        }

        public override void Dispose()
        {
            OnInteraction = null;
        }

        public override void Update()
        {
            // Checked every frame, whatever control has focus, so interact fires the event each
            // frame it is reported.
            if (InputManager.MenuInteract())
            {
                if (OnInteraction != null)
                {
                    OnInteraction(this);
                }
            }
            base.Update();
        }
    }
}
