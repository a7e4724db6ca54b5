/*
 * Sets up the game's host class. It loads the game config, registers the extended GUI template,
 * and maps a few section ids to the game's own sections, leaving the rest to the base game. It
 * preloads asset folders before the base preload and updates persistent game data ahead of each
 * base main loop. It decides which states count as menus and when a player may sign in during
 * play, and lazily builds one shared antialiasing render pass.
 */
#region Using Statements

using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Microsoft.Xna.Framework;
using ChibiDracula.Sections;
using ChibiDracula.Template;
using Quasar.Render;
using Quasar.Render.Passes;
using Quasar.Global;

#endregion



namespace ChibiDracula
{
	class ChibiDraculaGame : BaseGame
	{
	    /// <summary>
	    /// Backing field for AntialiasPass; it is static, so a single pass is shared by every
	    /// instance.
	    /// </summary>
	    private static RenderPass2D aaPass;

		public ChibiDraculaGame()
			: base(true)
		{

		}

		public override void LoadConfig()
		{
			ChibiDraculaConfig.LoadConfig();
		}

		public override void InitGame()
		{
		    base.InitGame();
		}

	    public override void MainLoop()
	    {
            // Persistent data is updated first, before the base loop runs; nothing happens while
            // no persistent data exists.
            if (GameManager.PersistentData != null) GameManager.PersistentData.Update();
            base.MainLoop();
	    }

	    protected override void LoadTemplate()
		{
			TemplateManager.Templates.AddTemplate(ExtendedGameTemplate.Template, new ExtendedGameTemplate());
		}

		protected override void LoadSection(GameSection section, bool initSection)
		{
			base.LoadSection(section, initSection);
		}

		protected override bool IsSignInSafe(PlayerIndex playerIndex, int state)
		{
		    // During campaign or loading, sign-in is allowed only for a player outside the current
		    // setup. With no setup, the null-conditional yields null and ?? turns it into false,
		    // so sign-in is refused.
		    if (state == BaseGame.GameSectionCampaign || state == BaseGame.GameSectionLoading)
		    {
			    var setup = GameManager.CurrentSetup;
                return !setup?.PlayerIndices.Contains(playerIndex) ?? false;
		    }
		    return true;
		}

		protected override bool IsMenuState(int state)
		{
			// The listed states, including the raw state 2, report false; every other state counts
			// as a menu.
			switch (state)
			{
				case 2:
				case BaseGame.GameSectionCampaign:
				case BaseGame.GameSectionLoading:
				case ExtendedGameState.Comic:
					return false;
                default:
                    return true;
			}
		}

		public override GameSection GetSection(int sectionId)
		{
			switch (sectionId)
			{
				case GameSectionLogo:
					return new LogoSection();
				case StartSection:
					return new MainMenuSection();
				case GameSectionLoading:
					return new LoadingSection();
                case GameSectionSettings:
			        return new SettingsSection();
                case GameSectionExtras:
			        return new ExtrasSection();
			}
            // Ids not handled above fall through to the base game's section lookup.
            return base.GetSection(sectionId);
		}

	    protected override void PreloadThings()
	    {
            // Folders are preloaded in this order, all before the base class's own preloading.
            preloadAssetDir("Shaders/");
            preloadAssetDir("Textures/GUI/", true);
            preloadAssetDir("Fonts/");
            preloadAssetDir("Textures/");
            preloadAssetDir("Particles/");
            preloadAssetDir("Textures/HUD/", true);
            preloadAssetDir("Textures/Particles/");
            preloadAssetDir("Sounds/", false, false);
            preloadAssetDir("Textures/Credits/");
            preloadAssetDir("Textures/OtherGames/");

            base.PreloadThings();
	    }


	    public static RenderPass2D AntialiasPass
	    {
	        get
	        {
	            // Built on first access with the back buffer size of that moment; later size
	            // changes do not rebuild it.
	            if (aaPass == null)
	            {
	                aaPass = new AntialiasRenderPass(Engine.BackBufferSize, 4);
	            }
	            return aaPass;
	        }
	    }

	    #region Disposable

		public override void Dispose()
		{
			base.Dispose();
		}


		#endregion

	}
}
