/*
 * Entry point. It creates a 1280 x 720 XNA game, initialises the platform interface and the GUI
 * width, and sets up save storage under a fixed container name. It then runs the game; this setup
 * comes before Run so the game starts with platform and storage in place.
 */
using Quasar;
using Quasar.Global;
using Quasar.ContentPipeline;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Animation;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Quasar.GameUtils;
using Quasar.GameUtils.Game;
using ChibiDracula.Scenes;
using Quasar.Input;
using Quasar.GameUtils.MiGUI.Definition;
using ChibiDracula.Logic;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using ChibiDracula.Logic.Mode.Campaign;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.GameUtils.Storage;

namespace ChibiDracula
{
    static class Program
    {
        static void Main(string[] args)
        {
            XNAGame xnaGame;
            xnaGame = new SimpleXNAGame(1280, 720, true, true, true, false, false);
            XBLIGPlatformInterface.Init(xnaGame);
            // The GUI width is the same 1280 used for the window width.
            Engine.SetGUIWidth(1280);

            XNAStorageManager.Init("ChibiDraculaSave");

            xnaGame.Run(new ChibiDraculaGame());
        }
    }
}
