// Stand-in for the maker's engine (Quasar.*): Tiled maps, read from Content/name.tmx (Tiled's TMX format: tile layers, object layers, shapes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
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
        public int FirstGid, Margin, Spacing;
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

        static string Attr(XElement e, string name, string def = null) => (string)e.Attribute(name) ?? def;
        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static float Num(XElement e, string name, float def = 0) => e.Attribute(name) != null ? Num(Attr(e, name)) : def;

        static void ReadLayer(Layer layer, XElement e)
        {
            layer.Name = Attr(e, "name");
            layer.Visible = Attr(e, "visible") != "0";
            layer.Opacity = Num(e, "opacity", 1);
            ReadProperties(layer.Properties, e);
        }

        static void ReadProperties(Dictionary<string, string> props, XElement e)
        {
            foreach (var p in e.Elements("properties").Elements("property"))
                props[Attr(p, "name")] = Attr(p, "value") ?? p.Value;
        }

        /// <summary>A tile layer's gids (flip flags cleared): csv, base64 (plain, zlib or gzip) or tile elements.</summary>
        static int[] ReadData(XElement data)
        {
            static int Gid(uint g) => (int)(g & 0x1FFFFFFF);
            string text = data.Value.Trim();
            if (Attr(data, "encoding") == "csv")
                return text.Split(new[] { ',', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Gid(uint.Parse(s))).ToArray();
            if (Attr(data, "encoding") != "base64") return data.Elements("tile").Select(t => Gid(uint.Parse(Attr(t, "gid", "0")))).ToArray();
            Stream st = new MemoryStream(Convert.FromBase64String(text)), bytes = new MemoryStream();
            if (Attr(data, "compression") == "zlib") st = new ZLibStream(st, CompressionMode.Decompress);
            else if (Attr(data, "compression") == "gzip") st = new GZipStream(st, CompressionMode.Decompress);
            st.CopyTo(bytes);
            var raw = ((MemoryStream)bytes).ToArray();
            return Enumerable.Range(0, raw.Length / 4).Select(i => Gid(BitConverter.ToUInt32(raw, i * 4))).ToArray();
        }

        static Vector2[] ReadPoints(string points) => points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',')).Select(xy => new Vector2(Num(xy[0]), Num(xy[1]))).ToArray();

        /// <summary>Reads Content/name.tmx.</summary>
        public static TiledLevel Load(string name)
        {
            string file = ContentManager.PathOf(name, ".tmx");
            var map = XDocument.Load(file).Root;
            var level = new TiledLevel();
            level.TileCount = new Int2((int)Num(map, "width"), (int)Num(map, "height"));
            level.TileSize = new Int2((int)Num(map, "tilewidth"), (int)Num(map, "tileheight"));
            level.Size = new Vector2(level.TileCount.X * level.TileSize.X, level.TileCount.Y * level.TileSize.Y);
            foreach (var e in map.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "tileset":
                        var ts = e;
                        if (Attr(e, "source") != null) ts = XDocument.Load(Path.Combine(Path.GetDirectoryName(file), Attr(e, "source"))).Root;
                        level.TileSets.Add(new TileSet
                        {
                            Name = Attr(ts, "name"), FirstGid = (int)Num(e, "firstgid", 1), Margin = (int)Num(ts, "margin"), Spacing = (int)Num(ts, "spacing"),
                            TileSize = new Int2((int)Num(ts, "tilewidth"), (int)Num(ts, "tileheight"))
                        });
                        break;
                    case "layer":
                        var tl = new TileMapLayer();
                        ReadLayer(tl, e);
                        tl.TileData = ReadData(e.Element("data"));
                        int gid = tl.TileData.FirstOrDefault(g => g > 0);
                        tl.TileSetIndex = Math.Max(0, level.TileSets.FindLastIndex(t => t.FirstGid <= gid));
                        level.Layers.Add(tl);
                        break;
                    case "objectgroup":
                        var sl = new ShapeLayer();
                        ReadLayer(sl, e);
                        foreach (var o in e.Elements("object"))
                        {
                            var poly = o.Element("polygon") ?? o.Element("polyline");
                            Shape shape = poly != null ? new Polygon { Points = ReadPoints(Attr(poly, "points")) } : o.Element("ellipse") != null ? new Ellipse() : new Shape();
                            shape.Name = Attr(o, "name");
                            shape.Type = Attr(o, "type") ?? Attr(o, "class");
                            shape.Position = new Int2((int)Math.Round(Num(o, "x")), (int)Math.Round(Num(o, "y")));
                            shape.Size = new Int2((int)Math.Round(Num(o, "width")), (int)Math.Round(Num(o, "height")));
                            shape.Enabled = Attr(o, "visible") != "0";
                            ReadProperties(shape.Properties, o);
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
