// Runs the game as its user does: the built program, an input script on standard input, a fresh
// home folder (so the save folder under the local application data starts empty).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests.Game
{
    sealed class GameRun
    {
        public readonly string Home = Directory.CreateTempSubdirectory("chibi").FullName;

        public string SaveFolder => Path.Combine(Home, ".local", "share", "ChibiDraculaSave");

        /// <summary>Puts a file in the save folder before the run, as earlier play would have left it.</summary>
        public GameRun WithSave(string file, string contents)
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, file), contents);
            return this;
        }

        /// <summary>A hand-written campaign_data.xml: the best stars per level of the castle and, when given, of the
        /// village (then open); a level is open when the one before has stars and the world's stars reach its need.</summary>
        public static string CampaignSave(int[] castle, int[] village = null)
        {
            XElement World(int[] stars, bool open) => new XElement("World", new XAttribute("unlocked", open ? "true" : "false"),
                stars.Select((n, i) => new XElement("Level", new XAttribute("stars", n),
                    new XAttribute("unlocked", i == 0 || stars[i - 1] > 0 && stars.Sum() >= i + i / 2 ? "true" : "false"))));
            return new XElement("Unlock", new XElement("Worlds", World(castle, true), World(village ?? new int[3], village != null))).ToString();
        }

        string gameFolder = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("ChibiDracula", "bin"));

        /// <summary>Plays a copy of the built game whose TileMaps/<paramref name="level"/>.tmx is the given map.</summary>
        public GameRun WithMap(string level, string map)
        {
            var copy = Path.Combine(Home, "game");
            foreach (var file in Directory.GetFiles(gameFolder, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(copy, Path.GetRelativePath(gameFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            File.Copy(map, Path.Combine(copy, "Content", "TileMaps", level + ".tmx"), true);
            gameFolder = copy;
            return this;
        }

        public string Output { get; private set; }
        public string Errors { get; private set; }

        public GameRun Play(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(gameFolder, "ChibiDracula.dll"))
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
