/*
 * Fixed string labels for the player actions the game reports as analytics events. Using these
 * constants keeps every report of an action spelled the same. They cover menu presses, audio
 * toggles, hiding, power-ups and round outcomes.
 */
namespace ChibiDracula
{
    static class GameAnalytics
    {
        // actions, which are a finite enumeration
        public const string
            Music = "Music",
            Sound = "Sound",
            PressCredits = "Press Credits",
            PressPlay = "Press Play",
            SkipComic = "Skip Comic",
            PressComic = "Press Comic",
            SeeSigns = "See Signs",
            Hide = "Hide",
            Unhide = "Unhide",
            PowerUpActivate = "PowerUp Activate",
            PowerUpPick = "PowerUp Pick",
            Start = "Start",
            Won = "Won",
            Lose = "Lose",
            Exit = "Exit",
            Restart = "Restart";
    } // GameAnalytics
} // ChibiDracula
