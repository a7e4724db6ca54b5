// Stand-in for the maker's engine (Quasar.*): game sections (a screen of the game: its scenes and render passes), GUI and fading sections.
using System;
using System.Collections.Generic;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.Render;

namespace Quasar.GameUtils.Sections
{
    public enum SectionHibernationTime { MediumHibernation }
    /// <summary>A fading section's fader: FadeOut while it clears as the section opens, FadeIn while it covers the section before the next one.</summary>
    public enum FadeState { None, FadeIn, FadeOut }

    public partial class GameSection : IDisposable
    {
        public int Id { get; protected set; } = -1;
        /// <summary>The section's scenes; the engine updates and renders the enabled ones.</summary>
        internal readonly List<Scene> Scenes = new List<Scene>();
        protected RenderPass2D mainRenderPass;
        public RenderPass2D MainRenderPass => mainRenderPass;

        public GameSection(int id) { Id = id; }
        protected GameSection() { }

        /// <summary>Adds a scene; <paramref name="enabled"/> says whether the main pass draws it (the stand-in draws every enabled scene).</summary>
        public void AddScene(Scene scene, bool enabled = true) => Scenes.Add(scene);
        public void AddExtraRenderProcess(RenderProcess process) { }

        public virtual void InitSection()
        {
            initScenes();
            initRenderProcesses();
        }
        protected virtual void initScenes() { }
        protected virtual void initRenderProcesses() { mainRenderPass = new RenderPass2D(false); }
        public virtual void MainLoop() { }

        internal void UpdateScenes() { foreach (var s in Scenes.ToArray()) if (s.Enabled) s.Update(); }
        internal void RenderScenes() { foreach (var s in Scenes.ToArray()) if (s.Enabled) s.Render(); }
        internal void Describe(List<string> lines) { foreach (var s in Scenes) if (s.Enabled) s.Describe(lines); }

        public virtual void Dispose()
        {
            foreach (var s in Scenes) s.Dispose();
            Scenes.Clear();
        }
    }

    public partial class GUISection
    {
        public Layout Layout { get; }
        public GUISection(int id, Layout layout) : base(id) { Layout = layout; }
        public GUISection(SectionHibernationTime hibernation, Layout layout) { Layout = layout; }

        protected override void initScenes() => AddScene(new LayoutScene(Layout));
        public override void MainLoop() { Layout.Update(); }
    }

    public partial class GUIFadeSection
    {
        const float FadeMs = 500f;
        long fadeStart;
        GameSection next;

        public FadeState State { get; private set; } = FadeState.FadeOut;
        public bool IsFading => State != FadeState.None;
        public float FadeProgress => Math.Min(1f, Global.Timer.DefaultTimer.TimeSince(fadeStart) / FadeMs);

        public GUIFadeSection(int id, Layout layout) : base(id, layout) { }

        public override void InitSection()
        {
            base.InitSection();
            fadeStart = Global.Timer.DefaultTimer.TotalTime;
        }

        /// <summary>Fades the section out (State FadeIn), then switches to <paramref name="section"/>.</summary>
        public void SetNextSection(GameSection section)
        {
            next = section;
            State = FadeState.FadeIn;
            fadeStart = Global.Timer.DefaultTimer.TotalTime;
        }

        public override void MainLoop()
        {
            if (IsFading && FadeProgress >= 1f)
            {
                if (State == FadeState.FadeIn) { BaseGame.Instance.NextGameSection = next; next = null; }
                State = FadeState.None;
            }
            if (!IsFading) base.MainLoop();
        }
    }
}
