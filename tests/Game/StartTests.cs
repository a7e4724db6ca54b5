/*
 * Drives the game through scripted commands and checks the title screen, its exit dialog and the
 * move to the main menu. `Play` runs the commands in order: `wait` advances time, `press` sends a
 * button, and each `screen` adds one capture to `Screens`. `Errors` holds whatever went wrong
 * during the run.
 */
using Xunit;

namespace Tests.Game
{
    public class StartTests
    {
        [Fact]
        public void EmptyInputStartsAndEndsCleanly()
        {
            // A run with no commands must still end with empty error text, not null.
            var run = new GameRun().Play();
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void TitleScreenFadesInAndShowsPressStart()
        {
            var screens = new GameRun().Play("wait 1500", "screen").Screens;
            // After waiting 1500, the capture begins with 1499 and then the section name.
            Assert.StartsWith("1499 LogoSection", screens[0]);
            Assert.Contains("text \"Press START\"", screens[0]);
        }

        [Fact]
        public void AOnTitleScreenLandsOnMainMenu()
        {
            var run = new GameRun().Play("wait 1500", "press A", "wait 1500", "screen");
            var menu = run.Screens[0];
            Assert.Contains("MainMenuSection", menu);
            // The "> " prefix marks the selected button, so Start is the one selected on arrival.
            Assert.Contains("> Button Start \"Start\"", menu);
            Assert.Contains("Button Credits \"Credits\"", menu);
            Assert.Contains("atlas GUI tile ButtonSound", menu);
            Assert.Contains("atlas GUI tile ButtonMusic", menu);
        }

        [Fact]
        public void AWhileTheTitleFadesInIsIgnored()
        {
            // An A pressed before the fade-in ends is dropped, so the title is still showing after
            // the wait.
            var screens = new GameRun().Play("press A", "wait 1500", "screen").Screens;
            Assert.Contains("LogoSection", screens[0]);
        }

        [Fact]
        public void BAsksToExitAndAEndsTheRun()
        {
            var run = new GameRun().Play("wait 1500", "press B", "wait 500", "screen", "press A", "wait 500", "screen");
            // Only one capture is made because A in the dialog ends the run, so the second
            // `screen` command adds nothing.
            Assert.Single(run.Screens);
            Assert.Contains("Dialog \"Exit\" \"Do you really want to exit the game?\"", run.Screens[0]);
            Assert.Equal("", run.Errors);
        }

        [Fact]
        public void BInTheExitQuestionStaysOnTheTitleScreen()
        {
            // The second B dismisses the dialog, and the A that follows then acts as on the title
            // and reaches the main menu.
            var run = new GameRun().Play("wait 1500", "press B", "wait 500", "press B", "wait 500", "screen", "press A", "wait 1500", "screen");
            Assert.DoesNotContain("Dialog \"Exit\"", run.Screens[0]);
            Assert.Contains("LogoSection", run.Screens[0]);
            Assert.Contains("MainMenuSection", run.Screens[1]);
        }
    }
}
