// Stand-in for the maker's engine (Quasar.*): the engine's vertex formats (plain unmanaged structs).
using Microsoft.Xna.Framework;

namespace Quasar.Global.Vertex
{
    public partial struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
    }
    public partial struct VertexPositionColorUV
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 UV;
    }
}
