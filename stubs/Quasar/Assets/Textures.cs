// Stand-in for the maker's engine (Quasar.*): textures and atlases, blank placeholders for any name (no graphics device).
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Textures
{
    public static class TextureManager
    {
        public static Placeholders<Texture2D> Textures { get; } = new Placeholders<Texture2D>(Placeholder);

        /// <summary>A 64x64 Texture2D made without a graphics device; it owns no device resource.</summary>
        public static Texture2D Placeholder(string name)
        {
            var t = Placeholders<Texture2D>.Blank();
            foreach (var f in new[] { "width", "height" })
                typeof(Texture2D).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(t, 64);
            t.Name = name;
            return t;
        }
    }

    public partial class AtlasDefinition
    {
        public string Name { get; }
        public AtlasDefinition(string name) { Name = name; }
        /// <summary>Every tile of a placeholder atlas is 64x64.</summary>
        public Vector2 TileSize(string tile) => new Vector2(64);
    }

    public static class AtlasManager
    {
        public static Placeholders<AtlasDefinition> Atlas { get; } = new Placeholders<AtlasDefinition>(n => new AtlasDefinition(n));
    }
}
