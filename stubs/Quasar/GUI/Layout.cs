// Stand-in for the maker's engine (Quasar.*): the GUI layout (controls, modal dialogs, cancel), the engine's Dialog and the template registry.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;

namespace Quasar.GUI
{
    public partial interface IModalDialog { void FinishDialog(); }
    public partial interface IAutoTemplate { Quasar.Global.Element CreateElement(); }

    public partial class Layout
    {
        readonly string template;
        public string Id { get; }
        public string Title { get; }
        public List<Control> Controls { get; } = new List<Control>();
        /// <summary>The modal controls shown, the top one last.</summary>
        public List<Control> Modals { get; } = new List<Control>();
        public Control HoverControl => null;
        public bool IsDialogShown => Modals.Count > 0;
        public GameTemplate Template => TemplateManager.Templates[template];
        public event Func<Layout, PlayerIndex, bool> OnCancel;

        public Layout(string id, string title, string template) { Id = id; Title = title; this.template = template; }

        public void AddControl(Control control) => Controls.Add(control);

        public Button AddButton(Group group, string id, string text, Action<Button, PlayerIndex> handler)
        {
            var b = new Button(this, id, text);
            b.OnInteraction += handler;
            group.AddControl(b);
            return b;
        }

        public Selector AddSelector(Group group, string id, string text, bool loop)
        {
            var s = new Selector(this, id, text, loop);
            group.AddControl(s);
            return s;
        }

        public void ShowModal(Control control) => Modals.Add(control);

        /// <summary>Hides the top modal control, then lets it finish if it is a dialog.</summary>
        public void HideModal()
        {
            var m = Modals[^1];
            Modals.RemoveAt(Modals.Count - 1);
            (m as IModalDialog)?.FinishDialog();
        }

        public void ShowDialog(string title, string text, DialogOptions options, DialogHandler handler) => ShowModal(new Dialog(title, text, options, handler, this));

        /// <summary>Updates the top modal control only, else each control in order; an unclaimed B raises OnCancel (and stays unread while nothing listens).</summary>
        public void Update()
        {
            if (Modals.Count > 0) { Modals[^1].Update(); return; }
            foreach (var c in Controls.ToArray()) if (c.Enabled) c.Update();
            if (Modals.Count == 0 && OnCancel != null && InputManager.MenuCancel(out var p)) Cancel(p);
        }

        internal void Cancel(PlayerIndex p) => OnCancel?.Invoke(this, p);
    }

    /// <summary>The engine's plain dialog: A answers Yes, B answers No.</summary>
    public partial class Dialog : IModalDialog
    {
        DialogHandler handler;
        DialogResult result;
        PlayerIndex whoPressed;
        public string Title { get; }
        public string Text { get; }
        public DialogOptions Options { get; }

        public Dialog(string title, string text, DialogOptions options, DialogHandler handler, Layout layout) : base(layout)
        {
            Title = title; Text = text; Options = options; this.handler = handler;
        }

        public override string ControlType => "Dialog";

        public override void Update()
        {
            if (InputManager.MenuInteract(out var p)) End(DialogResult.Yes, p);
            else if (InputManager.MenuCancel(out p)) End(DialogResult.No, p);
        }

        void End(DialogResult r, PlayerIndex p) { result = r; whoPressed = p; Layout.HideModal(); }

        public void FinishDialog() { handler?.Invoke(result, whoPressed); handler = null; }
    }

    public static class TemplateManager
    {
        public static TemplateList Templates { get; } = new TemplateList();
    }

    public class TemplateList : Dictionary<string, GameTemplate>
    {
        public void AddTemplate(string name, GameTemplate template) => this[name] = template;
    }
}
