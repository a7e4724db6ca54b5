// Stand-in for the maker's engine (Quasar.*): the mesh base, materials, shaders and the vertex-buffer meshes (they draw nothing).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Shaders;

namespace Quasar
{
    /// <summary>Name-indexed placeholder assets, made on first use for any name.</summary>
    public class Placeholders<T>
    {
        readonly Dictionary<string, T> items = new Dictionary<string, T>();
        readonly Func<string, T> make;
        public Placeholders(Func<string, T> make) { this.make = make; }
        public T this[string name] => items.TryGetValue(name, out var v) ? v : items[name] = make(name);

        /// <summary>A blank T made without a graphics or audio device: it owns no device resource, so it has no finalizer to run.</summary>
        public static T Blank()
        {
            var o = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            GC.SuppressFinalize(o);
            return o;
        }
    }

    public class Material
    {
        public enum Priority { Main = 0, Overlapping = 1000 }
        public Priority RenderPriority { get; set; }
        public Shader Shader { get; set; }
        public Vector3 Diffuse { get; set; } = Vector3.One;
        public void SetForcedAlpha(bool forced) { }
    }
}
namespace Quasar.Shaders
{
    public class Shader { }
    public static class ShaderManager
    {
        public static Placeholders<Shader> Shaders { get; } = new Placeholders<Shader>(n => new Shader());
    }
}
namespace Quasar.Meshes
{
    public partial class Mesh : IDisposable
    {
        protected List<Material> materials = new List<Material>();
        protected BoundingSphere boundingSphere;
        public List<Material> Materials => materials;
        public Material FirstMaterial => materials.Count > 0 ? materials[0] : null;
        public Shader Shader { get; set; }
        public float Alpha { get; set; } = 1f;
        public Vector3 Diffuse { get; set; } = Vector3.One;
        public Vector2 Offset { get; set; }
        public Texture2D Texture { get; set; }
        public Color DebugColor { get; set; }
        public PrimitiveType PrimitiveType { get; set; } = PrimitiveType.TriangleList;
        public int PrimitiveCount { get; set; }
        public virtual void Render(Transform motion) { for (int i = 0; i < materials.Count; i++) RenderMaterial(motion, i); }
        public virtual void RenderMaterial(Transform motion, int material) { }
        public void PrepareRender() { }
        public virtual void Dispose() { }
        /// <summary>The text view's line for this mesh, or null.</summary>
        public virtual string Describe() => null;
    }
}
namespace Quasar.Meshes.Generic
{
    public partial class UserVertexMesh<T>
    {
        protected T[] verticesBuffer = new T[0];
        protected void initMesh(int vertices) { verticesBuffer = new T[vertices]; }
    }
    public partial class IndexVertexMesh<T>
    {
        protected T[] verticesBuffer = new T[0];
        protected short[] indicesBuffer = new short[0];
        protected void initMesh(int vertices, int indices) { verticesBuffer = new T[vertices]; indicesBuffer = new short[indices]; }
        protected void updateMesh(bool vertices = true, bool indices = true, bool bounds = true) { }
    }
}
