/*
 * Builds the extras menu: a titled layout with a button group for settings, credits and other
 * games, plus on-screen hints for confirm and back. Buttons change screens through
 * BaseGame.Instance, either by section id or by assigning a new section object. Cancel from either
 * the group or the layout returns to the main screen. MainLoop sets the player's presence before
 * running the base loop.
 */
using ChibiDracula.Scenes;
using Quasar.Input;
using Quasar.Global;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.Render;
using ChibiDracula.Template;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.Language;


using Quasar.GameUtils;

namespace ChibiDracula.Sections
{
    /// <summary>
    /// Extras section.
    /// </summary>
    class ExtrasSection : GUISection
    {
        /// <summary>
        /// Inits the extras section.
        /// </summary>
        public ExtrasSection() : 
            base(BaseGame.GameSectionExtras, 
                 new Layout("",
                 LanguageManager.Texts["EXTRAS_TITLE"], 
                 ExtendedGameTemplate.Template))
        {
            Group group;
            ButtonInstructions instructions;

            group = new Group(Layout);
            group.SetId("MainMenuGroup");

            Layout.AddButton(group, "Settings", "SETTINGS_CAPS".Translate(),
                             (Button b, PlayerIndex p) =>
                             {
                                 // Switches by id, whereas the other two buttons build a new
                                 // section object on each press.
                                 BaseGame.Instance.NextGameSectionId = BaseGame.GameSectionSettings;
                             });
            Layout.AddButton(group, "Credits",
                                 "CREDITS_CAPS".Translate(), 
                                 (Button b, PlayerIndex p) =>
                                 {
                                    // Passes this section's Id to the credits section.
                                    BaseGame.Instance.NextGameSection =
                                        new CreditsSection(Id, ExtendedGameTemplate.Template);
                                 });
            Layout.AddButton(group, "OtherGames",
                                 "OTHER_GAMES_CAPS".Translate(),
                                 (Button b, PlayerIndex p) =>
                                 {
                                     BaseGame.Instance.NextGameSection =
                                         new Quasar.GameUtils.OtherGames.OtherGamesSection(Id, "Ninja Showdown");
                                 });

            // The layout below gets the same cancel handler, so cancel from either one leads to
            // the main screen.
            group.OnCancel += (g, p) => 
            { 
                Back();
                return true;
            };

            Layout.AddControl(group);

            instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Ok, 
                                         "OK".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, 
                                         "BACK".Translate());

            Layout.AddControl(instructions);

            Layout.OnCancel += (l, p) =>
                               {
                                   Back();
                                   return true;
                               };
        }

        /// <summary>
        /// Both cancel handlers route here.
        /// </summary>
        private void Back()
        {
            BaseGame.Instance.GoToMainScreen();
        }

        public override void MainLoop()
        {
            // Set on every pass of the loop, not once on entry.
            Player.SetPresence(GamerPresenceMode.LookingAtExtrasSection);
            base.MainLoop();
        }
    }
}
