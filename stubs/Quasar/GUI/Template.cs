// Stand-in for the maker's engine (Quasar.*): the GUI template (makes the render elements of layouts and controls), BorderedRectangle, the base elements and LayoutScene.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Audios;
using Quasar.Fonts;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;

namespace Quasar.GameUtils.Template
{
    public partial class GameTemplate
    {
        static GameTemplate current;
        protected float[] HUDRectangleMargins = new float[4], HUDRectanglePatternSize = new float[4];
        protected PooledAudio interactionAudio, selectorAudio, cancelAudio, moveAudio;
        protected string interactAudioName = "MenuInteract", selectorAudioName = "MenuSelector";
        protected string standardFont = "Standard", titleFont = "Title";
        protected Vector3 DialogTitleColor = Vector3.One, DialogTitleColorDisabled = new Vector3(0.5f);

        public GameTemplate() { current = this; }

        public static Font StandardFont => current.standardFont;
        public static Font TitleFont => current.titleFont;
        public static PooledAudio InteractionAudio => current.interactionAudio;
        public static Vector3 MenuTextFocused => Vector3.One;
        public static Vector3 MenuTextNormal => new Vector3(0.6f);

        /// <summary>The render element of a control: its own (IAutoTemplate), else the template's.</summary>
        public Element CreateControl(Control control) => control is IAutoTemplate auto ? auto.CreateElement() : DoCreateControl(control);

        internal LayoutElement CreateLayoutElement(Layout layout)
        {
            var element = new LayoutElement(layout);
            CreateElement(layout, element);
            return element;
        }

        protected virtual Element DoCreateControl(Control control)
        {
            if (control is not Group group) return null;
            var item = new RenderItem();
            foreach (var c in group.Controls) item.addChild(CreateGroupControl(c, group));
            return item;
        }

        public virtual GroupControlElement CreateGroupControl(GroupControl control, Group group) => new GroupControlElement(control);

        protected virtual void CreateElement(Layout layout, LayoutElement element) { }
    }
}

namespace Quasar.Meshes
{
    /// <summary>A frame drawn from a texture with fixed borders (draws nothing).</summary>
    public partial class BorderedRectangle
    {
        readonly Texture2D texture;
        public BorderedRectangle(Texture2D texture, Vector2 size, int border) { materials.Add(new Material()); this.texture = texture; }
        public BorderedRectangle(Texture2D texture, Vector2 size, float[] borders, float[] textureBorders) : this(texture, size, 0) { }
        public override string Describe() => "texture " + texture?.Name;
    }
}

namespace Quasar.GUI.Elements
{
    /// <summary>A container's element: at its position, with an element for each of its controls.</summary>
    public partial class ContainerItem
    {
        public ContainerItem(Container container)
        {
            Transform.Translation = new Vector3(container.Position, 0);
            foreach (var c in container.Controls)
            {
                var e = container.Layout.Template.CreateControl(c);
                if (e != null) addChild(e);
            }
        }
    }

    public partial class GroupControlElement
    {
        public GroupControlElement(GroupControl control) { Transform.Translation = new Vector3(control.Position, 0); }
    }

    public partial class LayoutElement
    {
        public LayoutElement(Layout layout) { }
    }
}

namespace Quasar.GameUtils.Sections
{
    /// <summary>Holds, updates and renders the elements of a layout (its modal dialogs' too); the text view lists the layout.</summary>
    public partial class LayoutScene
    {
        readonly List<(Control control, Element element)> modals = new List<(Control, Element)>();
        public Layout Layout { get; }

        public LayoutScene(Layout layout)
        {
            Layout = layout;
            var template = layout.Template;
            Add(template.CreateLayoutElement(layout));
            foreach (var c in layout.Controls)
            {
                var e = template.CreateControl(c);
                if (e != null) Add(e);
            }
        }

        /// <summary>Makes the elements of newly shown modal controls and drops those of hidden ones.</summary>
        void SyncModals()
        {
            foreach (var m in modals.ToArray())
                if (!Layout.Modals.Contains(m.control)) { modals.Remove(m); if (m.element != null) { Remove(m.element); m.element.Dispose(); } }
            foreach (var c in Layout.Modals)
                if (!modals.Exists(m => m.control == c))
                {
                    var e = Layout.Template.CreateControl(c);
                    modals.Add((c, e));
                    if (e != null) Add(e);
                }
        }

        public override void Update() { SyncModals(); base.Update(); }
        public override void Render() { SyncModals(); base.Render(); }

        public override void Describe(List<string> lines)
        {
            SyncModals();
            base.Describe(lines);
            lines.Add("layout" + (string.IsNullOrEmpty(Layout.Id) ? "" : " " + Layout.Id) + " \"" + Layout.Title + "\"");
            foreach (var c in Layout.Controls) Describe(c, "  ", false, lines);
            foreach (var c in Layout.Modals) Describe(c, "  ", false, lines);
        }

        static string Prop(object o, string name) => o.GetType().GetProperty(name)?.GetValue(o) as string;

        static void Describe(Control c, string pad, bool focused, List<string> lines)
        {
            if (!c.Visible) return;
            var s = pad + (focused ? "> " : "") + c.GetType().Name + (c.Id != null ? " " + c.Id : "");
            if (Prop(c, "Title") is string title) s += " \"" + title + "\"";
            if (Prop(c, "Text") is string text) s += " \"" + text + "\"";
            if (c.GetParameter("AtlasImage", out var image)) s += " [" + image + "]";
            if (c is Selector sel) s += " < " + sel.CurrentText + " >";
            if (c is ButtonInstructions bi) s += " " + string.Join(", ", bi.Instructions);
            lines.Add(s);
            if (c is Container k) foreach (var child in k.Controls) Describe(child, pad + "  ", false, lines);
            if (c is Group g) foreach (var child in g.Controls) Describe(child, pad + "  ", child.Focused, lines);
        }
    }
}
