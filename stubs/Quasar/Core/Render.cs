// Stand-in for the maker's engine (Quasar.*): render passes, processes and sorters (the stand-in's loop renders the scenes itself, so these only hold settings).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render.Sorters;
using Quasar.Shaders;

namespace Quasar.Render
{
    public partial class RenderPass2D
    {
        public bool MustClearColor, MustClearDepth;
        public Vector4 BackgroundColor;
        public RenderPass2D(bool renderToTarget) { }
        public void addSource(object source, ISorter sorter = null) { }
        public void insertSource(int index, object source) { }
        public void Clear() { }
    }
    public class RenderProcess
    {
        public RenderTarget2D RenderTarget => null;
        public RenderProcess(RenderPass2D pass) { }
    }
    public class SceneRenderData
    {
        public bool ClearDepth, RenderEmptyLayers;
        public SceneRenderData(Scene scene, ISorter sorter) { }
        public void SetRenderLayer(string layer) { }
    }
}
namespace Quasar.Render.Passes
{
    public class AntialiasRenderPass : RenderPass2D
    {
        public AntialiasRenderPass(Point size, int samples) : base(true) { }
    }
}
namespace Quasar.Render.Sorters
{
    public interface ISorter { }
    public class SimpleSorter : ISorter { public static readonly SimpleSorter Instance = new SimpleSorter(); }
    public class ZSorter : ISorter { public static readonly ZSorter Instance = new ZSorter(); }
}
namespace Quasar.Scenes
{
    public class PostprocessScene : Scene
    {
        public PostprocessScene(Texture2D source, Shader shader) { }
    }
}
