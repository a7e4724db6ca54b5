// Stand-in for the maker's engine (Quasar.*): sprite animations, placeholders for any name (the item shows its sprite sheet).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Meshes;

namespace Quasar.Animation
{
    public class SpriteAnimation
    {
        /// <summary>Length of one loop in ms (placeholder: 1 s).</summary>
        public int Period { get; } = 1000;
    }

    public class SpriteAnimationSet
    {
        readonly Placeholders<SpriteAnimation> animations = new Placeholders<SpriteAnimation>(n => new SpriteAnimation());
        public static SpriteAnimationSet Load(string name) => SpriteAnimationManager.Sets[name];
        public SpriteAnimation GetAnimation(string name) => animations[name];
    }

    public static class SpriteAnimationManager
    {
        public static Placeholders<SpriteAnimationSet> Sets { get; } = new Placeholders<SpriteAnimationSet>(n => new SpriteAnimationSet());
    }

    public partial class SpriteAnimationItem
    {
        public SpriteAnimationItem(SpriteAnimationSet set, Texture texture, Vector2 size) { addMesh(new Sized2DRectangleMesh(size, texture as Texture2D)); }
        public SpriteAnimationItem(SpriteAnimationSet set, Texture texture, Int2 size) : this(set, texture, new Vector2(size.X, size.Y)) { }
        public void startAnimation(string name) { }
    }
}
