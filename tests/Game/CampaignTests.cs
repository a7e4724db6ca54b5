// The campaign: comics, world and level select, loading a level, progress saved.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Scenes;
using ChibiDracula.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Storage;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Drives the built game through scripted pad input and checks its printed screens and save
    /// files for the campaign's comics, world select, level select, level loading and saved
    /// progress, while CampaignRuleTests checks the unlock and store rules directly on the game's
    /// classes in this process. Each end-to-end test puts the title-and-Start steps before its own
    /// commands and reads Screens in the order of its screen commands, with GameRun.CampaignSave
    /// setting any starting progress. The in-process tests point storage at a new temp folder each
    /// time, and those that start the game manager clear it afterwards.
    /// </summary>
    public class CampaignTests
    {
        // Title screen, then Start on the main menu.
        static readonly string[] Start = { "wait 1500", "press A", "wait 1500", "press A" };

        /// <summary>
        /// Puts the test's commands after the title-and-Start steps and runs them all in one fresh
        /// game process; the returned run holds that process's output and errors.
        /// </summary>
        static GameRun Play(GameRun run, params string[] commands) => run.Play(Start.Concat(commands).ToArray());

        [Fact]
        public void ComicPagesFadeInOneAfterAnotherAndASkipsToTheEnd()
        {
            // The waits add up from the press of Start: screens are taken at 1000 ms, at 4300 ms,
            // just after the A press, and 2500 ms later, once the comic has handed over to world
            // select.
            var run = Play(new GameRun(), "wait 1000", "screen", "wait 3300", "screen", "press A", "wait 100", "screen", "wait 2500", "screen");
            var s = run.Screens;
            Assert.Contains("ComicSection", s[0]);
            // An alpha suffix marks a page still fading in: the first page is mid-fade at 1000 ms
            // and the second has not begun.
            Assert.Matches(@"texture Comic/1_1 alpha 0\.\d+", s[0]);
            Assert.DoesNotContain("Comic/1_2", s[0]);
            // A line that ends right after the texture name, with no alpha, is a page fully shown.
            Assert.Contains("texture Comic/1_1\n", s[1]);
            Assert.Matches(@"texture Comic/1_2 alpha 0\.\d+", s[1]);
            Assert.DoesNotContain("Comic/1_3", s[1]);
            // A skips the fades: 100 ms after it, the third page is already fully shown.
            Assert.Contains("texture Comic/1_3\n", s[2]);
            Assert.Contains("WorldSelectSection", s[3]);
            // Errors is the game's standard error, which must stay empty for the whole run.
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void WorldSelectOpensTheWorldComicFirstThenItsLevelsXShowsTheIntroAndBLeaves()
        {
            // The first A skips the intro comic, whose end leads to world select; A on the castle
            // opens its comic, A again goes on to the level select, B returns to world select, X
            // replays the intro, and after it B leaves to the main menu.
            var run = Play(new GameRun(), "wait 1000", "press A", "wait 2500", "screen", "press A", "wait 500", "screen",
                "press A", "wait 2500", "screen", "press B", "wait 500", "press X", "wait 500", "screen",
                "press A", "wait 2500", "press B", "wait 500", "screen");
            var s = run.Screens;
            // The castle's button is at (-300, -150), and an animated item is at (-300, -30) on
            // the same x.
            Assert.Contains("WorldItem (-300, -150)\n  atlas GUI tile ButtonWorldcastle", s[0]);
            Assert.Contains("SpriteAnimationItem (-300, -30)", s[0]);
            Assert.Contains("texture Comic/BG2", s[1]);
            Assert.Contains("LevelSelectSection", s[2]);
            Assert.Contains("text \"The Castle\"", s[2]);
            // BG1 rather than BG2 tells the intro comic apart from the castle's.
            Assert.Contains("texture Comic/BG1", s[3]);
            Assert.Contains("MainMenuSection", s[4]);
        }

        [Fact]
        public void LevelSelectShowsStarsAndNeedsMovesAlongThePathRefusesALockedLevelAndShowsTheWorldComic()
        {
            // The save gives the first three levels one star each, 3 in the world, so by the rule
            // in CampaignSave the fourth level needs 3 + 3 / 2 = 4 stars and stays locked.
            var run = Play(new GameRun().WithSave("campaign_data.xml", GameRun.CampaignSave(new[] { 1, 1, 1, 0, 0, 0, 0 })),
                "wait 500", "press A", "wait 500", "screen",
                "press Right", "wait 300", "press Up", "wait 300", "press Right", "wait 300", "press A", "wait 300", "screen",
                "press A", "wait 300", "press X", "wait 500", "screen", "press A", "wait 2500", "screen", "press B", "wait 500", "screen");
            var s = run.Screens;
            // With progress saved, A on world select reaches the level select without the world
            // comic; the third level is open with one of its three stars lit.
            Assert.Contains("LevelItem (-250, 0)\n  atlas GUI tile MapBaseOn\n  atlas GUI tile CoffinOpen\n  atlas GUI tile StarOn\n  atlas GUI tile StarOff\n  atlas GUI tile StarOff\n", s[0]);
            // The locked fourth level prints its need, 4, under its coffin.
            Assert.Contains("LevelItem (0, 0)\n  atlas GUI tile MapBaseOff\n  atlas GUI tile CoffinLocked\n  RenderItem (-4, 71)\n    text \"4\"", s[0]);
            Assert.DoesNotContain("LevelItem (250, 0)", s[0]);
            // 3/21 is the stars won out of seven castle levels at three stars each.
            Assert.Contains("text \"3/21\"", s[0]);
            // The cursor reaches the fourth level only by Right, Up, Right along the path, and A
            // on it opens this refusal.
            Assert.Contains("text \"Level not available\"\n    text \"You need 4 stars to play this level.\"", s[1]);
            // A closes the refusal, and X replays the castle's comic.
            Assert.Contains("texture Comic/BG2", s[2]);
            // Back at the level select, the marker is at (0, 150): the locked level's place (0, 0)
            // shifted by 150 in y, the same offset the other tests show for other levels.
            Assert.Contains("SpriteAnimationItem (0, 150)", s[3]);
            Assert.Contains("WorldSelectSection", s[4]);
        }

        [Fact]
        public void AnUnlockedLevelLoadsAndItsStagePlays()
        {
            // One star on the first level: A from world select reaches the level select, and a
            // second A starts a level, which the screen 100 ms later shows as a stage.
            var run = Play(new GameRun().WithSave("campaign_data.xml", GameRun.CampaignSave(new[] { 1, 0, 0, 0, 0, 0, 0 })),
                "wait 500", "press A", "wait 500", "press A", "wait 100", "screen", "stick 1 0 500", "screen");
            var s = run.Screens;
            // Single fails unless exactly one player line is printed.
            string Player(string screen) => screen.Split('\n').Single(l => l.StartsWith("PlayerItem"));
            Assert.Contains("StageSection", s[0]);
            // Holding the stick right for half a second must change the printed player position.
            Assert.NotEqual(Player(s[0]), Player(s[1]));
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void ProgressIsReadAtStartAndSavedWithThePreviousFileAsBackup()
        {
            // Seven castle levels with 3 + 1 + 1 = 5 stars; the village is written locked, with no
            // stars.
            var handWritten = GameRun.CampaignSave(new[] { 3, 1, 1, 0, 0, 0, 0 });
            // Going to the level select and backing out twice is enough for the game to write its
            // save.
            var run = Play(new GameRun().WithSave("campaign_data.xml", handWritten), "wait 500", "press A", "wait 500", "press B", "wait 500", "press B", "wait 500");
            // The file read at start is kept unchanged as the backup.
            Assert.Equal(handWritten, File.ReadAllText(Path.Combine(run.SaveFolder, "campaign_backup.xml")));
            var saved = XElement.Load(Path.Combine(run.SaveFolder, "campaign_data.xml"));
            // A save_date attribute, absent from the hand-written file, shows the game rewrote it.
            Assert.NotNull(saved.Attribute("save_date"));
            // Ten levels in document order: the seven castle levels with their stars kept, then
            // the three village levels at zero.
            Assert.Equal(new[] { "3", "1", "1", "0", "0", "0", "0", "0", "0", "0" }, saved.Descendants("Level").Select(l => (string)l.Attribute("stars")));
            // A second run in the same home folder reads the rewritten save back: 5 of 21 stars.
            Assert.Contains("text \"5/21\"", Play(run, "wait 500", "press A", "wait 500", "screen").Screens[0]);
        }

        [Fact]
        public void ABrokenSaveIsReplacedByTheBackup()
        {
            // The data file breaks off mid-element, so it can't be parsed; the backup holds two
            // stars on the first level.
            var run = new GameRun().WithSave("campaign_backup.xml", GameRun.CampaignSave(new[] { 2, 0, 0, 0, 0, 0, 0 })).WithSave("campaign_data.xml", "<Unlock><Worlds>");
            // 2/21 shows that the backup's progress was loaded instead.
            Assert.Contains("text \"2/21\"", Play(run, "wait 500", "press A", "wait 500", "screen").Screens[0]);
        }

        [Fact]
        public void TheTrialShowsOnlyTheFirstWorldAndEndsAfterTheSixthLevel()
        {
            // The save gives 13 castle stars and an open village of three empty levels; the
            // seventh level, which needs 6 + 6 / 2 = 9 stars with the sixth won, is written as
            // open.
            var run = Play(new GameRun().WithSave("campaign_data.xml", GameRun.CampaignSave(new[] { 2, 2, 2, 2, 2, 2, 1 }, new int[3])),
                "wait 500", "screen", "press A", "wait 500",
                "press Right", "wait 300", "press Up", "wait 300", "press Right", "wait 300", "press Right", "wait 300", "press Up", "wait 300", "press Right", "wait 300",
                "press A", "wait 300", "screen", "press A", "wait 300", "screen", "press A", "wait 300", "press B", "wait 300", "screen");
            var s = run.Screens;
            // The save opens the village, yet the trial shows only one world button.
            Assert.Single(s[0].Split('\n'), l => l.StartsWith("WorldItem"));
            // Six moves along the path reach the seventh level at (500, 200), drawn locked despite
            // the save, and A on it shows the trial notice.
            Assert.Contains("LevelItem (500, 200)\n  atlas GUI tile MapBaseOff\n  atlas GUI tile CoffinLocked", s[1]);
            Assert.Contains("text \"Trial ended\"", s[1]);
            // A closes the notice and leaves the level select in place.
            Assert.DoesNotContain("Trial ended", s[2]);
            Assert.Contains("LevelSelectSection", s[2]);
            // After another A, B still leaves the level select showing and free of the notice.
            Assert.DoesNotContain("Trial ended", s[3]);
            Assert.Contains("LevelSelectSection", s[3]);
        }
    }

    /// <summary>
    /// Disabling parallelisation makes the classes marked with this collection run one after
    /// another, so one test's changes to the shared statics can't reach into another test.
    /// </summary>
    [CollectionDefinition("Campaign statics", DisableParallelization = true)]
    public class CampaignStatics { }

    /// <summary>The rules, on the game's own classes in this process (the game mode, store and storage are shared statics).</summary>
    [Collection("Campaign statics")]
    public class CampaignRuleTests
    {
        /// <summary>
        /// Points storage at a new, empty temp folder before the unlock data is built, so each call
        /// starts with no saved progress.
        /// </summary>
        static CampaignUnlockData Fresh()
        {
            XNAStorageManager.Init(Path.Combine(Path.GetTempPath(), "campaign-rules-" + Guid.NewGuid()));
            return new CampaignUnlockData(PlayerIndex.One);
        }

        /// <summary>
        /// Whether a level of a world, both counted from 0, is open.
        /// </summary>
        static bool Open(CampaignUnlockData data, int world, int level) => data.GetWorldData(world).GetLevelData(level).Unlocked;

        [Fact]
        public void ALevelOpensAfterThePreviousOneWithEnoughStars()
        {
            var data = Fresh();
            // On fresh data only the first level is open.
            Assert.True(Open(data, 0, 0));
            Assert.False(Open(data, 0, 1));
            // LevelCompleted takes the world, the level and the stars; one star on the first level
            // is enough to open the second.
            data.LevelCompleted(0, 0, 1);
            Assert.True(Open(data, 0, 1));
            data.LevelCompleted(0, 1, 1);
            Assert.False(Open(data, 0, 2)); // 2 stars of the 3 it needs
            // Raising the first level from 1 to 3 stars lifts the world total to 4.
            data.LevelCompleted(0, 0, 3);
            Assert.True(Open(data, 0, 2));
            Assert.False(Open(data, 0, 3)); // enough stars (4 of 4), but level 2 not completed
        }

        [Fact]
        public void BestStarsAreKept()
        {
            var data = Fresh();
            // LevelCompleted returns true only when the stars beat the level's best: 2 over none
            // is a gain, and neither a later 1 nor an equal 2 is.
            Assert.True(data.LevelCompleted(0, 0, 2));
            Assert.False(data.LevelCompleted(0, 0, 1));
            Assert.False(data.LevelCompleted(0, 0, 2));
            Assert.Equal(2, data.GetWorldData(0).GetLevelData(0).BestStars);
            // TotalMedals counts best stars, not every completion: 2, not 2 + 1 + 2.
            Assert.Equal(2, data.TotalMedals);
        }

        [Fact]
        public void AWorldOpensAfterTheLastLevelOfTheOneBefore()
        {
            var data = Fresh();
            // Three stars on each of six levels, 18 in all, still leave the castle's last level
            // unplayed.
            for (int i = 0; i < 6; i++) data.LevelCompleted(0, i, 3);
            Assert.False(data.GetWorldData(1).Unlocked);
            // Completing the seventh level, even with one star, is what opens the second world.
            data.LevelCompleted(0, 6, 1);
            Assert.True(data.GetWorldData(1).Unlocked);
        }

        [Fact]
        public void OnlyAPaidGameShowsTheWorldsPastTheFirst()
        {
            // The store is a shared static, kept here and put back in finally.
            var store = PlatformInterface.Instance;
            try
            {
                XNAStorageManager.Init(Path.Combine(Path.GetTempPath(), "campaign-rules-" + Guid.NewGuid()));
                GameManager.SetSetup(new CampaignGameSetup(PlayerIndex.One));
                GameManager.StartGame();
                // One star on each of the seven castle levels opens the village in the running
                // game's unlock data.
                for (int i = 0; i < 7; i++) CampaignPersistentGameData.Instance.CampaignUnlockData.LevelCompleted(0, i, 1);
                // Builds a world select scene and counts the world buttons its description lists.
                int Worlds() { var lines = new System.Collections.Generic.List<string>(); new WorldSelectScene().Describe(lines); return lines.Count(l => l.StartsWith("WorldItem")); }
                PlatformInterface.Instance = new PaidStore();
                Assert.Equal(2, Worlds());
                // Initialising the platform with no game replaces the paid store with the
                // platform's own, which reports a trial, and the village button disappears.
                Quasar.GameUtils.XBLIG.Game.XBLIGPlatformInterface.Init(null);
                Assert.Equal(1, Worlds());
            }
            finally
            {
                PlatformInterface.Instance = store;
                // Clears the game the setup started, so later tests in the collection don't start
                // with it.
                GameManager.Clear();
            }
        }

        [Fact]
        public void ALevelThatFailsToLoadRaisesLoadError()
        {
            try
            {
                // Fresh storage and a started campaign game give
                // CampaignPersistentGameData.Instance its parameters.
                XNAStorageManager.Init(Path.Combine(Path.GetTempPath(), "campaign-rules-" + Guid.NewGuid()));
                GameManager.SetSetup(new CampaignGameSetup(PlayerIndex.One));
                GameManager.StartGame();
                var persistent = CampaignPersistentGameData.Instance;
                persistent.InitGameParameters();
                persistent.GameParameters.Level = new LevelDefinition(WorldDefinitionManager.GetWorld(0), 98, 0); // TileMaps/1_99: none
                persistent.PrepareNextRound();
                // A loader on a bare layout, driven by hand rather than by the game loop.
                var loader = new StageLoader(new Quasar.GUI.Layout("", "", "none"));
                Exception error = null;
                bool finished = false;
                loader.LoadError += ex => error = ex;
                loader.LoadFinished += () => finished = true;
                // One Update after startLoading is enough for the read of the absent map to fail
                // and be reported.
                loader.startLoading();
                loader.Update();
                // The failure arrives through LoadError as an IOException or a subclass of it.
                Assert.IsAssignableFrom<IOException>(error);
                Assert.False(finished);
                // The load must have left the Loading state rather than stay in it.
                Assert.NotEqual(Quasar.GameUtils.Template.Controls.ELoadState.Loading, loader.LoadState);
            }
            finally { GameManager.Clear(); }
        }
    }
}
