// Stand-in for the maker's engine (Quasar.*): GameMath, the engine's maths helpers (angles in radians, Y up), and its tweens.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static partial class GameMath
    {
        public class GameRandom : System.Random
        {
            public GameRandom(int seed) : base(seed) { }
            public float NextFloat() => (float)NextDouble();
            public float NextFloat(float min, float max) => min + (max - min) * NextFloat();
            public bool NextBool() => Next(2) == 0;
        }
        /// <summary>The engine's random numbers (a fixed seed, so runs repeat).</summary>
        public static readonly GameRandom Random = new GameRandom(1);

        public static float Saturate(float v) => MathHelper.Clamp(v, 0f, 1f);
        public static int Clamp(int min, int max, int v) => Math.Min(max, Math.Max(min, v));
        public static float Clamp(float min, float max, float v) => Math.Min(max, Math.Max(min, v));
        public static bool Between(int min, int max, int v) => v >= min && v <= max;
        public static float Interpolate(float a, float b, float t) => a + (b - a) * t;
        public static float InterpolateClamp(float a, float b, float t) => Interpolate(a, b, Saturate(t));
        /// <summary>Eases <paramref name="current"/> towards <paramref name="target"/>, keeping the fraction <paramref name="damping"/> of the gap.</summary>
        public static float Damping(float current, float target, float damping) => target + (current - target) * damping;
        public static Vector2 Damping(Vector2 current, Vector2 target, float damping) => target + (current - target) * damping;
        /// <summary>Moves <paramref name="current"/> towards <paramref name="target"/> by at most <paramref name="step"/>.</summary>
        public static float Approximate(float current, float target, float step) =>
            Math.Abs(target - current) <= step ? target : current + Math.Sign(target - current) * step;
        public static float AngleApproximate(float current, float target, float step)
        {
            float d = MathHelper.WrapAngle(target - current);
            return Math.Abs(d) <= step ? target : MathHelper.WrapAngle(current + Math.Sign(d) * step);
        }
        public static float WrapAngle(float a) => MathHelper.WrapAngle(a);
        public static float MinimumAngleDifferenceRadians(float a, float b) => Math.Abs(MathHelper.WrapAngle(a - b));
        public static float Hermite(float t) => MathHelper.SmoothStep(0f, 1f, t);
        public static float Hermite(float a, float b, float t) => MathHelper.SmoothStep(a, b, t);

        public static float VectorAngle(Vector2 v) => (float)Math.Atan2(v.Y, v.X);
        public static float VectorAngle(ref Vector2 v) => VectorAngle(v);
        public static Vector2 VectorFromAngle(float angle, float length = 1f) => new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * length;
        public static Vector2 VectorSetLength(Vector2 v, float length) => ZeroLength(v) ? v : Vector2.Normalize(v) * length;
        public static bool ZeroLength(Vector2 v) => v.LengthSquared() < 1e-10f;
        /// <summary>The unit normal of a direction: turned a quarter to the left.</summary>
        public static Vector2 Normal(Vector2 v) => VectorSetLength(new Vector2(-v.Y, v.X), 1f);
        public static float DistancePointToLine(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            return ZeroLength(ab) ? Vector2.Distance(a, p) : Math.Abs(ab.X * (p.Y - a.Y) - ab.Y * (p.X - a.X)) / ab.Length();
        }
        public static Direction AngleTo4Direction(float angle)
        {
            int q = (int)Math.Round(MathHelper.WrapAngle(angle) / MathHelper.PiOver2);
            return q switch { 0 => Direction.Right, 1 => Direction.Up, -1 => Direction.Down, _ => Direction.Left };
        }
        public static float DirectionToAngle(Direction d) => d switch
        {
            Direction.Right => 0f, Direction.Up => MathHelper.PiOver2, Direction.Left => MathHelper.Pi, _ => -MathHelper.PiOver2
        };

        public static Vector2 ToVector2(Vector3 v) => v.ToVector2();
        public static Vector2 _XY(Vector3 v) => v.ToVector2();
        public static Vector3 ToVector3(Vector2 v) => v.ToVector3();
        public static Vector3 RGBToVector(int r, int g, int b) => new Vector3(r, g, b) / 255f;
        public static Vector3 HSVtoRGB(Vector3 hsv)
        {
            float h = (hsv.X - (float)Math.Floor(hsv.X)) * 6f, s = hsv.Y, v = hsv.Z;
            float f = h - (float)Math.Floor(h), p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            return ((int)h) switch
            {
                0 => new Vector3(v, t, p), 1 => new Vector3(q, v, p), 2 => new Vector3(p, v, t),
                3 => new Vector3(p, q, v), 4 => new Vector3(t, p, v), _ => new Vector3(v, p, q)
            };
        }

        public static string IntToString(int i) => i.ToString(CultureInfo.InvariantCulture);
        public static int ParseInt(string s, int defaultValue) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        /// <summary>Adds to <paramref name="list"/> the comma-separated ints of <paramref name="s"/>.</summary>
        public static void ParseIntList(string s, List<int> list, bool clear)
        {
            foreach (var p in s.Split(',')) list.Add(int.Parse(p, CultureInfo.InvariantCulture));
        }

        public static partial class Tween
        {
            public enum TweenType { Linear, Cuad_Out, CubicEaseOut, BackEaseOut }
            public static float Ease(TweenType type, float t) => type switch
            {
                TweenType.Cuad_Out => 1 - (1 - t) * (1 - t),
                TweenType.CubicEaseOut => 1 - (1 - t) * (1 - t) * (1 - t),
                TweenType.BackEaseOut => 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1),
                _ => t
            };
        }
    }
}
