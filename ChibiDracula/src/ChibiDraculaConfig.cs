/*
 * Holds the game's persisted settings as one shared instance backed by config.xml, with a single
 * general section registered in the constructor. Static properties map on/off switches for
 * vibration, sound and music onto that section's values. SaveConfig and LoadConfig pass straight
 * through to the base file's Save and Load.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quasar;
using Quasar.Global;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Game;
using Quasar.ContentPipeline;
using Quasar.GUI;
using ChibiDracula.Sections;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Config;
using ChibiDracula.Template;
#endregion
namespace ChibiDracula
{
    //--------------------------------------------------------------------------------------------------------------------
    class ChibiDraculaConfig : ConfigFile
    {
        /// <summary>
        /// Volume written when music is switched on; MusicEnabled reads any volume above 0 as on.
        /// </summary>
        const float MAX_MUSIC_VOL = 0.6f;

        private static ChibiDraculaConfig instance = new ChibiDraculaConfig();

        GeneralConfigSection generalConfig;

        public ChibiDraculaConfig()
            : base("config.xml", "Config")
        {

            generalConfig = new GeneralConfigSection(1, MAX_MUSIC_VOL);

            AddItem(generalConfig);
        }

        public static ChibiDraculaConfig Instance
        {
            get { return instance; }
        }
        public static bool VibrationEnabled
        {
            get { return instance.generalConfig.VibrationEnabled; }
            set { instance.generalConfig.VibrationEnabled = value; }
        }
        public static bool SoundEnabled
        {
            // Only a volume of exactly 1 reads as enabled, so a stored value such as 0.5 reports
            // false; the setter writes only 1 or 0.
            get { return instance.generalConfig.SoundVolume == 1; }
            set { instance.generalConfig.SoundVolume = value ? 1 : 0; }
        }
        public static bool MusicEnabled
        {
            get { return instance.generalConfig.MusicVolume > 0; }
            set { instance.generalConfig.MusicVolume = value ? MAX_MUSIC_VOL : 0; }
        }
        public static void SaveConfig()
        {
            instance.Save();
        }
        public static void LoadConfig()
        {
            instance.Load();
        }

    }
    //--------------------------------------------------------------------------------------------------------------------
}
