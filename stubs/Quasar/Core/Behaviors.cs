// Stand-in for the maker's engine (Quasar.*): the engine's behaviours (floating; bone and positional-audio ones do nothing).
using System;
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace Quasar.Behaviors
{
    /// <summary>Floats an element about <c>center</c>, <c>amplitude</c> away at most, once every <c>period</c> seconds.</summary>
    public class FloatBehavior : Behavior
    {
        readonly Vector3 center, amplitude;
        readonly float period;
        public FloatBehavior(Vector3 center, Vector3 amplitude, float period) { this.center = center; this.amplitude = amplitude; this.period = period; }
        public override void DoUpdate(Element element) =>
            element.Transform.Translation = center + amplitude * (float)Math.Sin(Global.Timer.DefaultTimer.TotalTimeSeconds * MathHelper.TwoPi / period);
    }
    public class SphericalBillboardBehavior : Behavior { }
    public class BoneBehavior : Behavior
    {
        public BoneBehavior(Meshes.SkinnedMesh mesh, int bone) { }
    }
    public class PositionalAudioBehavior : Behavior
    {
        public static float PanDistanceScale = 1f;
    }
}
