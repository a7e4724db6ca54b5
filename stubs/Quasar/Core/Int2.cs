// Stand-in for the maker's engine (Quasar.*): Int2, a pair of ints (tile coordinates and sizes).
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public partial struct Int2 : IEquatable<Int2>
    {
        public int X, Y;
        public Int2(int x, int y) { X = x; Y = y; }
        public Int2(int xy) : this(xy, xy) { }
        public static readonly Int2 Zero = new Int2(0, 0);

        public Vector2 ToVector2() => new Vector2(X, Y);
        public static implicit operator Vector2(Int2 v) => v.ToVector2();
        public static Vector2 operator *(Int2 a, float f) => a.ToVector2() * f;
        public static Int2 operator +(Int2 a, Int2 b) => new Int2(a.X + b.X, a.Y + b.Y);
        public static bool operator ==(Int2 a, Int2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Int2 a, Int2 b) => !(a == b);
        public bool Equals(Int2 other) => this == other;
        public override bool Equals(object obj) => obj is Int2 o && this == o;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{X}, {Y}";
    }
}
