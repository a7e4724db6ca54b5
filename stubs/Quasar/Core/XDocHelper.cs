// Stand-in for the maker's engine (Quasar.*): XDocHelper (attribute reading on XElement, also as extensions) and the StringBuilder and vector extensions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static partial class XDocHelper
    {
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        public static bool HasAttribute(this XElement xe, string name) => xe.Attribute(name) != null;
        public static string GetAttribute(this XElement xe, string name, string defaultValue = null) => xe.Attribute(name)?.Value ?? defaultValue;
        public static int ParseIntAttribute(this XElement xe, string name) => int.Parse(GetAttribute(xe, name), C);
        public static float ParseFloatAttribute(this XElement xe, string name) => float.Parse(GetAttribute(xe, name), C);
        public static bool ParseBoolAttribute(this XElement xe, string name) => bool.Parse(GetAttribute(xe, name));
        /// <summary>"x,y"</summary>
        public static Vector2 ParseVector2Attribute(this XElement xe, string name) => ParseVector2(GetAttribute(xe, name));
        /// <summary>"x,y x,y ..."</summary>
        public static List<Vector2> ParseVector2ListAttribute(this XElement xe, string name) => GetAttribute(xe, name).Split(' ').Select(ParseVector2).ToList();
        /// <summary>Up, Down, Left or Right; null when absent.</summary>
        public static GameMath.Direction? ParseDirectionAttribute(this XElement xe, string name) =>
            GetAttribute(xe, name) is string s ? Enum.Parse<GameMath.Direction>(s) : null;

        public static void SetBoolAttribute(this XElement xe, string name, bool value) => xe.SetAttributeValue(name, value ? "true" : "false");
        public static void SetIntAttribute(this XElement xe, string name, int value) => xe.SetAttributeValue(name, value.ToString(C));
        public static void SetLongAttribute(this XElement xe, string name, long value) => xe.SetAttributeValue(name, value.ToString(C));

        static Vector2 ParseVector2(string s)
        {
            var p = s.Split(',');
            return new Vector2(float.Parse(p[0], C), float.Parse(p[1], C));
        }
    }

    public static class GlobalExtensions
    {
        public static StringBuilder AppendNumber(this StringBuilder sb, int number) => sb.Append(number);
        public static Vector3 ToVector3(this Vector2 v) => new Vector3(v, 0f);
        public static Vector2 ToVector2(this Vector3 v) => new Vector2(v.X, v.Y);
    }
}
