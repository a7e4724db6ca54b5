// Stand-in for the maker's engine (Quasar.*): Layout2D, a GUI rectangle (position = its centre, GUI coordinates centred on the screen, Y up).
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public partial class Layout2D
    {
        public Vector2 position, size;

        public Layout2D(Vector2 size) : this(Vector2.Zero, size) { }
        public Layout2D(Vector2 position, Vector2 size) { this.position = position; this.size = size; }

        /// <summary>Splits a layout across: a part <paramref name="fixedWidth"/> wide on the left, then (after <paramref name="spacing"/>) the rest.</summary>
        public static void HorizontalFixedFloatLayout(Layout2D layout, float fixedWidth, float spacing, out Layout2D fixedPart, out Layout2D floatPart)
        {
            float left = layout.position.X - layout.size.X / 2, rest = layout.size.X - fixedWidth - spacing;
            fixedPart = new Layout2D(new Vector2(left + fixedWidth / 2, layout.position.Y), new Vector2(fixedWidth, layout.size.Y));
            floatPart = new Layout2D(new Vector2(left + fixedWidth + spacing + rest / 2, layout.position.Y), new Vector2(rest, layout.size.Y));
        }

        /// <summary>The largest centred part of a layout with the given width/height ratio.</summary>
        public static void KeepAspectRatio(Layout2D layout, float ratio, out Layout2D result)
        {
            float w = Math.Min(layout.size.X, layout.size.Y * ratio);
            result = new Layout2D(layout.position, new Vector2(w, w / ratio));
        }
    }
}
