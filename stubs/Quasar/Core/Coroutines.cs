// Stand-in for the maker's engine (Quasar.*): coroutines (run a step a frame; a yielded IEnumerable runs to its end first) and the usual ones.
using System;
using System.Collections;
using System.Collections.Generic;
using Quasar.Global;
using Quasar.Meshes;
using static Quasar.Global.GameMath.Tween;

namespace Quasar.Coroutine
{
    public partial class CoroutineDispatcher
    {
        readonly List<Stack<IEnumerator>> running = new List<Stack<IEnumerator>>();

        public void Start(IEnumerable coroutine) => running.Add(new Stack<IEnumerator>(new[] { coroutine.GetEnumerator() }));
        public void Update() => running.RemoveAll(s => !Step(s));

        /// <summary>Runs a coroutine up to its next plain yield; false once it has ended.</summary>
        internal static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerable inner) stack.Push(inner.GetEnumerator());
                else return true;
            }
            return false;
        }
    }

    public static class Coroutines
    {
        public static IEnumerable WaitTime(float ms)
        {
            long start = Global.Timer.DefaultTimer.TotalTime;
            while (Global.Timer.DefaultTimer.TimeSince(start) < ms) yield return null;
        }

        /// <summary>Runs <paramref name="inner"/> while <paramref name="condition"/> holds (checked each frame).</summary>
        public static IEnumerable DoWhileCondition(IEnumerable inner, Func<bool> condition)
        {
            var stack = new Stack<IEnumerator>(new[] { inner.GetEnumerator() });
            while (condition() && CoroutineDispatcher.Step(stack)) yield return null;
        }

        public static IEnumerable TransitionAlpha(RenderItem item, float from, float to, float ms) =>
            Transition(from, to, ms, TweenType.Linear, a => SceneUtils.SetAlphaRecursive(item, a));
        public static IEnumerable TransitionAlpha(Mesh mesh, float from, float to, float ms) =>
            Transition(from, to, ms, TweenType.Linear, a => mesh.Alpha = a);
        public static IEnumerable TweenValue(TweenType type, float from, float to, float seconds, Action<float> setter) =>
            Transition(from, to, seconds * 1000f, type, setter);

        static IEnumerable Transition(float from, float to, float ms, TweenType type, Action<float> setter)
        {
            long start = Global.Timer.DefaultTimer.TotalTime;
            float t;
            do
            {
                t = GameMath.Saturate(Global.Timer.DefaultTimer.TimeSince(start) / ms);
                setter(from + (to - from) * Ease(type, t));
                if (t < 1f) yield return null;
            } while (t < 1f);
        }
    }
}
namespace Quasar.Global
{
    public static class SceneUtils
    {
        public static void SetAlphaRecursive(this Element element, float alpha)
        {
            if (element is RenderItem r) r.Alpha = alpha;
            foreach (var c in element.Children) SetAlphaRecursive(c, alpha);
        }
    }
}
