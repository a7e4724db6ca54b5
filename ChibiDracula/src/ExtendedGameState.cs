/*
 * Integer constants naming game screens and phases, starting at 12; each is compared as a plain
 * int.
 */
namespace ChibiDracula
{
    static class ExtendedGameState
    {
        public const int
            Playing = 12,
            Loading = 13,

            Settings = 14,
            Extras = 15,
            HowToPlay = 16,
            OtherGames = 17,
            Credits = 19,
            Graphics = 21,
            GraphicsSettings = 22,
            WorldSelect = 23,
            Comic = 24;
    }
}
