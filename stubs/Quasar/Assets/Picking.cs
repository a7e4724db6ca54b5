// Stand-in for the maker's engine (Quasar.*): pointer picking. The stand-in has no pointer, so nothing is ever picked.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Global;

namespace Quasar.Picking
{
    public partial class PickBehavior
    {
        public enum PickState { NotPicked, Entering, Hover, Pressed }
        public PickState State { get; protected set; }
        public float ZValue { get; set; }
        public event Action<Vector3> OnPick;
    }

    public partial class RectanglePickBehavior
    {
        public RectanglePickBehavior(Vector2 size) { }
        public RectanglePickBehavior(Vector2 size, Element item) { }
        public RectanglePickBehavior(Vector2 size, Vector2 position) { }
    }

    public static class Picking
    {
        /// <summary>Would gather the item's pick behaviours for UpdatePicking; with no pointer there is nothing to pick.</summary>
        public static void GetPickBehaviors(Element item, List<PickBehavior> list) { }
        public static void UpdatePicking(Camera camera, List<PickBehavior> behaviors) { }
    }
}
