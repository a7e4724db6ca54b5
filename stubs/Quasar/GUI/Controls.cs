// Stand-in for the maker's engine (Quasar.*): GUI controls (control, container, click button, group and its buttons and selectors, button instructions).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;

namespace Quasar.GUI.Controls
{
    public partial class Control : IDisposable
    {
        public Layout Layout { get; }
        public string Id { get; private set; }
        public Layout2D LayoutData { get; set; } = new Layout2D(Vector2.Zero, Vector2.Zero);
        public Vector2 Position { get => LayoutData.position; set => LayoutData.position = value; }
        public Vector2 Size { get => LayoutData.size; set => LayoutData.size = value; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public Control(Layout layout) { Layout = layout; }

        public virtual string ControlType => "Control";
        public void SetId(string id) => Id = id;
        public void SetParameter(string name, string value) => Parameters[name] = value;
        public bool GetParameter(string name, out string value) => Parameters.TryGetValue(name, out value);
        public bool HasParameter(string name) => Parameters.ContainsKey(name);

        public virtual void Update() { }
        /// <summary>Pointer clicks: the stand-in has no pointer, so nothing is ever clicked.</summary>
        public virtual bool CheckClick(PointDevice pointDevice, PointStatus status, int index, Vector2 position) => false;
        public virtual void Dispose() { }
    }

    public partial class Container
    {
        public List<Control> Controls { get; } = new List<Control>();

        public Container(Layout layout) : base(layout) { }
        public Container(Layout2D layoutData, Layout layout) : base(layout) { LayoutData = layoutData; }

        public override string ControlType => "Container";
        public void AddControl(Control control) => Controls.Add(control);
        public override void Update() { foreach (var c in Controls.ToArray()) if (c.Enabled) c.Update(); }
    }

    public partial class ClickButton
    {
        public string Text { get; set; }
        public bool IsDown => false;
        public event Action<ClickButton, int> OnClick;

        public ClickButton(Layout2D layoutData, Layout layout) : base(layout) { LayoutData = layoutData; }
        public override string ControlType => "ClickButton";
    }

    public enum GroupNavigateMode { Both }
    public enum GroupHorizontalLayoutMode { Expand }

    public class GroupConfiguration
    {
        public bool Loop;
        public GroupNavigateMode NavigateMode;
        public GroupHorizontalLayoutMode HorizontalMode;
        public Vector2 Position, ControlSize;
        public float Margin;
    }

    public class GroupConfigurationManager
    {
        public static GroupConfigurationManager Config { get; } = new GroupConfigurationManager();
        readonly Dictionary<string, GroupConfiguration> configs = new Dictionary<string, GroupConfiguration>();
        public void AddConfig(string id, GroupConfiguration config) => configs[id] = config;
        internal GroupConfiguration Get(string id) => configs[id];
    }

    /// <summary>A vertical list of buttons and selectors; up/down move the focus (round the ends), B raises OnCancel.</summary>
    public partial class Group
    {
        public List<GroupControl> Controls { get; } = new List<GroupControl>();
        public int FocusIndex { get; private set; }
        public GroupControl FocusedControl => FocusIndex < Controls.Count ? Controls[FocusIndex] : null;
        public event Func<Group, PlayerIndex, bool> OnCancel;

        public Group(Layout layout) : base(layout) { }
        public override string ControlType => "Group";
        GroupConfiguration Config => GroupConfigurationManager.Config.Get(Id);

        public void AddControl(GroupControl control)
        {
            control.Group = this;
            var c = Config;
            control.LayoutData = new Layout2D(c.Position - new Vector2(0, Controls.Count * (c.ControlSize.Y + c.Margin)), c.ControlSize);
            Controls.Add(control);
        }

        public override void Update()
        {
            int n = Controls.Count, move = (InputManager.MenuDownRepeat() ? 1 : 0) - (InputManager.MenuUpRepeat() ? 1 : 0);
            if (move != 0) FocusIndex = (FocusIndex + move + n) % n;
            FocusedControl.Update();
            if (OnCancel != null && InputManager.MenuCancel(out var p) && !OnCancel(this, p)) Layout.Cancel(p);
        }
    }

    /// <summary>Shows which pad button does what; it reads no input.</summary>
    public partial class ButtonInstructions
    {
        internal readonly List<string> Instructions = new List<string>();
        public ButtonInstructions(Layout layout) : base(layout) { }
        public override string ControlType => "ButtonInstructions";
        public void AddInstructions(InputManager.MenuInputCodes code, string text) => Instructions.Add(code + ": " + text);
    }
}

namespace Quasar.GUI.Controls.GroupControls
{
    public partial class GroupControl
    {
        public Group Group { get; internal set; }
        public bool Focused => Group != null && Group.FocusedControl == this;
        public GroupControl(Layout layout) : base(layout) { }
    }

    public partial class Button
    {
        public string Text { get; set; }
        public event Action<Button, PlayerIndex> OnInteraction;

        public Button(Layout layout, string id, string text) : base(layout) { SetId(id); Text = text; }
        public override string ControlType => "Button";
        /// <summary>Runs while focused: A raises OnInteraction.</summary>
        public override void Update() { if (InputManager.MenuInteract(out var p)) OnInteraction?.Invoke(this, p); }
    }

    public partial class Selector
    {
        readonly List<string> options = new List<string>();
        readonly bool loop;
        public int CurrentOption { get; set; }
        public event Action<Selector, int, string> OnChange;

        public Selector(Layout layout, string id, string text, bool loop) : base(layout, id, text) { this.loop = loop; }
        public override string ControlType => "Selector";
        public string CurrentText => options[CurrentOption];
        public void addOption(int value, string text) => options.Add(text);

        public override void Update()
        {
            int n = options.Count, move = (InputManager.MenuRightRepeat() ? 1 : 0) - (InputManager.MenuLeftRepeat() ? 1 : 0);
            int next = CurrentOption + move;
            next = loop ? (next + n) % n : Math.Clamp(next, 0, n - 1);
            if (move != 0 && next != CurrentOption)
            {
                CurrentOption = next;
                OnChange?.Invoke(this, next, CurrentText);
            }
            base.Update();
        }
    }
}
