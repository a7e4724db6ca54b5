// Stand-in for the maker's engine (Quasar.*): Element (a node with transform, children and behaviours), Transform and Behavior.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public partial class Element : IDisposable
    {
        protected Transform transform = new Transform();
        public Transform Transform => transform;
        public Element Parent;
        public List<Element> Children = new List<Element>();
        public List<Behavior> Behaviors = new List<Behavior>();
        public bool Visible = true, Enabled = true;

        public void addChild(Element child) => insertChild(Children.Count, child);
        public void insertChild(int index, Element child) { child.Parent = this; child.Transform.Parent = Transform; Children.Insert(index, child); }
        public void addBehavior(Behavior behavior) => Behaviors.Add(behavior);

        public virtual void Update()
        {
            if (!Enabled) return;
            foreach (var b in Behaviors.ToArray()) if (b.Enabled) b.DoUpdate(this);
            DoUpdate();
            foreach (var c in Children.ToArray()) c.Update();
        }
        protected virtual void DoUpdate() { }

        /// <summary>Renders the children, when visible (render items also draw themselves).</summary>
        public virtual void Render()
        {
            if (!Visible) return;
            foreach (var c in Children.ToArray()) c.Render();
        }

        public virtual void Dispose()
        {
            foreach (var c in Children.ToArray()) c.Dispose();
        }
    }

    public partial class Transform
    {
        public Vector3 Translation;
        public Vector3 Scale = Vector3.One;
        public Quaternion Rotation = Quaternion.Identity;
        public bool IgnoreParent;
        public Transform Parent;

        public Matrix LocalMatrix => Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Translation);
        public Matrix WorldMatrix => Parent == null || IgnoreParent ? LocalMatrix : LocalMatrix * Parent.WorldMatrix;
        public Vector3 WorldTranslation => WorldMatrix.Translation;
        public void TransformPoint(ref Vector3 point, out Vector3 result) => result = Vector3.Transform(point, WorldMatrix);
    }
}

namespace Quasar
{
    public partial class Behavior
    {
        public bool Enabled = true;
        public virtual void DoUpdate(Quasar.Global.Element element) { }
    }
}
