// Stand-in for the maker's engine (Quasar.*): Engine, the engine's global settings (GUI and back buffer size, content).
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static partial class Engine
    {
        public static Point BackBufferSize { get; internal set; } = new Point(1280, 720);
        public static float AspectRatio => BackBufferSize.X / (float)BackBufferSize.Y;
        public static float GUIWidth { get; private set; } = 1280;
        public static float GUIHeight => GUIWidth / AspectRatio;
        public static Vector2 GUISize => new Vector2(GUIWidth, GUIHeight);
        public static ContentPipeline.ContentManager ContentManager { get; } = new ContentPipeline.ContentManager();

        public static void SetGUIWidth(float width) => GUIWidth = width;
    }
}
