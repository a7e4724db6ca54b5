// Stand-in for the maker's engine (Quasar.*): Tiled maps, read from Content/name.tmx (Tiled's TMX format as the shipped maps use it: tile layers, object layers, shapes).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.ContentPipeline;
using Quasar.Global;

namespace Quasar.Xml.Tiled
{
    public class TileSet
    {
        public string Name;
        public int Margin, Spacing;
        public Int2 TileSize;
    }

    public class Layer
    {
        public string Name;
        public bool Visible = true;
        public float Opacity = 1f;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
    }

    public class TileMapLayer : Layer
    {
        public int[] TileData;
        public int TileSetIndex;
    }

    public partial class ShapeLayer : Layer
    {
        public List<Shape> Shapes = new List<Shape>();
    }

    public partial class Shape
    {
        public string Name, Type;
        public Int2 Position, Size;
        public bool Enabled = true;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        public bool IsInsideRect(Int2 p) => p.X >= Position.X && p.Y >= Position.Y && p.X <= Position.X + Size.X && p.Y <= Position.Y + Size.Y;
    }

    public partial class Polygon : Shape { public Vector2[] Points; }
    public class Ellipse : Shape { }

    public partial class TiledLevel
    {
        public Int2 TileCount, TileSize;
        public Vector2 Size;
        public List<TileSet> TileSets = new List<TileSet>();
        public List<Layer> Layers = new List<Layer>();

        public Layer GetLayer(string name) => Layers.FirstOrDefault(l => l.Name == name);

        static string Attr(XElement e, string name) => (string)e.Attribute(name);
        static int Int(XElement e, string name) => (int?)e.Attribute(name) ?? 0;
        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads Content/name.tmx, as the shipped maps are written: map and tile size, one tileset, tile layers in csv,
        /// object layers of rectangles, points, polygons and polylines (a Polygon) and ellipses, with name, type and
        /// properties; visible="0" disables a shape.
        /// </summary>
        public static TiledLevel Load(string name)
        {
            var map = XDocument.Load(ContentManager.PathOf(name, ".tmx")).Root;
            var level = new TiledLevel();
            level.TileCount = new Int2(Int(map, "width"), Int(map, "height"));
            level.TileSize = new Int2(Int(map, "tilewidth"), Int(map, "tileheight"));
            level.Size = new Vector2(level.TileCount.X * level.TileSize.X, level.TileCount.Y * level.TileSize.Y);
            foreach (var e in map.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "tileset":
                        level.TileSets.Add(new TileSet { Name = Attr(e, "name"), TileSize = new Int2(Int(e, "tilewidth"), Int(e, "tileheight")) });
                        break;
                    case "layer":
                        level.Layers.Add(new TileMapLayer { Name = Attr(e, "name"), TileData = e.Element("data").Value.Split(',').Select(int.Parse).ToArray() });
                        break;
                    case "objectgroup":
                        var sl = new ShapeLayer { Name = Attr(e, "name") };
                        foreach (var o in e.Elements("object"))
                        {
                            var line = o.Element("polygon") ?? o.Element("polyline");
                            Shape shape = line != null ? new Polygon { Points = Attr(line, "points").Split(' ').Select(p => p.Split(',')).Select(xy => new Vector2(Num(xy[0]), Num(xy[1]))).ToArray() }
                                : o.Element("ellipse") != null ? new Ellipse() : new Shape();
                            shape.Name = Attr(o, "name");
                            shape.Type = Attr(o, "type");
                            shape.Position = new Int2(Int(o, "x"), Int(o, "y"));
                            shape.Size = new Int2(Int(o, "width"), Int(o, "height"));
                            shape.Enabled = Attr(o, "visible") != "0";
                            foreach (var p in o.Elements("properties").Elements("property")) shape.Properties[Attr(p, "name")] = Attr(p, "value");
                            sl.Shapes.Add(shape);
                        }
                        level.Layers.Add(sl);
                        break;
                }
            }
            return level;
        }
    }
}
