// Pause and the end of a level: the first level played with the stand-in pad; the rules
// on levels whose end is brought about in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ChibiDracula;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Quasar.Global;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.XBLIG.Game;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Plays the first level in the built game to check pausing, retrying and the end-of-level
    /// dialog, while PauseAndEndRuleTests runs the game in this process, opens a chosen level
    /// directly and ends it by calling the stage, so each end state is reached without playing.
    /// There, Play builds a script of commands and actions, and Here runs ChibiDraculaGame on it
    /// with console input, output and error redirected, then restores the statics it changed. Both
    /// classes split the output into one string per screen command, in order, and check progress
    /// both on screen and in campaign_data.xml through Levels.
    /// </summary>
    public class PauseAndEndTests
    {
        /// <summary>Title, Start, the intro comic, world select, the castle's comic, level select: the first level.</summary>
        static readonly string[] FirstLevel = { "wait 1500", "press A", "wait 1500", "press A", "wait 1000", "press A", "wait 2500", "press A", "wait 500", "press A", "wait 2500", "press A", "wait 3000" };
        /// <summary>The coin on the way, the victim bitten, into the exit: won with three stars; the dialog's stars and buttons shown.</summary>
        static readonly string[] Win = { "stick 1 0 2700", "press A", "wait 2500", "stick 1 0 1000", "stick 0 -1 1800", "press A", "wait 3500" };

        /// <summary>
        /// Joins the script parts, in order, into one run of a fresh game process.
        /// </summary>
        static GameRun Play(params string[][] parts) => new GameRun().Play(parts.SelectMany(p => p).ToArray());
        /// <summary>
        /// The single PlayerItem line of a screen, position included; fails unless there is exactly
        /// one.
        /// </summary>
        static string Player(string screen) => screen.Split('\n').Single(l => l.StartsWith("PlayerItem"));

        [Fact]
        public void StartPausesAResumesXRetriesAndBLeavesToTheLevelSelect()
        {
            // Start pauses the stage, which stays still. A resumes it, and the stick moves the
            // player again. Start then X retries, and Start then B leaves to the level select.
            var run = Play(FirstLevel, new[] { "stick 1 0 500", "press Start", "wait 500", "screen", "stick 1 0 500", "screen", "press A", "wait 100", "stick 1 0 500", "screen",
                "press Start", "wait 100", "press X", "wait 1000", "screen", "press Start", "wait 100", "press B", "wait 1000", "screen" });
            var s = run.Screens;
            Assert.Contains("layout Pause \"Pause\"\n  PauseDialog", s[0]);
            Assert.Contains("atlas GUI tile GamepadButtonA", s[0]);
            Assert.DoesNotContain("VictimsImage", s[0]); // the HUD hidden
            Assert.Equal(Player(s[0]), Player(s[1]));     // the stage stands still
            Assert.DoesNotContain("PauseDialog", s[2]);
            Assert.Contains("VictimsImage", s[2]);
            Assert.NotEqual(Player(s[1]), Player(s[2]));
            Assert.Contains("StageSection", s[3]);
            Assert.Equal("PlayerItem (160, 352)", Player(s[3])); // loaded anew
            Assert.Contains("LevelSelectSection", s[4]);
            Assert.Contains("SpriteAnimationItem (-500, -50)", s[4]); // at this level
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void AWonLevelShowsItsStarsOneAfterAnotherThenItsButtonsAndANextOpensTheNextLevel()
        {
            // Win without its final 3500 ms wait, then screens at 900, 1500 and 3500 ms after the
            // exit: 900 + 600 + 2000 = 3500, the wait Win ends with.
            var run = Play(FirstLevel, Win.SkipLast(1).ToArray(), new[] { "wait 900", "screen", "wait 600", "screen", "wait 2000", "screen", "press A", "wait 3000", "screen" });
            var s = run.Screens;
            // By 900 ms only the victory star shows.
            Assert.Contains("tile StarVictory", s[0]);
            Assert.DoesNotContain("StarCoins", s[0]);
            // By 1500 ms the coins star has joined it, but neither the stealth star nor the
            // buttons show yet.
            Assert.Contains("tile StarCoins", s[1]);
            Assert.DoesNotContain("StarStealth", s[1]);
            Assert.DoesNotContain("ButtonNext", s[1]);
            Assert.Contains("tile StarStealth", s[2]);
            // By 3500 ms the third star and the dialog's buttons show, with Next at (160, -140).
            Assert.Contains("ClickButtonItem (160, -140)\n    atlas GUI tile ButtonNext", s[2]);
            Assert.Contains("GameEndedDialog\n    ClickButton [ButtonBack]\n    ClickButton [ButtonRetry]\n    ClickButton [ButtonNext]", s[2]);
            // A on Next loads a stage straight away.
            Assert.Contains("StageSection", s[3]);
            Assert.Contains("DoorItem", s[3]); // the second level
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void BetterStarsAreSavedOnceTheStageIsLeftAndOpenTheNextLevel()
        {
            // After the three-star win, B on the dialog leaves to the level select.
            var run = Play(FirstLevel, Win, new[] { "press B", "wait 1000", "screen" });
            // The first level shows three stars, and the second is now open, without stars.
            Assert.Contains("LevelItem (-500, -200)\n  atlas GUI tile MapBaseOn\n  atlas GUI tile CoffinOpen\n  atlas GUI tile StarOn\n  atlas GUI tile StarOn\n  atlas GUI tile StarOn\nLevelItem (-250, -200)\n  atlas GUI tile MapBaseOff\n  atlas GUI tile CoffinOpen", run.Screens[0]);
            Assert.Contains("text \"3/21\"", run.Screens[0]);
            // In the save, the first level has 3 stars and is open, the second is open, and the
            // third is still locked.
            Assert.Equal(new[] { "3 true", "0 true", "0 false" }, Levels(run.SaveFolder).Take(3));
        }

        /// <summary>
        /// Each Level element of the saved file as its stars and unlocked attributes, such as "3
        /// true", castle levels first, then the village's.
        /// </summary>
        internal static IEnumerable<string> Levels(string folder) =>
            XElement.Load(Path.Combine(folder, "campaign_data.xml")).Descendants("Level").Select(l => l.Attribute("stars").Value + " " + l.Attribute("unlocked").Value);
    }

    /// <summary>The rules, on the game run in this process as Program.Main sets it up (the store a paid one where asked): a level is
    /// opened as the level select does it, and its end brought about by the stage's own calls; then the pad decides.</summary>
    [Collection("Campaign statics")]
    public class PauseAndEndRuleTests
    {
        /// <summary>
        /// A separate save folder for each test, since xUnit makes a new instance per test; Here
        /// points storage at it.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("pause-rules").FullName;
        /// <summary>
        /// Set by a test before Here runs, to install PaidStore for that game.
        /// </summary>
        bool Paid;

        /// <summary>campaign_data.xml with these best stars in the castle (then the village).</summary>
        string Saved(int[] castle, int[] village = null)
        {
            // Writes the save where Here's storage will read it, and returns the text for
            // byte-for-byte comparison later.
            var xml = GameRun.CampaignSave(castle, village);
            File.WriteAllText(SaveFile("campaign_data.xml"), xml);
            return xml;
        }

        string SaveFile(string name) => Path.Combine(folder, name);

        [Fact]
        public void NextOnALevelStillLockedOpensTheLevelSelectAtIt()
        {
            Saved(new[] { 1, 0, 0, 0, 0, 0, 0 });
            var s = Play(0, 1, WonSeen, "press A", "wait 1000", "screen"); // one star: two in the world, the third level needs three
            Assert.Contains("LevelSelectSection", s[0]);
            // Next leads to the level select, with the cursor at the locked third level: its item
            // at (-250, 0) and the marker 150 along y, at (-250, 150).
            Assert.Contains("LevelItem (-250, 0)\n  atlas GUI tile MapBaseOff\n  atlas GUI tile CoffinLocked", s[0]);
            Assert.Contains("SpriteAnimationItem (-250, 150)", s[0]);
        }

        [Fact]
        public void InTheTrialNextPastTheSixthLevelAsksToBuyUntilCancelOpensTheLevelSelectAtTheSixth()
        {
            Saved(new[] { 2, 2, 2, 2, 2, 0, 0 });
            // Five levels at 2 stars; the sixth level, index 5, is won, then A on Next, A on the
            // question, and B.
            var s = Play(0, 5, Won, "press A", "wait 500", "screen", "press A", "wait 500", "screen", "press B", "wait 1000", "screen");
            Assert.Contains("text \"Trial ended\"", s[0]);
            Assert.Contains("StageSection", s[1]); // OK: the store stand-in sells nothing, and the question stays
            Assert.Contains("text \"Trial ended\"", s[1]);
            Assert.Contains("LevelSelectSection", s[2]);
            // Cancel lands on the level select with the marker at the sixth level, (250, 200) +
            // (0, 150).
            Assert.Contains("SpriteAnimationItem (250, 350)", s[2]);
        }

        [Fact]
        public void BackShowsTheNextLevelAfterAWinAndThisOneAfterALossWhereAPlaysItAgain()
        {
            Saved(new[] { 1, 0, 0, 0, 0, 0, 0 });
            // After winning the second level, Back puts the marker at the third level.
            var won = Play(0, 1, Won, "press B", "wait 1000", "screen");
            // The first run rewrote the save with its win, so the save is written afresh before
            // the loss.
            Saved(new[] { 1, 0, 0, 0, 0, 0, 0 });
            // After a loss, A plays the level again; once it is lost a second time, B goes back.
            var lost = Play(0, 1, Lost, "press A", "wait 1000", "screen", Lost, "wait 3500", "press B", "wait 1000", "screen");
            Assert.Contains("SpriteAnimationItem (-250, 150)", won[0]);
            Assert.Contains("DoorItem", lost[0]);
            // The replayed second level starts the player at (160, 288).
            Assert.Contains("PlayerItem (160, 288)", lost[0]);
            Assert.Contains("LevelSelectSection", lost[1]);
            // Back after the loss marks the second level itself.
            Assert.Contains("SpriteAnimationItem (-250, -50)", lost[1]);
        }

        [Fact]
        public void RetryLoadsTheLevelAnewWithTheStarsWonSavedAndKept()
        {
            // No stars anywhere in the castle.
            Saved(new int[7]);
            string[] atRetry = null;
            // The action runs when the game reads it, after the retry's screen, and captures the
            // save as it stands then.
            var s = Play(0, 0, Won, "press X", "wait 1000", "screen", (Action)(() => atRetry = PauseAndEndTests.Levels(folder).Take(2).ToArray()),
                Lost, "wait 3500", "press B", "wait 1000", "screen");
            Assert.Contains("StageSection", s[0]);
            Assert.Contains("PlayerItem (160, 352)", s[0]);
            // The win's two stars were already saved by the time of the retry, and the second
            // level was opened.
            Assert.Equal(new[] { "2 true", "0 true" }, atRetry);
            Assert.Contains("text \"2/21\"", s[1]);
            // Losing the retried level keeps those two stars in the file.
            Assert.Equal(new[] { "2 true", "0 true" }, PauseAndEndTests.Levels(folder).Take(2));
        }

        [Fact]
        public void StarsAreSavedOnlyWhenBetter()
        {
            // Three stars already on the first level; the win here earns two.
            var xml = Saved(new[] { 3, 0, 0, 0, 0, 0, 0 });
            var s = Play(0, 0, Won, "press B", "wait 1000", "screen"); // two stars
            Assert.Contains("text \"3/21\"", s[0]);
            // The file is unchanged, so nothing was written.
            Assert.Equal(xml, File.ReadAllText(SaveFile("campaign_data.xml")));
            // No backup either, as no save took place.
            Assert.False(File.Exists(SaveFile("campaign_backup.xml")));
        }

        [Fact]
        public void PaidAWorldsLastLevelOpensTheNextWorldAndTheWorldSelectAndTheLastWorldsTheEndingComic()
        {
            Paid = true;
            // Six castle levels at 3 stars; winning the seventh should open the village.
            Saved(new[] { 3, 3, 3, 3, 3, 3, 0 });
            var castle = Play(0, 6, Won, "press A", "wait 1000", "screen");
            // The last World element, the village, is saved as open.
            Assert.Equal("true", (string)XElement.Load(SaveFile("campaign_data.xml")).Descendants("World").Last().Attribute("unlocked"));
            // The castle is full and two of the village's three levels are won; winning its third,
            // index 2, completes the last world.
            Saved(new[] { 3, 3, 3, 3, 3, 3, 3 }, new[] { 3, 3, 0 });
            var village = Play(1, 2, Won, "press A", "wait 1000", "screen", "press A", "wait 2500", "screen");
            Assert.Contains("WorldSelectSection", castle[0]);
            Assert.Contains("ButtonWorldvillage", castle[0]);
            Assert.Contains("ComicSection", village[0]);
            // Next after the last world shows the ending comic, and A afterwards returns to world
            // select.
            Assert.Contains("texture Comic/6_1", village[0]);
            Assert.Contains("WorldSelectSection", village[1]);
        }

        /// <summary>
        /// The stage of the game now running in this process.
        /// </summary>
        static Stage Stage => CampaignPersistentGameData.Instance.CurrentGame.Stage;
        /// <summary>
        /// Every victim is set dead, then the stage's own end check finds the level won.
        /// </summary>
        static readonly Action Won = () => { foreach (var v in Stage.Entities.OfType<Victim>()) v.State = NPCState.Dead; Stage.CheckEndLevel(); };
        /// <summary>
        /// The same win, but with the player flagged as detected first, which leaves one star in
        /// the test that uses it.
        /// </summary>
        static readonly Action WonSeen = () => { Stage.SetPlayerDetected(); Won(); };
        /// <summary>
        /// Ends the stage with the victims alive: a loss.
        /// </summary>
        static readonly Action Lost = () => Stage.FinishStage();

        /// <summary>Title and Start (to world select), then level <paramref name="level"/> of world <paramref name="world"/> (from 0) opened; the end comes, its dialog's buttons show, and the rest is played.</summary>
        string[] Play(int world, int level, Action end, params object[] rest)
        {
            // Sets up the level as the level select does and asks for the loading section next; it
            // runs inside the game's own read of its next command.
            Action open = () =>
            {
                var persistent = CampaignPersistentGameData.Instance;
                persistent.InitGameParameters();
                persistent.GameParameters.Level = WorldDefinitionManager.GetWorld(world).Levels[level];
                persistent.PrepareNextRound();
                BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.LoadStageSection;
            };
            // Title and Start to world select, the level opened, the end brought about, then 3500
            // ms for the dialog's stars and buttons, as timed in the dialog test; rest follows.
            return Here(new object[] { "wait 1500", "press A", "wait 1500", "press A", "wait 500", open, "wait 500", end, "wait 3500" }.Concat(rest));
        }

        string[] Here(IEnumerable<object> script)
        {
            // The console streams and the store, kept so that they can be restored whatever
            // happens.
            var (input, output, error, store) = (Console.In, Console.Out, Console.Error, PlatformInterface.Instance);
            var (screens, errors) = (new StringWriter(), new StringWriter());
            // The game reads its commands from standard input, so the script replaces it; screens
            // go to one writer and errors to another.
            Console.SetIn(new Script(script));
            Console.SetOut(screens);
            Console.SetError(errors);
            try
            {
                XNAGame xnaGame = new SimpleXNAGame(1280, 720, true, true, true, false, false);
                XBLIGPlatformInterface.Init(xnaGame);
                // PaidStore must go in after the platform's Init, which installs the platform's
                // own store.
                if (Paid) PlatformInterface.Instance = new PaidStore();
                Engine.SetGUIWidth(1280);
                // Storage at this test's folder, where Saved wrote the save.
                XNAStorageManager.Init(folder);
                // Runs the game here until it stops; the screens are read only afterwards.
                xnaGame.Run(new ChibiDraculaGame());
            }
            finally
            {
                // Restored even when the game throws, so tests in the collection don't inherit
                // this game's store, game manager or console.
                PlatformInterface.Instance = store;
                GameManager.Clear();
                Console.SetIn(input);
                Console.SetOut(output);
                Console.SetError(error);
            }
            // Nothing may be written to standard error during the run.
            Assert.Equal("", errors.ToString());
            // Splits the output before each line made of a number, a space and one word, which
            // begins each printed screen; [1..] drops whatever came before the first.
            return System.Text.RegularExpressions.Regex.Split(screens.ToString(), @"(?m)^(?=\d+ \w+$)")[1..];
        }

        /// <summary>Standard input that hands out the commands, running the actions among them on the way.</summary>
        sealed class Script : TextReader
        {
            readonly Queue<object> items;
            public Script(IEnumerable<object> items) { this.items = new Queue<object>(items); }
            /// <summary>
            /// Returns the next string after running any actions queued before it, and null once
            /// the queue is empty, as at the end of input.
            /// </summary>
            public override string ReadLine()
            {
                while (items.Count > 0)
                    if (items.Dequeue() is var item && item is Action action) action(); else return (string)item;
                return null;
            }
        }
    }
}
