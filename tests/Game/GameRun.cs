// Runs the game as its user does: the built program, an input script on standard input, a fresh
// home folder (so the save folder under the local application data starts empty).
using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Game
{
    sealed class GameRun
    {
        public readonly string Home = Directory.CreateTempSubdirectory("chibi").FullName;

        public string SaveFolder => Path.Combine(Home, ".local", "share", "ChibiDraculaSave");

        public string Output { get; private set; }
        public string Errors { get; private set; }

        public GameRun Play(params string[] commands)
        {
            var dir = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("002_ChibiDracula", "bin"));
            var info = new ProcessStartInfo("dotnet", Path.Combine(dir, "ChibiDracula.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.Environment["HOME"] = Home;
            info.Environment.Remove("XDG_DATA_HOME");
            using var game = Process.Start(info);
            var errors = game.StandardError.ReadToEndAsync();
            game.StandardInput.Write(string.Join("\n", commands) + "\n");
            game.StandardInput.Close();
            Output = game.StandardOutput.ReadToEnd();
            Errors = errors.Result;
            game.WaitForExit();
            return this;
        }

        /// <summary>What each `screen` command printed, in order.</summary>
        public string[] Screens => System.Text.RegularExpressions.Regex.Split(Output, @"(?m)^(?=\d+ \w+$)")[1..];
    }
}
