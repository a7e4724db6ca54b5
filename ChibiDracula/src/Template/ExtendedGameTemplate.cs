/*
 * Customises the GUI template for this game. The constructor sets HUD margins and pattern sizes,
 * pooled menu sounds, dialog title colours and fonts, and registers the "MainMenuGroup" group
 * configuration. The factory overrides map control types to the game's own element classes and
 * fall back to the base template for anything unmatched. Layout titles are added to every layout
 * except the main menu.
 */
using Quasar;
using Quasar.GUI;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Items;
using Quasar.GameUtils.MiGUI;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GUI.Elements;
using Quasar.GUI.Controls;
using Quasar.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Quasar.Textures;
using ChibiDracula.Template.Controls;
using Quasar.Audios;

namespace ChibiDracula.Template
{
    class ExtendedGameTemplate : GameTemplate
    {
        public static string Template = "Game";

        public ExtendedGameTemplate() :
            base()
        {
            // All four HUD margins are set to 128 in one chained assignment.
            HUDRectangleMargins[0] =
            HUDRectangleMargins[1] =
            HUDRectangleMargins[2] =
            HUDRectangleMargins[3] = 128f;
            // Only the first two pattern-size entries are set, both to 160.
            HUDRectanglePatternSize[0] =
            HUDRectanglePatternSize[1] = 160f;

            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            // The selector sound is given a count of 5; the other three menu sounds get 3.
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 5);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);

            // Colours are given as 0–255 RGB channels; the disabled title colour is a darker shade
            // of the same hue.
            DialogTitleColor = GameMath.RGBToVector(86, 233, 210);
            DialogTitleColorDisabled = GameMath.RGBToVector(36, 147, 130);

            standardFont = "Standard_xbox";
            titleFont = "Title";

            GroupConfiguration gconfig = new GroupConfiguration();
            gconfig.Loop = true;
            gconfig.NavigateMode = GroupNavigateMode.Both;
            // With the 1280 GUI width set at startup, the group sits 332.8 units across and each
            // control is 384 wide and 80 tall. The negative Y lifts the group by 5% of the GUI
            // height.
            gconfig.Position = new Vector2(Engine.GUIWidth * 0.26f, -Engine.GUIHeight * 0.05f);
            gconfig.Margin = 0;
            gconfig.HorizontalMode = GroupHorizontalLayoutMode.Expand;
            gconfig.ControlSize = new Vector2(Engine.GUIWidth * 0.3f, 80f);
            // CreateGroupControl matches this same id string, so renaming one requires renaming
            // the other.
            GroupConfigurationManager.Config.AddConfig("MainMenuGroup", gconfig);
        }

        public override GroupControlElement CreateGroupControl(GroupControl control, Quasar.GUI.Controls.Group group)
        {
            if (group.Id == "MainMenuGroup")
            {
                // Only buttons in the main-menu group get MenuButtonItem; other control types
                // there fall through to the base factory.
                switch (control.ControlType)
                {
                    case "Button":
                        return new MenuButtonItem(control as Button);
                }
            }
            return base.CreateGroupControl(control, group);
        }

        protected override Element DoCreateControl(Control control)
        {
            switch (control.ControlType)
            {
                // GUI
                case "Container":
                    return new ContainerItem(control as Container);
                case "PauseDialog":
                    return new PauseDialogItem(control as PauseDialog);
                case "CreditsDialog":
                    return new CreditsDialogItem(control as CreditsDialog);
                case "AdvancedDialog":
                    return new DialogItem(control as AdvancedDialog);
                case "Dialog":
                    // A plain Dialog is rewrapped as an AdvancedDialog with a null fourth
                    // argument, so the same DialogItem renders both kinds.
                    var di = control as Dialog;
                    return new DialogItem(new AdvancedDialog(di.Title, di.Text, di.Options, null, di.Layout));
                case "TutorialDialog":
                    return new TutorialDialogItem(control as TutorialDialog);
                case "ClickButton":
                    var cb = control as ClickButton;
                    // A button with non-empty text gets the text variant; a null or empty text
                    // gives the image-only item.
                    if (!string.IsNullOrEmpty(cb.Text))
                    {
                        return new TextClickButtonItem(cb);
                    }
                    else
                    {
                        return new ClickButtonItem(cb);
                    }
            }
            return base.DoCreateControl(control);
        }

        protected override void CreateElement(Quasar.GUI.Layout layout, LayoutElement element)
        {
            // An empty title adds nothing. The base CreateElement is not called from here, so this
            // check decides every layout title.
            if (layout.Id != "MainMenu" && layout.Title.Length > 0)
            {
                element.addChild(new ExtendedLayoutTitle(layout));
            }
        }
    }
}
