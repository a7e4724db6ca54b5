/*
 * Builds the settings menu: sound volume, music volume and vibration selectors in one group, with
 * button hints beneath. Volume choices take effect as soon as they change. Choosing the vibration
 * "on" option only plays a test rumble. The vibration flag is written and the config saved in
 * Apply, which GoBack calls before returning to the main menu. Cancel on the group or on the
 * layout leads to GoBack, and so does an interaction on any of the three selectors.
 */
using ChibiDracula.Logic.Stage;
using ChibiDracula.Template;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using System;
using Quasar;
using Quasar.Language;

namespace ChibiDracula.Sections
{
    class SettingsSection : GUISection
    {
        private Selector audioSelector;
        private Selector musicSelector;
        private Selector vibrationSelector;

        /// <summary>
        /// The title comes straight from the LanguageManager.Texts lookup rather than from
        /// Translate().
        /// </summary>
        public SettingsSection () : base((int)GameSectionIds.Settings, new Layout("", LanguageManager.Texts["SETTINGS_TITLE"], ExtendedGameTemplate.Template))
        {
            

            Group group = new Group(Layout);
            group.SetId("MainMenuGroup");

            

            audioSelector = Layout.AddSelector(group, "Audio", "AUDIO_VOLUME".Translate(), false);
            musicSelector = Layout.AddSelector(group, "Music", "MUSIC_VOLUME_CAPS".Translate(), false);
            vibrationSelector = Layout.AddSelector(group, "Vibration", "VIBRATION_CAPS".Translate(), true);

            group.OnCancel += OnCancel;

            Layout.AddControl(group);

            // Runs after the selectors are created, because both fill methods add options and
            // handlers to them.
            FillVolumes();
            FillVibration();

            
            
            
            Layout.OnCancel += OnCancel;
            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.MenuOk, "OK".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.MenuBack, "BACK".Translate());
            
            Layout.AddControl(instructions);
        }

        private void OnGraphicsClick(Button arg1, PlayerIndex arg2)
        {
            Apply();
            BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.GraphicsSettings;
        }

       
        /// <summary>
        /// Option 1 means on and option 0 means off. The starting option mirrors
        /// ChibiDraculaConfig.VibrationEnabled, while Apply writes the choice to
        /// Gamepad.VibrationEnabled.
        /// </summary>
        private void FillVibration()
        {
            vibrationSelector.OnInteraction += OnCancel;
            vibrationSelector.OnChange += OnVibrationChange;
            vibrationSelector.addOption(0, LanguageManager.Texts["OFF"]);
            vibrationSelector.addOption(1, LanguageManager.Texts["ON"]);
            vibrationSelector.CurrentOption = ChibiDraculaConfig.VibrationEnabled ? 1 : 0;
        }

        /// <summary>
        /// Only switching to "on" gives feedback, and only when exactly one player index is
        /// registered. The rumble goes to that player's pad.
        /// </summary>
        private void OnVibrationChange(Selector selectorChanged, int selection, string value)
        {
            if(selection == 1)
            {
                if(InputManager.PlayerIndices.Count == 1)
                {
                    Gamepad.Instance(InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
                }
            }
        }
        /// <summary>
        /// Adds eleven options, 0 to 10, labelled in steps of ten percent; i = 7 gives the label
        /// "70%".
        /// </summary>
        private void FillVolumes()
        {
            audioSelector.OnInteraction += OnCancel;
            musicSelector.OnInteraction += OnCancel;
            for (int i = 0; i <= 10; i++)
            {
                audioSelector.addOption(i, (i * 10).ToString() + "%");
                musicSelector.addOption(i, (i * 10).ToString() + "%");
            }

            // A stored volume of 0.7 becomes Math.Round(7.0) = 7, which selects the "70%" option.
            // The change handlers are attached only after these starting values are set.
            audioSelector.CurrentOption = (int)Math.Round(Audio.SoundVolume * 10);
            musicSelector.CurrentOption = (int)Math.Round(Audio.MusicVolume * 10);

            audioSelector.OnChange += SetAudioVolume;
            musicSelector.OnChange += SetMusicVolume;

        }

        private void SetAudioVolume(Selector selectorChanged, int selection, string value)
        {
            // Maps the option back to a volume: option 7 gives 0.7f.
            Audio.SoundVolume = selection * 0.1f;
        }

        private void SetMusicVolume(Selector selectorChanged, int selection, string value)
        {
            Audio.MusicVolume = selection * 0.1f;
            // The jukebox is told to update so that music already playing picks up the new level.
            BaseGame.Instance.Jukebox.UpdateVolume();
        }

        /// <summary>
        /// Three overloads match the different handler signatures of the selectors, the group and
        /// the layout, and all three lead to GoBack.
        /// </summary>
        private void OnCancel(Button buttonPressed, PlayerIndex whoPressed)
        {
            GoBack();
        }

        private bool OnCancel(Group g, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        private bool OnCancel (Layout layout, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }
        private void Apply()
        {
            Gamepad.VibrationEnabled = vibrationSelector.CurrentOption == 1;
            ChibiDraculaConfig.SaveConfig();
        }
        /// <summary>
        /// Apply runs before the section switch, so the vibration flag is set and the config saved
        /// whenever the menu is left this way.
        /// </summary>
        private void GoBack()
        {
            Apply();
            BaseGame.Instance.NextGameSectionId = (int)GameSectionIds.MainMenu;
        }

        public override void MainLoop()
        {
            // Sets the lobby presence again on every frame while the menu is open.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.InLobby);
            base.MainLoop();
        }
    }
}
