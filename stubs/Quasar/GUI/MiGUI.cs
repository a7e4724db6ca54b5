// Stand-in for the maker's engine (Quasar.*): MiGUI layout definitions (read from Content/<name>.xml), their decorations and LayoutItem, which draws one.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GameUtils.MiGUI.Definition.Decorations;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;

namespace Quasar.GameUtils.MiGUI.Definition
{
    /// <summary>A node of a layout definition: an id, a rectangle (centre and size, GUI units, Y up) and child nodes.</summary>
    public class LayoutNode
    {
        public string Id { get; set; }
        public Vector2 Position, Size;
        public List<LayoutNode> Children { get; } = new List<LayoutNode>();
        public int ChildCount => Children.Count;

        public Layout2D GetData() => new Layout2D(Position, Size);

        public LayoutNode FindChildren(string id, bool recursive)
        {
            foreach (var c in Children)
            {
                if (c.Id == id) return c;
                var found = recursive ? c.FindChildren(id, true) : null;
                if (found != null) return found;
            }
            return null;
        }

        public IEnumerable<LayoutNode> Descendants() => Children.SelectMany(c => c.Descendants().Prepend(c));
    }

    public partial class Layout : LayoutNode
    {
        /// <summary>
        /// Reads Content/<paramref name="name"/>.xml: a root element (width and height: the size it was designed
        /// for, scaled to <paramref name="size"/>) whose nested elements are nodes: Image (content), AtlasImage (its
        /// tile is its id), TextArea (text), any other name a plain node; each with id, x, y (centre), width, height.
        /// </summary>
        public static Layout Load(string name, Vector2 size)
        {
            var root = XElement.Load(ContentPipeline.ContentManager.PathOf(name, ".xml"));
            float F(XElement e, string a) => (float?)e.Attribute(a) ?? 0;
            var scale = new Vector2(size.X / F(root, "width"), size.Y / F(root, "height"));
            void Read(XElement e, LayoutNode node)
            {
                node.Id = (string)e.Attribute("id");
                node.Position = new Vector2(F(e, "x"), F(e, "y")) * scale;
                node.Size = new Vector2(F(e, "width"), F(e, "height")) * scale;
                foreach (var c in e.Elements())
                {
                    LayoutNode child = c.Name.LocalName switch
                    {
                        "Image" => new Image { ContentPath = (string)c.Attribute("content") },
                        "AtlasImage" => new AtlasImage(),
                        "TextArea" => new TextArea { Text = (string)c.Attribute("text") },
                        _ => new LayoutNode()
                    };
                    Read(c, child);
                    node.Children.Add(child);
                }
            }
            var layout = new Layout();
            Read(root, layout);
            return layout;
        }
    }
}

namespace Quasar.GameUtils.MiGUI.Definition.Decorations
{
    public class Image : LayoutNode { public string ContentPath { get; set; } }
    public class AtlasImage : LayoutNode { }
    public class TextArea : LayoutNode { public string Text { get; set; } public float Scale { get; set; } = 1; }
}

namespace Quasar.GameUtils.Items
{
    /// <summary>Draws a layout definition: a mesh for each Image, AtlasImage (atlas "GUI") and TextArea.</summary>
    public partial class LayoutItem
    {
        readonly Dictionary<string, Mesh> meshes = new Dictionary<string, Mesh>();

        public LayoutItem(string name, Vector2 size) : this(Layout.Load(name, size)) { }

        public LayoutItem(Layout layout)
        {
            foreach (var node in layout.Descendants())
            {
                var data = node.GetData();
                Mesh mesh = node switch
                {
                    Image i => new Sized2DRectangleMesh(data, TextureManager.Textures[i.ContentPath]),
                    AtlasImage => new Sized2DRectangleMesh(AtlasManager.Atlas["GUI"], node.Id) { Size = data.size, Offset = data.position },
                    TextArea t => new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(data, HorizontalAlignment.Center, VerticalAlignment.Center), 64, true) { Text = t.Text, Scale = t.Scale },
                    _ => null
                };
                if (mesh == null) continue;
                addMesh(mesh);
                if (node.Id != null) meshes[node.Id] = mesh;
            }
        }

        public Mesh FindMesh(string id) => meshes.TryGetValue(id, out var m) ? m : null;
    }
}
