// A store that has been paid: only tests set it, to see what the full game shows.
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Tests.Game
{
    sealed class PaidStore : PlatformInterface
    {
        public override bool IsTrial => false;
        public override bool IsGuideVisible => false;
        public override void TryBuy(PlayerIndex player, Quasar.GUI.Layout layout) { }
        public override void ShowSignIn(int panes, bool online) { }
    }
}
