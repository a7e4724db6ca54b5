// Stand-in for the maker's engine (Quasar.*): fonts and text meshes (they keep their text for the text view).
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Fonts;
using Quasar.Global;

namespace Quasar.Fonts
{
    /// <summary>A placeholder font, for any name.</summary>
    public class Font
    {
        public static implicit operator Font(string name) => new Font();
    }
}
namespace Quasar.Meshes.Text
{
    public enum HorizontalAlignment { Center, Right, Centered = Center }
    public enum VerticalAlignment { Center, Bottom, Centered = Center }

    public class TextDrawProperties
    {
        public float Scale = 1f;
        public HorizontalAlignment HAlignment;
        public VerticalAlignment VAlignment;
        public TextDrawProperties() { }
        public TextDrawProperties(HorizontalAlignment h) { HAlignment = h; }
        public TextDrawProperties(float scale, HorizontalAlignment h) { Scale = scale; HAlignment = h; }
    }

    public class TextBoxDrawProperties : TextDrawProperties
    {
        public Layout2D Layout;
        public TextBoxDrawProperties() { }
        public TextBoxDrawProperties(Layout2D layout, HorizontalAlignment h, VerticalAlignment v) { Layout = layout; HAlignment = h; VAlignment = v; }
        public TextBoxDrawProperties(Vector2 size, float scale, HorizontalAlignment h, VerticalAlignment v) { Layout = new Layout2D(size); Scale = scale; HAlignment = h; VAlignment = v; }
    }

    public partial class TextMesh
    {
        public StringBuilder StringBuilder { get; } = new StringBuilder();
        public float Scale { get; set; }
        public string Text { get => StringBuilder.ToString(); set { StringBuilder.Clear().Append(value); } }
        public TextMesh(Font font, TextDrawProperties properties, int capacity = 64) { materials.Add(new Material()); Scale = properties.Scale; }
        public override string Describe() => "text \"" + Text + "\"";
    }

    public partial class TextBoxMesh
    {
        public TextBoxMesh(Font font, TextBoxDrawProperties properties, int capacity = 64, bool wrap = false) : base(font, properties, capacity) { }
    }
}
