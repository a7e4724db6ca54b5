// Stand-in for the maker's engine (Quasar.*): the engine's own screens: PressAToStart, CreditsSection and OtherGamesSection.
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Language;

namespace Quasar.GameUtils.Template.Controls
{
    /// <summary>On A or Start: signs in and picks storage where asked, then raises OnSelected.</summary>
    public partial class PressAToStart
    {
        public bool NeedsSignIn, CheckStorage, MandatoryStorage;
        public event Action<PlayerIndex> OnSelected;

        public PressAToStart(Layout layout) : base(layout) { }

        public override void Update()
        {
            if (!InputManager.MenuInteract(out var p) && !InputManager.MenuStart(out p)) return;
            if (NeedsSignIn && !Player.Player.IsSignedIn(p)) { PlatformInterface.Instance.ShowSignIn(1, false); return; }
            if (CheckStorage && !StorageManager.Instance.PlayerStorageDeviceReady(p))
                StorageManager.Instance.AskForStorageDevice(p, (device, who) =>
                {
                    if (!MandatoryStorage || device != null && device.IsConnected) OnSelected?.Invoke(who);
                });
            else OnSelected?.Invoke(p);
        }
    }
}

namespace Quasar.GameUtils.Sections
{
    /// <summary>A titled screen with the credits' text; B returns to the section it came from.</summary>
    public partial class CreditsSection
    {
        public CreditsSection(int returnId, string template) : base(-1, new Layout("Credits", "CREDITS".Translate(), template))
        {
            Layout.AddControl(new ClickButton(new Global.Layout2D(Vector2.Zero, new Vector2(800, 400)), Layout) { Text = "CREDITS_TEXT".Translate() });
            Layout.OnCancel += (l, p) => { BaseGame.Instance.NextGameSectionId = returnId; return true; };
        }
    }
}

namespace Quasar.GameUtils.OtherGames
{
    /// <summary>A titled screen naming another game; B returns to the section it came from.</summary>
    public partial class OtherGamesSection
    {
        public OtherGamesSection(int returnId, string name) : base(-1, new Layout("OtherGames", "OTHER_GAMES_CAPS".Translate(), GUI.TemplateManager.Templates.Keys.FirstOrDefault()))
        {
            Layout.AddControl(new ClickButton(new Global.Layout2D(Vector2.Zero, new Vector2(800, 100)), Layout) { Text = name });
            Layout.OnCancel += (l, p) => { BaseGame.Instance.NextGameSectionId = returnId; return true; };
        }
    }
}
