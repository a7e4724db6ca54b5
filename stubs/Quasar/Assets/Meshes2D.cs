// Stand-in for the maker's engine (Quasar.*): rectangle, rectangle-list, tile-map and skinned meshes (they draw nothing; they keep what the game reads back).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Meshes.SkinnedBodies;
using Quasar.Textures;

namespace Quasar.Meshes
{
    public partial class Sized2DRectangleMesh
    {
        AtlasDefinition atlas;
        string tile;
        public Vector2 Size { get; set; }
        /// <summary>The mesh's rectangle: its offset (centre) and size.</summary>
        public Layout2D Layout { get => new Layout2D(Offset, Size); set { Offset = value.position; Size = value.size; } }

        public Sized2DRectangleMesh(Vector2 size, Texture2D texture) { materials.Add(new Material()); Size = size; Texture = texture; }
        public Sized2DRectangleMesh(Layout2D layout, Texture2D texture) : this(layout.size, texture) { Offset = layout.position; }
        public Sized2DRectangleMesh(Texture2D texture) : this(new Vector2(texture.Width, texture.Height), texture) { }
        public Sized2DRectangleMesh(Vector2 size, Vector3 color) : this(size, (Texture2D)null) { Diffuse = color; }
        public Sized2DRectangleMesh(AtlasDefinition atlas, string tile) : this(Vector2.Zero, (Texture2D)null) { SetTile(atlas, tile); }

        /// <summary>Shows an atlas tile; resize takes the tile's size.</summary>
        public void SetTile(AtlasDefinition atlas, string tile, bool resize = true)
        {
            this.atlas = atlas; this.tile = tile;
            if (resize) Size = atlas.TileSize(tile);
        }
        /// <summary>Shows cell index of a texture split in columns x rows.</summary>
        public void SetTile(int index, int columns, int rows) { }

        public override string Describe() => atlas != null ? "atlas " + atlas.Name + " tile " + tile : Texture != null ? "texture " + Texture.Name : null;
    }

    public partial class RectangleListMesh
    {
        public struct RectangleData
        {
            public Vector3 Position;
            public Vector2 Size;
            public Vector4 Diffuse;
            public float Rotation;
            public void SetTile(AtlasDefinition atlas, string tile) { Size = atlas.TileSize(tile); }
        }
        public RectangleListMesh(int capacity, AtlasDefinition atlas) { materials.Add(new Material()); }
        public RectangleListMesh(int capacity, Texture2D texture) { materials.Add(new Material()); Texture = texture; }
        public void AddRectangle(ref RectangleData data) { }
        public void UpdateData() { }
    }

    public class TileMapMesh : Mesh
    {
        public TileMapMesh(Int2 tileCount, Vector2 tileSize, Int2 tileSetTileSize, int margin, int spacing, Texture2D texture, int[] tileData) { materials.Add(new Material()); Texture = texture; }
    }

    public partial class SkinnedMesh
    {
        string animation;
        public Quasar.Global.Timer Timer { get; set; }
        public SkinningData SkinningData { get; } = new SkinningData();
        public event Action<string, Vector3> OnAnimationTrigger;
        public SkinnedMesh() { materials.Add(new Material()); }
        public void SetAnimation(string name) { animation = name; }
        public bool IsCurrentAnimation(string name) => animation == name;
        public void RestartAnimation() { }
        public void EnqueueAnimation(string name) { }
        public void GetBonePosition(int bone, ref Matrix transform) { transform = Matrix.Identity; }
    }
}
namespace Quasar.Meshes.SkinnedBodies
{
    public class SkinningData { public Dictionary<string, int> BoneMap { get; } = new Dictionary<string, int>(); }
}
namespace Quasar.Xml
{
    public static class ModelLoader
    {
        /// <summary>A placeholder model: an item with a skinned mesh.</summary>
        public static RenderItem LoadModelDefinition(string name) => new RenderItem(new Meshes.SkinnedMesh());
    }
}
