/*
 * Builds the main menu overlay from the "GuiLayouts/MainMenu" layout. It holds sound and music
 * toggle buttons, gamepad hint icons and, in trial mode only, shop buttons. Button clicks and the
 * menu-interact input become MainMenuActions raised through OnInteraction together with a player
 * index. The owner handles them and calls UpdateIcons or UpdateBuyIcons to refresh the images
 * afterwards.
 */
using System;
using Quasar.GUI;

namespace ChibiDracula.Template.Controls
{
    class MainMenuControl : Quasar.GUI.Controls.Container 
    {
        public enum MainMenuActions
        {
            StartGame,
            Credits,
            Sound,
            Music
        }
        
        /// <summary>
        /// Subscribers receive the chosen action and the player who caused it; the sound and music
        /// buttons always report player one.
        /// </summary>
        public event Action<MainMenuActions,Microsoft.Xna.Framework.PlayerIndex> OnInteraction;
        private Quasar.GUI.Controls.ClickButton cbSound;
        private Quasar.GUI.Controls.ClickButton cbMusic;
        /// <summary>
        /// Created only in trial mode and left null otherwise, which UpdateBuyIcons checks.
        /// </summary>
        private Quasar.GUI.Controls.ClickButton cbBuy;
        private Quasar.GUI.Controls.ClickButton cbGamepadBuy;
        
        public MainMenuControl(Quasar.GUI.Layout layout) : base(new Quasar.Global.Layout2D( Quasar.Global.Engine.GUISize ), layout) 
        {
            var l = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/MainMenu", Quasar.Global.Engine.GUISize);
            
            cbSound = new Quasar.GUI.Controls.ClickButton(l.FindChildren("SoundButton",true).GetData(),Layout);
            // The initial icon follows the saved config flag, while UpdateIcons later reads the
            // live audio volumes instead.
            cbSound.SetParameter("AtlasImage", ChibiDraculaConfig.SoundEnabled ? "ButtonSound" : "ButtonSoundOff");
            cbSound.OnClick += (Quasar.GUI.Controls.ClickButton c, int i) =>
            {
                if(OnInteraction != null)
                {
                    OnInteraction(MainMenuActions.Sound, Microsoft.Xna.Framework.PlayerIndex.One);
                }
            };
            AddControl(cbSound);
            
            cbMusic = new Quasar.GUI.Controls.ClickButton(l.FindChildren("MusicButton",true).GetData(),Layout);
            cbMusic.SetParameter("AtlasImage", ChibiDraculaConfig.MusicEnabled ? "ButtonMusic" : "ButtonMusicOff");
            cbMusic.OnClick += (Quasar.GUI.Controls.ClickButton c, int i) =>
            {
                if(OnInteraction != null)
                {
                    OnInteraction(MainMenuActions.Music, Microsoft.Xna.Framework.PlayerIndex.One);
                }
            };
            AddControl(cbMusic);
            
            // The shop buttons exist only if the game starts in trial mode, and no click handler
            // is attached to them here.
            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                cbBuy = new Quasar.GUI.Controls.ClickButton(l.FindChildren("BuyButton", true).GetData(), Layout);
                cbBuy.SetParameter("AtlasImage", "ButtonShop");
                AddControl(cbBuy);

                cbGamepadBuy = new Quasar.GUI.Controls.ClickButton(l.FindChildren("GamepadBuy", true).GetData(), Layout);
                cbGamepadBuy.SetParameter("AtlasImage", "GamepadButtonY");
                AddControl(cbGamepadBuy);
            }
            
            // Hint images for the shoulder buttons next to sound and music; they get no click
            // handlers.
            var gmp = new Quasar.GUI.Controls.ClickButton(l.FindChildren("GamepadSound", true).GetData(), Layout);
            gmp.SetParameter("AtlasImage", "GamepadButtonLB");
            AddControl(gmp);
            
            gmp = new Quasar.GUI.Controls.ClickButton(l.FindChildren("GamepadMusic", true).GetData(), Layout);
            gmp.SetParameter("AtlasImage", "GamepadButtonRB");
            AddControl(gmp);
            
        }
        
        public void UpdateIcons()
        {
            // A volume of exactly zero counts as off.
            cbSound.SetParameter("AtlasImage", Quasar.Audio.SoundVolume != 0 ? "ButtonSound" : "ButtonSoundOff");
            cbMusic.SetParameter("AtlasImage", Quasar.Audio.MusicVolume != 0 ? "ButtonMusic" : "ButtonMusicOff");
        }

        public void UpdateBuyIcons()
        {
            // Both buttons are null outside trial mode; once created they are hidden when the
            // trial ends rather than removed.
            if (cbBuy != null && cbGamepadBuy != null)
            {
                cbBuy.Visible = Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial;
                cbGamepadBuy.Visible = Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial;
            }
        }
        
        public override void Update ()
        {
 	        // Starting value for the ref argument; MenuInteract may replace it with the player
 	        // whose input was detected, and that player is passed with StartGame.
 	        var pl = Microsoft.Xna.Framework.PlayerIndex.One;
            if(Quasar.Input.InputManager.MenuInteract(ref pl))
            {
                if(OnInteraction != null)
                {
                    OnInteraction(MainMenuActions.StartGame, pl);
                }
            }
            // The base update runs after the input check, including on the frame the start action
            // fires.
            base.Update();
        }
    }
}
