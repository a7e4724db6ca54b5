// Stand-in for the maker's engine (Quasar.*): Scene and Scene2D (holders of render items), cameras and lights.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Global;

namespace Quasar
{
    public partial class Scene
    {
        /// <summary>The scene being updated or rendered.</summary>
        public static Scene CurrentInstance { get; private set; }
        public List<Element> Items = new List<Element>();
        public Vector3 AmbientLight;
        public Camera Camera;
        public bool Enabled = true;

        public void Add(Element item) => Items.Add(item);
        public void Remove(Element item) => Items.Remove(item);
        public void addLight(Light light) { }

        /// <summary>Updates the camera, then the items.</summary>
        public virtual void Update()
        {
            CurrentInstance = this;
            Camera?.Update();
            foreach (var i in Items.ToArray()) i.Update();
        }
        public virtual void Render()
        {
            CurrentInstance = this;
            foreach (var i in Items.ToArray()) i.Render();
        }
        public virtual void Dispose() { foreach (var i in Items.ToArray()) i.Dispose(); Items.Clear(); }

        /// <summary>The text view: each visible render item (indented by depth) as "Class (x, y)", and under it its meshes' lines (a transparent mesh draws nothing; a translucent one gives its alpha).</summary>
        public virtual void Describe(List<string> lines) { foreach (var i in Items) Describe(i, 0, lines); }
        static void Describe(Element e, int depth, List<string> lines)
        {
            if (!e.Visible) return;
            var pad = new string(' ', depth * 2);
            if (e is RenderItem r)
            {
                var p = e.Transform.Translation;
                lines.Add(pad + FormattableString.Invariant($"{e.GetType().Name} ({p.X:0.##}, {p.Y:0.##})"));
                foreach (var m in r.Meshes)
                    if (FormattableString.Invariant($"{m.Alpha:0.##}") is var a && a != "0" && m.Describe() is string d) lines.Add(pad + "  " + d + (a != "1" ? " alpha " + a : ""));
                depth++;
            }
            foreach (var c in e.Children) Describe(c, depth, lines);
        }
    }
}
namespace Quasar.Scenes
{
    /// <summary>A scene seen by a 2D camera over the GUI area, centred on the origin.</summary>
    public partial class Scene2D
    {
        public Scene2D()
        {
            var camera = new Elements.Cameras.BasicCamera2D();
            camera.SetScreenSize(Engine.GUISize, 1f, 10000f);
            Camera = camera;
        }
    }
}
namespace Quasar.Elements
{
    public partial class Camera
    {
        /// <summary>World to screen (pixels from the screen's centre, Y up).</summary>
        public virtual Vector3 Project(Vector3 world) => world;
        public virtual Vector3 Unproject(Vector3 screen) => screen;
        /// <summary>Where a point of <paramref name="from"/>'s world is in <paramref name="to"/>'s world (the same screen spot).</summary>
        public static void TransformProjections(Camera from, Camera to, Vector3 world, out Vector3 result) => result = to.Unproject(from.Project(world));
    }
    public class Light : Element
    {
        public Light(Vector3 color) { }
    }
}
namespace Quasar.Elements.Cameras
{
    public partial class BasicCamera2D
    {
        public Vector2 Position, Zoom = Vector2.One, ScreenSize, MinBound, MaxBound;

        public void SetScreenSize(Vector2 size, float near, float far) => ScreenSize = size;
        /// <summary>Keeps the view inside MinBound..MaxBound (centred where the bounds are smaller than the view).</summary>
        protected void checkBounds(ref Vector2 p)
        {
            var half = ScreenSize / (2 * Zoom);
            p.X = MaxBound.X - MinBound.X < 2 * half.X ? (MinBound.X + MaxBound.X) / 2 : MathHelper.Clamp(p.X, MinBound.X + half.X, MaxBound.X - half.X);
            p.Y = MaxBound.Y - MinBound.Y < 2 * half.Y ? (MinBound.Y + MaxBound.Y) / 2 : MathHelper.Clamp(p.Y, MinBound.Y + half.Y, MaxBound.Y - half.Y);
        }
        public override Vector3 Project(Vector3 w) => new Vector3((new Vector2(w.X, w.Y) - Position) * Zoom, w.Z);
        public override Vector3 Unproject(Vector3 s) => new Vector3(new Vector2(s.X, s.Y) / Zoom + Position, s.Z);
    }
}
