// Levels load and play: shipped levels reached through the campaign and played with the
// stand-in pad. Positions in the text view are the level's, 64 units a tile.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Each test feeds GameRun a list of commands ("wait" with milliseconds, "press" with a button,
    /// "stick" with x, y and milliseconds, "screen"). It then checks run.Screens, which holds one
    /// text view for each "screen" command, in order. run.Errors must stay empty.
    /// </summary>
    public class PlayTests
    {
        /// <summary>Title, Start, the intro comic, world select, the castle's comic, level select: the first level.</summary>
        static readonly string[] FirstPlay = { "wait 1500", "press A", "wait 1500", "press A", "wait 2500", "press A", "wait 2500", "press A", "wait 2500", "press A", "wait 2500", "press A", "wait 1000" };

        /// <summary>Level <paramref name="level"/> of the castle, the ones before it completed with three stars.</summary>
        static GameRun Play(int level, params string[] commands)
        {
            // The save has seven entries: levels before the one asked get three stars and the rest
            // get none. For example, level 3 gives {3, 3, 0, 0, 0, 0, 0}.
            var run = new GameRun().WithSave("campaign_data.xml", GameRun.CampaignSave(Enumerable.Range(0, 7).Select(i => i < level - 1 ? 3 : 0).ToArray()));
            // One direction press and a 300 ms wait for each earlier level moves the selection
            // along. Level 1 adds nothing, and level 4 takes Right, Up, Right.
            var path = new[] { "Right", "Up", "Right", "Right", "Up", "Right" }.Take(level - 1).SelectMany(d => new[] { "press " + d, "wait 300" });
            // Four presses of A lead to the level select, the path moves the selection to the
            // level, and the last A enters it before the test's own commands run.
            return run.Play(new[] { "wait 1500", "press A", "wait 1500", "press A", "wait 500", "press A", "wait 500" }
                .Concat(path).Concat(new[] { "press A", "wait 500" }).Concat(commands).ToArray());
        }

        /// <summary>
        /// Returns null when no line starts with the prefix, so X throws on a screen without the
        /// player instead of returning a number.
        /// </summary>
        static string Line(string screen, string start) => screen.Split('\n').FirstOrDefault(l => l.StartsWith(start));
        /// <summary>
        /// Takes the text between "(" and the first comma, which is the x coordinate: "PlayerItem
        /// (160, 199.85)" gives 160. The invariant culture makes the dot parse as a decimal point
        /// on any machine.
        /// </summary>
        static float X(string screen) => float.Parse(Regex.Match(Line(screen, "PlayerItem"), @"\(([-\d.]+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void TheFirstLevelIsPlayedToAWin()
        {
            // Seven screens are taken: the start, inside the barrel, out of it, next to the
            // victim, after the bite, at the exit, and after leaving.
            var run = new GameRun().Play(FirstPlay.Concat(new[] {
                "screen",
                "stick 1 0 1000", "stick 0 -1 1100", "press A", "wait 500", "screen", // the coin, then into the barrel
                "wait 500", "press A", "wait 200", "screen",                         // out below it
                "stick 0 1 1100", "stick 1 0 2200", "screen", "press A", "wait 2500", "screen", // the victim, bitten
                "stick 0 -1 1600", "stick 1 0 800", "screen", "press A", "wait 3000", "screen" }).ToArray());
            var s = run.Screens;
            Assert.Equal("", run.Errors);
            Assert.Contains("StageSection", s[0]);
            Assert.Contains("PlayerItem (160, 352)", s[0]);
            // At the start, after "0/1", the first two stars are off and the third is on.
            Assert.Contains("text \"0/1\"\n    atlas GUI tile CoinsImage\n    text \"0/1\"\n    atlas GUI tile StarOff\n    atlas GUI tile StarOff\n    atlas GUI tile StarOn", s[0]);
            Assert.Contains("atlas Interactive tile Barrel_Full", s[1]);
            // A hidden player has no PlayerItem line in the text view.
            Assert.DoesNotContain("PlayerItem", s[1]);
            // Picking up the coin lights the second star.
            Assert.Contains("text \"1/1\"\n    atlas GUI tile StarOff\n    atlas GUI tile StarOn", s[1]);
            // This is 128 units right of and 128 up from the start (160, 352), so the player came
            // out two tiles along each axis.
            Assert.Contains("PlayerItem (288, 224)", s[2]);
            // The bite icon is checked before A is pressed, so it shows as soon as the player
            // stands by the victim.
            Assert.Contains("atlas GUI tile IconBite", s[3]);
            // After the bite, all three stars are on.
            Assert.Contains("text \"1/1\"\n    atlas GUI tile CoinsImage\n    text \"1/1\"\n    atlas GUI tile StarOn\n    atlas GUI tile StarOn\n    atlas GUI tile StarOn", s[4]);
            Assert.Contains("atlas GUI tile IconExit", s[5]);
            Assert.Contains("texture GUI/GameWinDialog", s[6]);
            Assert.Contains("atlas GUI tile StarVictory", s[6]);
            Assert.Contains("atlas GUI tile StarCoins", s[6]);
            Assert.Contains("atlas GUI tile StarStealth", s[6]);
        }

        [Fact]
        public void AGuardWithinEarshotOfAClockGoesToIt()
        {
            // A clock at (352, 480) rings every 3 s; a guard patrols at (672, 288), in earshot.
            var run = new GameRun().WithMap("1_1", Path.Combine(System.AppContext.BaseDirectory, "Maps", "clock_guard.tmx"))
                .Play(FirstPlay.Concat(new[] { "wait 4500", "screen" }).ToArray());
            Assert.Equal("", run.Errors);
            Assert.Contains("ClockItem (352, 480)", run.Screens[0]);
            // This exact position depends on the guard's speed and on when the ring came, so
            // changing either moves it.
            Assert.Contains("EnemyItem (563.08, 374.46)", run.Screens[0]); // on its way to the clock
        }

        [Fact]
        public void AGuardSeesAndCatchesThePlayerAndTheLevelIsLost()
        {
            // Two screens four seconds apart: the first is taken after the catch and the second
            // after the lose dialog has had time to appear.
            var run = Play(2, "stick 1 0 2000", "press A", "stick 1 0 1500", "wait 4000", "screen", "wait 4000", "screen");
            var s = run.Screens;
            Assert.Contains("DeathSpotItem", s[0]);
            Assert.Contains("atlas GUI tile StarOff\n    atlas GUI tile StarOff\n    atlas GUI tile StarOff", s[0]); // seen
            // The level is not lost at once; the dialog comes later, in s[1].
            Assert.DoesNotContain("GameEndedDialog", s[0]);
            Assert.Contains("texture GUI/GameLoseDialog", s[1]);
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void ASignWaitsForAAndAKeyOpensTheLockedDoorThatStoppedThePlayer()
        {
            var run = Play(3, "stick 0 -1 800", "press A", "stick 1 0 500", "screen", "press A", "wait 100", "screen",
                "stick 1 0 1070", "stick 0 1 1800", "stick 0 -1 1070", "stick 1 0 1500", "screen", "press A", "stick 1 0 500", "screen");
            var s = run.Screens;
            Assert.Contains("texture Tutorial/Keys", s[0]);
            // The y value shows the player had moved up before the sign appeared, and x stayed at
            // 160 while the sign was shown.
            Assert.Contains("PlayerItem (160, 199.85)", s[0]); // the stick did nothing while it was shown
            Assert.DoesNotContain("Tutorial", s[1]);
            Assert.Contains("atlas GUI tile IconHelp", s[1]);
            // The key counter reads 1 after the key is picked up.
            Assert.Contains("atlas GUI tile KeysImage\n    text \"1\"", s[2]);
            Assert.Contains("atlas GUI tile IconClosed", s[2]);
            // This is an exact float match, so any change to speed or collision breaks it.
            Assert.Equal(425.59f, X(s[2])); // at the door
            // After pressing A with the key, the door opens and the player goes past it.
            Assert.True(X(s[3]) > 480);
            // Using the key removes the counter from the view.
            Assert.DoesNotContain("KeysImage", s[3]);
        }

        [Fact]
        public void APowerUpIsPickedSpentWithXAndItsPickableComesBackTenSecondsLater()
        {
            var run = Play(4, "stick 0 -1 1000", "screen", "press X", "stick 0 1 500", "screen", "wait 9000", "screen", "wait 1000", "screen");
            var s = run.Screens;
            Assert.Contains("atlas GUI tile PowerCloak", s[0]);
            Assert.DoesNotContain("PowerCloak", s[1]);
            // The pickable is still gone 9.5 s after X and back a second later, which brackets its
            // ten-second return.
            Assert.DoesNotContain("PickableItem (160, 160)", s[2]);
            Assert.Contains("PickableItem (160, 160)", s[3]);
        }

        [Fact]
        public void AStunAreaSlowsThePlayerAndARangedGuardStunsItFromAfar()
        {
            var run = Play(6, "stick 0 1 2140", "screen", "stick 1 0 1000", "screen", "stick 1 0 1000", "screen", "stick 1 0 1000", "screen",
                "stick 1 0 1000", "wait 7000", "screen");
            var s = run.Screens;
            // A stick held for 1000 ms gives 60 frames, and 60 × 2 = 120 units.
            Assert.Equal(120, X(s[1]) - X(s[0]), 0); // the physics moves a body 2 units a frame at most
            // 100 units over the same 60 frames is less than the 120 the physics allows.
            Assert.Equal(100, X(s[3]) - X(s[2]), 0); // stunned in the area: half the speed asked
            Assert.Contains("atlas GUI tile StarOn\n", s[3]);
            Assert.Contains("texture Sweat", s[4]);     // shot
            Assert.Contains("atlas GUI tile StarOff\n    atlas GUI tile StarOff\n    atlas GUI tile StarOff", s[4]);
            // The shot stuns the player but does not kill them.
            Assert.DoesNotContain("DeathSpotItem", s[4]);
        }
    }
}
