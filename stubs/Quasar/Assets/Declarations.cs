// Stand-in for the maker's engine (Quasar.*): declarations of the assets area (meshes, textures, audio, content, tiled maps, storage, config, game mode).
namespace Quasar.Meshes
{
    public partial class Mesh { }
    public partial class Sized2DRectangleMesh : Mesh { }
    public partial class RectangleListMesh : Mesh { }
    public partial class SkinnedMesh : Mesh { }
}
namespace Quasar.Meshes.Generic
{
    public partial class UserVertexMesh<T> : Quasar.Meshes.Mesh where T : struct { }
    public partial class IndexVertexMesh<T> : Quasar.Meshes.Mesh where T : struct { }
}
namespace Quasar.Meshes.Text
{
    public partial class TextBoxMesh : TextMesh { }
    public partial class TextMesh : Quasar.Meshes.Mesh { }
}
namespace Quasar.Textures { public partial class AtlasDefinition { } }
namespace Quasar.Particles { public partial class ParticleSystem : Quasar.RenderItem { } }
namespace Quasar.Picking
{
    public partial class PickBehavior : Quasar.Behavior { }
    public partial class RectanglePickBehavior : PickBehavior { }
}
namespace Quasar.Audios { public partial class SimpleAudio { } }
namespace Quasar.GameUtils.Audio { public partial class SoundManager { } }
namespace Quasar.Animation { public partial class SpriteAnimationItem : Quasar.RenderItem { } }
namespace Quasar.Xml.Tiled
{
    public partial class TiledLevel { }
    public partial class Shape { }
    public partial class Polygon : Shape { }
    public partial class ShapeLayer { }
}
namespace Quasar.GameUtils.Logic.Mode
{
    public partial interface IGameData { }
    public partial interface IPersistentGameData { }
    public partial interface IStage { }
    public partial interface IStageLoader<T> where T : IStage { }
    public partial class BaseGameData<P, S> : IGameData where S : IStage { }
    public partial class PersistentGameData<T> : IPersistentGameData { }
    public partial class SinglePlayerSetup<T> { }
}
namespace Quasar.GameUtils.Storage
{
    public partial interface IStorageFile { }
    public partial interface IStorageDevice { }
}
namespace Quasar.GameUtils.Config
{
    public partial class ConfigFile { }
    public partial class GeneralConfigSection { }
}
