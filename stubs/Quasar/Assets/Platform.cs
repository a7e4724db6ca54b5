// Stand-in for the maker's engine (Quasar.*): the platform interface (store: always unpaid; sign-in: one local profile, signed in).
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Game
{
    public enum GamerPresenceMode { AtTheMenus, InLobby, InGame, LookingAtExtrasSection }

    /// <summary>The platform's store, guide and sign-in. Instance is set by the platform's Init (a test may set its own).</summary>
    public abstract class PlatformInterface
    {
        public static PlatformInterface Instance { get; set; }
        public abstract bool IsTrial { get; }
        public abstract bool IsGuideVisible { get; }
        public abstract void TryBuy(PlayerIndex player, Quasar.GUI.Layout layout);
        public abstract void ShowSignIn(int panes, bool online);
    }
}
namespace Quasar.GameUtils.XBLIG.Game
{
    using Quasar.GameUtils.Game;

    /// <summary>The stand-in store answers unpaid: IsTrial is always true and TryBuy buys nothing; there is no guide.</summary>
    public class XBLIGPlatformInterface : PlatformInterface
    {
        public static void Init(XNAGame game) { Instance = new XBLIGPlatformInterface(); }
        public override bool IsTrial => true;
        public override bool IsGuideVisible => false;
        public override void TryBuy(PlayerIndex player, Quasar.GUI.Layout layout) { }
        public override void ShowSignIn(int panes, bool online) { }
    }
}
namespace Quasar.GameUtils.Player
{
    using Quasar.GameUtils.Game;

    /// <summary>One local profile, always signed in.</summary>
    public static class Player
    {
        public static bool IsSignedIn(PlayerIndex player) => true;
        public static void SetPresence(GamerPresenceMode mode) { }
    }
}
