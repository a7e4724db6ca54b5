// The main menu, settings and extras.
using System.IO;
using System.Linq;
using ChibiDracula.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Drives the built game from the main menu through its buttons and settings, checking the
    /// printed screens and the config.xml written to the save folder, while MenuStoreTests checks
    /// the buy icons on the menu control in this process. Each MenuTests test puts its presses
    /// after the title steps that end on the main menu. A second Play on the same run reuses its
    /// home folder, so what the first run saved is read back. Volumes move in 10 % steps and are
    /// saved as fractions, 80 % as 0.8.
    /// </summary>
    public class MenuTests
    {
        // Title screen, then the main menu.
        static readonly string[] Menu = { "wait 1500", "press A", "wait 1500" };

        /// <summary>
        /// Runs the title steps, then the test's commands, in one game process; Screens and Errors
        /// hold only this run's output.
        /// </summary>
        static GameRun Play(GameRun run, params string[] commands) => run.Play(Menu.Concat(commands).ToArray());

        /// <summary>
        /// Reads the config the game wrote into the run's save folder.
        /// </summary>
        static string Config(GameRun run) => File.ReadAllText(Path.Combine(run.SaveFolder, "config.xml"));

        [Fact]
        public void StartOpensTheIntroComicOnAFirstPlayAndWorldSelectOnceMedalsExist()
        {
            // With no save, Start opens the intro comic.
            Assert.Contains("ComicSection", Play(new GameRun(), "press A", "wait 500", "screen").Screens[0]);
            var run = new GameRun().WithSave("campaign_data.xml", GameRun.CampaignSave(new[] { 1, 0, 0, 0, 0, 0, 0 }));
            // One saved star is enough for Start to skip the comic and go to world select.
            Assert.Contains("WorldSelectSection", Play(run, "press A", "wait 500", "screen").Screens[0]);
        }

        [Fact]
        public void CreditsShowOverTheMenuAndAClosesThem()
        {
            // Down then A opens the credits; A again closes them.
            var s = Play(new GameRun(), "press Down", "press A", "wait 500", "screen", "press A", "wait 500", "screen").Screens;
            Assert.Contains("MainMenuSection", s[0]);
            // The credits open as a dialog nested under the main menu, not as a section of their
            // own.
            Assert.Contains("  CreditsDialog\n    ClickButton [ButtonBack]", s[0]);
            Assert.Contains("CreditsDialogItem", s[0]);
            Assert.Contains("MainMenuSection", s[1]);
            Assert.DoesNotContain("CreditsDialog", s[1]);
        }

        [Fact]
        public void LbAndRbToggleSoundAndMusicAndTheNextStartKeepsThem()
        {
            // LB turns sound off and RB turns music off, and the screen shows both without any
            // wait.
            var run = Play(new GameRun(), "press LB", "press RB", "screen");
            Assert.Contains("ClickButton [ButtonSoundOff]\n    ClickButton [ButtonMusicOff]", run.Screens[0]);
            Assert.Contains("SoundVolume=\"0\" MusicVolume=\"0\"", Config(run));
            // A second run in the same home folder; Play replaces Screens with that run's output,
            // so Screens[0] is the new run's first screen.
            Play(run, "screen");
            Assert.Contains("ClickButton [ButtonSoundOff]\n    ClickButton [ButtonMusicOff]", run.Screens[0]);
        }

        [Fact]
        public void BuyingLeavesTheGameATrialWithItsBuyIcons()
        {
            // Y asks to buy; afterwards the shop button and its Y icon still show, and no dialog
            // stays open.
            var run = Play(new GameRun(), "press Y", "wait 500", "screen");
            Assert.Contains("ClickButton [ButtonShop]\n    ClickButton [GamepadButtonY]", run.Screens[0]);
            Assert.DoesNotContain("Dialog", run.Screens[0]);
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void BAsksToExitAndAQuits()
        {
            var run = Play(new GameRun(), "press B", "wait 300", "screen", "press A", "wait 300", "screen");
            // Only one screen prints, because A on the prompt ends the game before the second
            // screen command is read.
            Assert.Single(run.Screens);
            Assert.Contains("AdvancedDialog", run.Screens[0]);
            Assert.Contains("text \"Exit\"\n    text \"Do you really want to exit the game?\"", run.Screens[0]);
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void BInTheExitPromptReturnsToAWorkingMenu()
        {
            // B opens the prompt and a second B closes it; A afterwards still works and opens the
            // intro comic, as on a first play.
            var s = Play(new GameRun(), "press B", "wait 300", "press B", "wait 300", "screen", "press A", "wait 500", "screen").Screens;
            Assert.Contains("MainMenuSection", s[0]);
            Assert.DoesNotContain("AdvancedDialog", s[0]);
            Assert.Contains("ComicSection", s[1]);
        }

        [Fact]
        public void SettingsChangeVolumesAndVibrationAndBSavesAndReturns()
        {
            // From full volume, two Lefts give audio 100 - 2 × 10 = 80 %, Down and five Lefts give
            // music 100 - 5 × 10 = 50 %, and Down and Right turn vibration off.
            var run = Play(new GameRun(), "section 14", "wait 500", "screen", "press Left", "press Left", "press Down",
                "press Left", "press Left", "press Left", "press Left", "press Left", "press Down", "press Right", "screen", "press B", "wait 500", "screen");
            var s = run.Screens;
            // A leading > marks the selector under the cursor.
            Assert.Contains("> Selector Audio \"AUDIO VOLUME\" < 100% >", s[0]);
            Assert.Contains("Selector Vibration \"VIBRATION\" < ON >", s[0]);
            Assert.Contains("Selector Audio \"AUDIO VOLUME\" < 80% >\n    Selector Music \"MUSIC VOLUME\" < 50% >\n    > Selector Vibration \"VIBRATION\" < OFF >", s[1]);
            Assert.Contains("MainMenuSection", s[2]);
            // B saves the settings on leaving, with the percentages written as fractions.
            Assert.Contains("<General SoundVolume=\"0.8\" MusicVolume=\"0.5\" VibrationEnabled=\"false\" />", Config(run));
        }

        [Fact]
        public void ASelectorHeldPastItsEndsStopsThereAndAOnItAppliesAndReturns()
        {
            // Holding Right at 100 % stays at 100 %; holding Left for 2.5 s runs the audio down to
            // 0 % and no further.
            var run = Play(new GameRun(), "section 14", "wait 500", "hold Right 1000", "screen", "hold Left 2500", "screen", "press A", "wait 500", "screen");
            var s = run.Screens;
            Assert.Contains("Selector Audio \"AUDIO VOLUME\" < 100% >", s[0]);
            Assert.Contains("Selector Audio \"AUDIO VOLUME\" < 0% >", s[1]);
            Assert.Contains("MainMenuSection", s[2]);
            // A on a selector applies the change as B does, saving 0 % as 0.
            Assert.Contains("SoundVolume=\"0\"", Config(run));
        }

        [Fact]
        public void ConfigIsReadAtStartAndSavedBackAsRead()
        {
            var run = new GameRun();
            Directory.CreateDirectory(run.SaveFolder);
            // A config with sound at half, music at a fifth and vibration off, laid out exactly as
            // the game is expected to write it back.
            var xml = "<Config>\n  <General SoundVolume=\"0.5\" MusicVolume=\"0.2\" VibrationEnabled=\"false\" />\n</Config>";
            File.WriteAllText(Path.Combine(run.SaveFolder, "config.xml"), xml);
            // section 14 opens the settings directly, and B leaves them, saving the config.
            Play(run, "screen", "section 14", "wait 500", "screen", "press B", "wait 500");
            Assert.Contains("ClickButton [ButtonSoundOff]\n    ClickButton [ButtonMusic]", run.Screens[0]);
            // The settings show the values read: 0.5 as 50 %, 0.2 as 20 %.
            Assert.Contains("< 50% >\n    Selector Music \"MUSIC VOLUME\" < 20% >\n    Selector Vibration \"VIBRATION\" < OFF >", run.Screens[1]);
            // The config written on leaving contains the text that was read, unchanged.
            Assert.Contains(xml, Config(run));
        }

        [Fact]
        public void ExtrasLeadToSettingsCreditsAndOtherGamesAndBackToTheMainScreen()
        {
            // section 15 opens the extras. Down and A go to the credits, then B back. Down twice
            // and A go to other games. B and A then open the settings, since the cursor is back on
            // the first button. Reopening the extras, B leaves to the main menu.
            var s = Play(new GameRun(), "section 15", "wait 500", "screen", "press Down", "press A", "wait 500", "screen",
                "press B", "wait 500", "press Down", "press Down", "press A", "wait 500", "screen", "press B", "wait 500",
                "press A", "wait 500", "screen", "section 15", "wait 500", "press B", "wait 500", "screen").Screens;
            Assert.Contains("> Button Settings \"SETTINGS\"\n    Button Credits \"CREDITS\"\n    Button OtherGames \"OTHER GAMES\"", s[0]);
            Assert.Contains("CreditsSection", s[1]);
            Assert.Contains("OtherGamesSection", s[2]);
            Assert.Contains("\"Ninja Showdown\"", s[2]);
            Assert.Contains("SettingsSection", s[3]);
            Assert.Contains("MainMenuSection", s[4]);
        }
    }

    /// <summary>The store's answer, on the game's own menu control in this process (the store is a shared static).</summary>
    [Collection("Campaign statics")]
    public class MenuStoreTests
    {
        [Fact]
        public void TheStoreStaysUnpaidSoTheBuyIconsStayUntilAPaidStoreHidesThem()
        {
            // The store is a shared static; the finally puts it back.
            var store = PlatformInterface.Instance;
            try
            {
                // Initialising the platform with no game installs the platform's own store, which
                // the test then asks to buy.
                Quasar.GameUtils.XBLIG.Game.XBLIGPlatformInterface.Init(null);
                var control = new MainMenuControl(new Quasar.GUI.Layout("MainMenu", "", "Test"));
                // TryBuy leaves the game a trial, as the assert after UpdateBuyIcons shows.
                PlatformInterface.Instance.TryBuy(PlayerIndex.One, control.Layout);
                control.UpdateBuyIcons();
                Assert.True(PlatformInterface.Instance.IsTrial);
                // The menu's third and fourth controls are the buy icons, and both stay visible
                // while the store reports a trial.
                Assert.All(control.Controls.Skip(2).Take(2), c => Assert.True(c.Visible));
                PlatformInterface.Instance = new PaidStore();
                control.UpdateBuyIcons();
                // With a paid store, the next UpdateBuyIcons hides both.
                Assert.All(control.Controls.Skip(2).Take(2), c => Assert.False(c.Visible));
            }
            finally
            {
                PlatformInterface.Instance = store;
            }
        }
    }
}
