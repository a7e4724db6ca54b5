// Stand-in for the maker's engine (Quasar.*): RenderItem, an element that carries meshes and is rendered.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Meshes;

namespace Quasar
{
    public partial class RenderItem
    {
        public List<Mesh> Meshes = new List<Mesh>();
        public HashSet<string> Layers = new HashSet<string>();
        protected bool propagateLayers = true;
        public Color DebugColor;
        float alpha = 1f;

        public RenderItem() { }
        public RenderItem(Mesh mesh) { addMesh(mesh); }

        public Mesh Mesh => Meshes.Count > 0 ? Meshes[0] : null;
        public void addMesh(Mesh mesh) => Meshes.Add(mesh);
        public void setLayer(string layer) => Layers.Add(layer);
        public bool hasLayer(string layer) => Layers.Contains(layer);

        public float Alpha
        {
            get => alpha;
            set { alpha = value; foreach (var m in Meshes) m.Alpha = value; }
        }

        /// <summary>When visible: DoRender, each mesh's Render(Transform), then the children.</summary>
        public override void Render()
        {
            if (!Visible) return;
            DoRender();
            foreach (var m in Meshes.ToArray()) m.Render(Transform);
            base.Render();
        }
        protected virtual void DoRender() { }

        public override void Dispose()
        {
            foreach (var m in Meshes) m.Dispose();
            base.Dispose();
        }
    }
}
