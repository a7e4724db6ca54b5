/*
 * Runs the main menu. It builds the Start and Credits buttons, an OK instruction and a
 * MainMenuControl whose actions route to the same handlers, and cancel asks before exiting.
 * Starting goes through CheckStorage, which requires a signed-in player and a ready storage device
 * before WorldSelect sets up the campaign and picks the next section. Each MainLoop also polls
 * page-previous and page-next inputs to toggle sound and music, and a third input to buy.
 */
using ChibiDracula.Logic.Mode.Campaign;
using ChibiDracula.Scenes;
using ChibiDracula.Template;
using ChibiDracula.Template.Controls;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;

namespace ChibiDracula.Sections;

internal class MainMenuSection : GUISection
{
    		private MainMenuScene mainMenuScene;

		private MainMenuControl mainMenuControl;

		public MainMenuSection()
			: base(BaseGame.GameSectionMainMenu, new Layout("MainMenu", "", ExtendedGameTemplate.Template))
		{
			// Input index state is cleared here, and WorldSelect later sets it to the player who
			// starts.
			InputManager.ClearIndices();
			InputManager.ClearForcedPlayerIndex();
			Group group = new Group(base.Layout);
			group.SetId("MainMenuGroup");
			base.Layout.AddButton(group, "Start", "START".Translate(), OnPlayGame);
			base.Layout.AddButton(group, "Credits", "CREDITS".Translate(), OnCreditsClick);
			base.Layout.AddControl(group);
			ButtonInstructions instructions = new ButtonInstructions(base.Layout);
			instructions.AddInstructions(InputManager.MenuInputCodes.Ok, "OK".Translate());
			base.Layout.AddControl(instructions);
			mainMenuControl = new MainMenuControl(base.Layout);
			mainMenuControl.OnInteraction += mmc_OnInteraction;
			base.Layout.AddControl(mainMenuControl);
			base.Layout.OnCancel += delegate(Layout l, PlayerIndex p)
			{
				PromptExit(p);
				return true;
			};
		}

		private void mmc_OnInteraction(MainMenuControl.MainMenuActions obj, PlayerIndex playerIndex)
		{
			switch (obj)
			{
			case MainMenuControl.MainMenuActions.StartGame:
				CheckStorage(null, playerIndex);
				break;
			case MainMenuControl.MainMenuActions.Sound:
				SoundClick();
				break;
			case MainMenuControl.MainMenuActions.Music:
				MusicClick();
				break;
			case MainMenuControl.MainMenuActions.Credits:
				CreditsDialog();
				break;
			}
		}

		public override void InitSection()
		{
			GameManager.Clear();
			base.InitSection();
		}

		protected override void initScenes()
		{
			base.initScenes();
			mainMenuScene = new MainMenuScene();
			AddScene(mainMenuScene, false);
		}

		protected override void initRenderProcesses()
		{
			base.initRenderProcesses();
			// Uses mainMenuScene, which initScenes creates, and inserts it first among the main
			// pass sources.
			mainRenderPass.insertSource(0, mainMenuScene);
		}

		private void PromptExit(PlayerIndex whoPressed)
		{
			base.Layout.ShowModal(new AdvancedDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.OkCancel, OnExitDialog, base.Layout));
		}

		private void OnPlayGame(Button button, PlayerIndex playerIndex)
		{
			CheckStorage(null, playerIndex);
		}

		private void OnExitDialog(DialogResult result, PlayerIndex whoPressed)
		{
			if (result == DialogResult.Ok)
			{
				BaseGame.Instance.FinishGame();
			}
		}

		private void CreditsDialog()
		{
			CreditsDialog cd = new CreditsDialog(base.Layout);
			cd.OnInteraction += delegate
			{
				base.Layout.HideModal();
			};
			base.Layout.ShowModal(cd);
		}

		private void OnCreditsClick(Button button, PlayerIndex whoPressed)
		{
			CreditsDialog();
		}

		/// <summary>
		/// Each failed check ends the chain. An unsigned player only gets the sign-in prompt and
		/// must press Start again, while a missing device is asked for and resumes through
		/// OnStorageSelected.
		/// </summary>
		private void CheckStorage(Button button, PlayerIndex whoPressed)
		{
			if (!Quasar.GameUtils.Player.Player.IsSignedIn(whoPressed))
			{
				PlatformInterface.Instance.ShowSignIn(1, online: false);
			}
			else if (!StorageManager.Instance.PlayerStorageDeviceReady(whoPressed))
			{
				StorageManager.Instance.AskForStorageDevice(whoPressed, OnStorageSelected);
			}
			else
			{
				WorldSelect(whoPressed);
			}
		}

		private void SoundClick()
		{
			// Toggles between mute and full: any nonzero volume becomes 0 and 0 becomes 1. The
			// setting is then saved and the icons are refreshed.
			Audio.SoundVolume = ((Audio.SoundVolume != 0f) ? 0 : 1);
			ChibiDraculaConfig.SaveConfig();
			mainMenuControl.UpdateIcons();
		}

		private void MusicClick()
		{
			Audio.MusicVolume = ((Audio.MusicVolume != 0f) ? 0 : 1);
			BaseGame.Instance.Jukebox.UpdateVolume();
			ChibiDraculaConfig.SaveConfig();
			mainMenuControl.UpdateIcons();
		}

		/// <summary>
		/// The purchase prompt opens only when no dialog is shown, but the icons are refreshed
		/// either way.
		/// </summary>
		private void Buy(PlayerIndex whoPressed)
		{
			if (!base.Layout.IsDialogShown)
			{
				PlatformInterface.Instance.TryBuy(whoPressed, base.Layout);
			}
			mainMenuControl.UpdateIcons();
		}

		private void WorldSelect(PlayerIndex whoPressed)
		{
			InputManager.SetIndex(whoPressed);
			CampaignGameSetup setup = new CampaignGameSetup(whoPressed);
			GameManager.SetSetup(setup);
			GameManager.StartGame();
			// Players with at least one medal go straight to world select. Otherwise comic 1 plays
			// first, and its callback moves on to world select.
			if (GameManager.PersistentData is CampaignPersistentGameData campaignPersistentGameData && campaignPersistentGameData.CampaignUnlockData.TotalMedals > 0)
			{
				BaseGame.Instance.NextGameSection = new WorldSelectSection();
			}
			else
			{
				BaseGame.Instance.NextGameSection = new ComicSection(1, delegate
				{
					BaseGame.Instance.NextGameSection = new WorldSelectSection();
				});
			}
		}

		private void OnStorageSelected(IStorageDevice sd, PlayerIndex playerIndex)
		{
			// A null or disconnected device shows a warning. Choosing OK asks again only if the
			// device is still not ready, and Cancel leaves the player on the menu.
			if (sd == null || !sd.IsConnected)
			{
				base.Layout.ShowDialog("WARNING".Translate(), "STORAGE_DEVICE_MANDATORY".Translate(), DialogOptions.OkCancel, OnStorageWarningConfirm);
			}
			else
			{
				WorldSelect(playerIndex);
			}
		}

		private void OnStorageWarningConfirm(DialogResult dr, PlayerIndex whoPressed)
		{
			if (dr == DialogResult.Ok && !StorageManager.Instance.PlayerStorageDeviceReady(whoPressed))
			{
				StorageManager.Instance.AskForStorageDevice(whoPressed, OnStorageSelected);
			}
		}

		public override void MainLoop()
		{
			Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.AtTheMenus);
			// index starts at player one and is passed by reference to each input query, and Buy
			// receives whatever value it holds afterwards.
			PlayerIndex index = PlayerIndex.One;
			if (InputManager.MenuPrevPage(ref index))
			{
				SoundClick();
			}
			if (InputManager.MenuNextPage(ref index))
			{
				MusicClick();
			}
			if (InputManager.MenuTerciary(ref index))
			{
				Buy(index);
			}
			mainMenuControl.UpdateBuyIcons();
			base.MainLoop();
		}
}
