// Stand-in for the maker's engine (Quasar.*): declarations of the core area (game, sections, scenes, items, input, time, maths).
namespace Quasar
{
    public partial class RenderItem : Quasar.Global.Element { }
    public partial class Scene { }
    public partial class Behavior { }
}
namespace Quasar.Global
{
    public partial class Transform { }
    public static partial class Engine { }
    public partial class Element { }
    public partial class Timer { }
    public static partial class GameMath
    {
        public enum Direction { Up, Down, Left, Right }
        public static partial class Tween { }
    }
    public partial struct Int2 { }
    public partial class Layout2D { }
    public static partial class XDocHelper { }
}
namespace Quasar.Global.Vertex
{
    public partial struct VertexPositionColor { }
    public partial struct VertexPositionColorUV { }
}
namespace Quasar.Elements { public partial class Camera : Quasar.Global.Element { } }
namespace Quasar.Elements.Cameras { public partial class BasicCamera2D : Quasar.Elements.Camera { } }
namespace Quasar.Scenes { public partial class Scene2D : Quasar.Scene { } }
namespace Quasar.Render { public partial class RenderPass2D { } }
namespace Quasar.Coroutine { public partial class CoroutineDispatcher { } }
namespace Quasar.Input
{
    public partial class DefaultXboxGamepadGroup { }
    public partial class PointDevice { }
    public enum PointStatus { }
}
namespace Quasar.GameUtils.Game { public partial class BaseGame { } }
namespace Quasar.GameUtils.Sections
{
    public partial class GameSection { }
    public partial class GUISection : GameSection { }
    public partial class GUIFadeSection : GUISection { }
}
