// Stand-in for the maker's engine (Quasar.*): BaseGame (the game: its sections and their switching) and the window-less, stdin-driven loop (XNAGame).
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Sections;
using Quasar.Global;
using Quasar.Input;

namespace Quasar.GameUtils.Game
{
    public enum GameSectionIds { MainMenu = 0, Stage = 12, LoadStageSection = 13, Settings = 14, GraphicsSettings = 22, LevelSelect = 25 }

    public partial class BaseGame : IDisposable
    {
        public const int StartSection = 0, GameSectionMainMenu = 0, GameSectionLogo = 3, GameSectionCampaign = 12, GameSectionLoading = 13,
            GameSectionSettings = 14, GameSectionExtras = 15, GameSectionWorldSelect = 23;

        public static BaseGame Instance { get; private set; }
        public GameSection CurrentSection { get; private set; }
        public Audio.Jukebox Jukebox { get; } = new Audio.Jukebox();
        internal bool Finished;
        GameSection next;
        int? nextId;

        public BaseGame(bool unused) { Instance = this; }

        /// <summary>The section to open at the start of the next frame.</summary>
        public GameSection NextGameSection { get => next; set { next = value; nextId = null; } }
        /// <summary>The id of the section (from <see cref="GetSection"/>) to open at the start of the next frame.</summary>
        public int NextGameSectionId { get => nextId ?? -1; set { nextId = value; next = null; } }

        public virtual void LoadConfig() { }
        protected virtual void LoadTemplate() { }
        protected virtual void PreloadThings() { }
        protected void preloadAssetDir(string dir, bool unused1 = false, bool unused2 = true) { }
        public virtual void InitGame() { }
        public virtual GameSection GetSection(int sectionId) => null;
        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state) => true;
        protected virtual bool IsMenuState(int state) => true;

        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            CurrentSection = section;
            section.InitSection();
        }

        /// <summary>Runs the current section's loop.</summary>
        public virtual void MainLoop() => CurrentSection?.MainLoop();

        public void GoToMainScreen() => NextGameSectionId = StartSection;
        public void FinishGame() => Finished = true;

        /// <summary>An error the game cannot go on from: printed on stderr, and the run ends.</summary>
        public void ErrorFound(Exception ex)
        {
            Console.Error.WriteLine(ex);
            Environment.ExitCode = 1;
            Finished = true;
        }

        internal void Start(int firstSection)
        {
            LoadConfig();
            LoadTemplate();
            PreloadThings();
            InitGame();
            LoadSection(GetSection(firstSection), true);
        }

        /// <summary>One frame: the clock, a pending section switch (the old one disposed; an unknown id is reported and ignored), the storage's posted actions, the game's loop, then the section's enabled scenes updated and rendered.</summary>
        internal void Frame()
        {
            Global.Timer.DefaultTimer.Clock();
            if (next != null || nextId != null)
            {
                var section = next ?? GetSection(nextId.Value);
                if (section == null) Console.Error.WriteLine("No section for id " + nextId);
                next = null; nextId = null;
                if (section != null)
                {
                    CurrentSection?.Dispose();
                    LoadSection(section, true);
                }
            }
            Storage.StorageManager.Instance?.Update();
            MainLoop();
            CurrentSection?.UpdateScenes();
            CurrentSection?.RenderScenes();
        }

        public virtual void Dispose() => CurrentSection?.Dispose();
    }

    public partial class XNAGame
    {
        /// <summary>Runs the game with no window, 60 frames per second of game time, driven by the commands on stdin (see the README).</summary>
        public void Run(BaseGame game)
        {
            try
            {
                game.Start(BaseGame.GameSectionLogo);
                string line;
                while (!game.Finished && (line = Console.ReadLine()) != null)
                {
                    var w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length == 0 || w[0].StartsWith("#")) continue;
                    try
                    {
                        if (!Command(game, w)) break;
                    }
                    catch (CommandError) { Console.Error.WriteLine("Bad command: " + line); }
                }
                game.Dispose();
            }
            catch (Exception ex) { game.ErrorFound(ex); }
        }

        static bool Command(BaseGame game, string[] w)
        {
            string W(int i) => i < w.Length ? w[i] : throw new CommandError();
            float F(int i) => float.TryParse(W(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new CommandError();
            int N(float ms) => Math.Max(1, (int)Math.Round(ms * 60f / 1000f));
            switch (w[0].ToLowerInvariant())
            {
                case "press": Frames(game, 1, Button(W(1)), Vector2.Zero); Frames(game, 1, 0, Vector2.Zero); break;
                case "hold": Frames(game, N(F(2)), Button(W(1)), Vector2.Zero); Frames(game, 1, 0, Vector2.Zero); break;
                case "stick": Frames(game, N(F(3)), 0, new Vector2(F(1), F(2))); Frames(game, 1, 0, Vector2.Zero); break;
                case "wait": Frames(game, N(F(1)), 0, Vector2.Zero); break;
                case "section": game.NextGameSectionId = (int)F(1); break;
                case "screen":
                    var lines = new List<string> { $"{Global.Timer.DefaultTimer.TotalTime} {game.CurrentSection?.GetType().Name}" };
                    game.CurrentSection?.Describe(lines);
                    foreach (var l in lines) Console.WriteLine(l);
                    break;
                case "quit": return false;
                default: throw new CommandError();
            }
            return !game.Finished;
        }

        static void Frames(BaseGame game, int count, Buttons buttons, Vector2 stick)
        {
            for (int i = 0; i < count && !game.Finished; i++)
            {
                Gamepad.SetState(buttons, stick);
                InputManager.NewFrame();
                game.Frame();
            }
        }

        static Buttons Button(string name) => name.ToLowerInvariant() switch
        {
            "a" => Buttons.A, "b" => Buttons.B, "x" => Buttons.X, "y" => Buttons.Y, "start" => Buttons.Start, "back" => Buttons.Back,
            "lb" => Buttons.LeftShoulder, "rb" => Buttons.RightShoulder,
            "up" => Buttons.DPadUp, "down" => Buttons.DPadDown, "left" => Buttons.DPadLeft, "right" => Buttons.DPadRight,
            _ => throw new CommandError()
        };

        sealed class CommandError : Exception { }
    }

    public class SimpleXNAGame : XNAGame
    {
        public SimpleXNAGame(int width, int height, bool b1, bool b2, bool b3, bool b4, bool b5) { Engine.BackBufferSize = new Point(width, height); }
    }
}
