/*
 * Shows the end-of-level modal, picking a win or lose layout from the stage result, and reports
 * which of Back, Retry or Next the player chose. GameEndedDialog builds hidden, disabled buttons
 * from that layout. CreateElement returns a GameEndedDialogItem, which loads the same layout to
 * draw the background, player icon and earned stars. The item then runs a coroutine that animates
 * them and calls EnableButtons at the end. A click or menu input stores the result and hides the
 * modal, and FinishDialog hands the stored result to OnClose subscribers.
 */
using System;
using System.Collections;
using ChibiDracula.Logic.Mode.Campaign;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Coroutine;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GameUtils.MiGUI.Definition.Decorations;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Elements;
using Quasar.Global;
using Quasar.Input;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Textures;

namespace ChibiDracula.Template.Controls
{
    internal class GameEndedDialog : Container, IAutoTemplate, IModalDialog
    {
        public enum GameEndResult
        {
            Back,
            Retry,
            Next
        }

        private ClickButton retry;
        private ClickButton back;
        private ClickButton next;
        private ClickButton gamepadButtonRetry;
        private ClickButton gamepadButtonBack;
        private ClickButton gamepadButtonNext;
        /// <summary>
        /// Defaults to Back, the enum's first value, so FinishDialog reports Back if no choice was
        /// made.
        /// </summary>
        private GameEndResult result;

        private Logic.Stage.Stage stage;

        public Logic.Stage.Stage Stage
        {
            get { return stage; }
        }

        public GameEndedDialog(Quasar.GUI.Layout layout, Logic.Stage.Stage stage)
            : base(layout)
        {
            this.stage = stage;
            // The Background element's position and size become the dialog's own bounds, so
            // buttons are placed relative to the same layout.
            var mainLayout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/" + (stage.WonLevel ? "GameWinDialog" : "GameLoseDialog"),
                                         Engine.GUISize);
            var bgLyt = mainLayout.FindChildren("Background", true).GetData();
            Position = bgLyt.position;
            Size = bgLyt.size;

            // The explicit cast throws if the layout element isn't an AtlasImage. The element Id
            // is passed as the button's atlas tile. The button starts hidden and disabled until
            // the intro animation ends.
            var bckLyt = (AtlasImage) mainLayout.FindChildren("ButtonBack", true);
            back = new ClickButton(bckLyt.GetData(), layout) {
                Parameters = {{"AtlasImage", bckLyt.Id}},
                Visible = false,
                Enabled = false
            };
            back.OnClick += OnBackButton;
            AddControl(back);

            var rtyLyt = (AtlasImage) mainLayout.FindChildren("ButtonRetry", true);
            retry = new ClickButton(rtyLyt.GetData(), layout) {
                Parameters = {{"AtlasImage", rtyLyt.Id}},
                Visible = false,
                Enabled = false
            };
            retry.OnClick += OnRetryButton;
            AddControl(retry);

            // On a lost stage, next and gamepadButtonNext stay null, so every later access to them
            // is guarded by WonLevel.
            if (stage.WonLevel)
            {
                var nxtLyt = (AtlasImage) mainLayout.FindChildren("ButtonNext", true);
                next = new ClickButton(nxtLyt.GetData(), layout) {
                    Parameters = {{"AtlasImage", nxtLyt.Id}},
                    Visible = false,
                    Enabled = false
                };
                next.OnClick += OnNextButton;
                AddControl(next);
            }

            //Gamepad
            var gpdBckLyt = mainLayout.FindChildren("GamepadBack", true);
            var gpdRtyLyt = mainLayout.FindChildren("GamepadRetry", true);

            // The gamepad buttons get no OnClick handler and are never enabled here. They only
            // show which pad button maps to each action, with input handled in Update.
            gamepadButtonBack = new ClickButton(gpdBckLyt.GetData(), layout) {
                Parameters = {{"AtlasImage", "GamepadButtonB"}},
                Visible = false
            };
            AddControl(gamepadButtonBack);

            gamepadButtonRetry = new ClickButton(gpdRtyLyt.GetData(), layout) {
                Parameters = {{"AtlasImage", "GamepadButtonX"}},
                Visible = false
            };
            AddControl(gamepadButtonRetry);

            if (stage.WonLevel)
            {
                var gpdNxtLyt = mainLayout.FindChildren("GamepadNext", true);
                gamepadButtonNext = new ClickButton(gpdNxtLyt.GetData(), layout) {
                    Parameters = {{"AtlasImage", "GamepadButtonA"}},
                    Visible = false
                };
                AddControl(gamepadButtonNext);
            }

        }

        void OnBackButton(ClickButton group, int mouseButton)
        {
            Back();
        }

        /// <summary>
        /// Called by GameEndedDialogItem as the last step of its star animation, which unlocks both
        /// clicks and the gamepad shortcuts in Update.
        /// </summary>
        public void EnableButtons()
        {
            retry.Enabled = true;
            retry.Visible = true;
            back.Enabled = true;
            back.Visible = true;
            if (stage.WonLevel)
            {
                next.Enabled = true;
                next.Visible = true;
            }
            gamepadButtonBack.Visible = true;
            gamepadButtonRetry.Visible = true;
            if (stage.WonLevel)
            {
                gamepadButtonNext.Visible = true;
            }
        }

        /// <summary>
        /// Back, Retry and Next differ only in the result they store before closing the modal. That
        /// stored value is what FinishDialog later reports.
        /// </summary>
        void Back()
        {
            result = GameEndResult.Back;
            Layout.HideModal();
        }

        void OnRetryButton(ClickButton group, int mouseButton)
        {
            Retry();
        }

        void Retry()
        {
            result = GameEndResult.Retry;
            Layout.HideModal();
        }

        void OnNextButton(ClickButton group, int mouseButton)
        {
            Next();
        }

        void Next()
        {
            result = GameEndResult.Next;
            Layout.HideModal();
        }

        public event Action<GameEndResult> OnClose;

        /// <summary>
        /// The null check lets the dialog close without error when nothing subscribed to OnClose.
        /// </summary>
        public void FinishDialog()
        {
            if (OnClose != null)
                OnClose(result);
        }

        public Element CreateElement()
        {
            return new GameEndedDialogItem(this);
        }

        /// <summary>
        /// back.Enabled serves as the gate for all three inputs, because it only turns true in
        /// EnableButtons. If several inputs fire in one frame, the later call overwrites result, so
        /// Back beats Retry and Retry beats Next.
        /// </summary>
        public override void Update()
        {
            if (back.Enabled && InputManager.MenuInteract())
                Next();
            if (back.Enabled && InputManager.MenuSecondary())
                Retry();
            if (back.Enabled && InputManager.MenuCancel())
                Back();
            base.Update();
        }
    }

    internal class GameEndedDialogItem : ContainerItem
    {
        /// <summary>
        /// Drives ShowStars. It advances only when DoUpdate runs, so the animation is paced by the
        /// GUI update loop.
        /// </summary>
        private readonly CoroutineDispatcher dispatcher;
        private readonly RenderItem playerIcon;
        private GameEndedDialog dialog;
        private readonly ParticleSystem confetti, starDust;
        private readonly RenderItem[] stars = new RenderItem[3];
        private SoundManager sMan;

        public GameEndedDialogItem(GameEndedDialog dialog) : base(dialog)
        {
            // Reloads the same layout the dialog used, so both classes agree on element names and
            // positions.
            var mainLayout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/" + (dialog.Stage.WonLevel ? "GameWinDialog" : "GameLoseDialog"),
                                         Engine.GUISize);

            // The four star sounds are registered only when the level was won.
            sMan = new SoundManager();
            if (dialog.Stage.WonLevel)
            {
                sMan.AddSound("StarStab1");
                sMan.AddSound("StarStab2");
                sMan.AddSound("StarStab3");
                sMan.AddSound("StarStabEnd");
            }
            sMan.AddSound(dialog.Stage.WonLevel ? "PlayerWin" : "PlayerLost");

            var bg = (Image)mainLayout.FindChildren("Background", true);

            this.dialog = dialog;
            var bgMsh = new Sized2DRectangleMesh(bg.GetData(), TextureManager.Textures[bg.ContentPath]);
            addMesh(bgMsh);
            var ap = (AtlasImage)mainLayout.FindChildren("Player", true);
            var game = CampaignPersistentGameData.Instance.CurrentGame;

            // The player icon and star tiles come from the "GUI" atlas, and the icon is placed at
            // the Player element's position.
            var avatarAtl = AtlasManager.Atlas["GUI"];
            playerIcon = new RenderItem(new Sized2DRectangleMesh(avatarAtl, ap.Id));
            playerIcon.Transform.Translation = ap.GetData().position.ToVector3();
            addChild(playerIcon);

            // Positions are filled only when the layout contains a StarLayout element.
            var starLayouts = new Layout2D[3];
            if (mainLayout.FindChildren("StarLayout",true) != null)
            {
                starLayouts[0] = mainLayout.FindChildren("StarVictory", true).GetData();
                starLayouts[1] = mainLayout.FindChildren("StarCoins", true).GetData();
                starLayouts[2] = mainLayout.FindChildren("StarStealth", true).GetData();
            }
            // Only earned stars get a RenderItem, and unearned slots stay null. For example, with
            // VictoryStar and StealthStar true but CoinsStar false, stars[1] stays null and only
            // two stars are drawn.
            for (int i = 0; i < starLayouts.Length; i++)
            {
                string starTile = null;
                switch (i)
                {
                    case 0:
                        starTile = game.VictoryStar ? "StarVictory" : null;
                        break;
                    case 1:
                        starTile = game.CoinsStar ? "StarCoins" : null;
                        break;
                    case 2:
                        starTile = game.StealthStar ? "StarStealth" : null;
                        break;
                }
                if (starTile != null)
                {
                    var msh = new Sized2DRectangleMesh(avatarAtl, starTile);
                    msh.Size = starLayouts[i].size;
                    stars[i] = new RenderItem(msh);
                    stars[i].Transform.Translation = starLayouts[i].position.ToVector3();
                    addChild(stars[i]);
                }
            }
            // Both particle systems are attached now but emit nothing until ShowStars bursts them.
            confetti = ParticleSystem.Load("Confetti");
            addChild(confetti);
            starDust = ParticleSystem.Load("StarHUDBig");
            addChild(starDust);
            dispatcher = new CoroutineDispatcher();
            // Starting the coroutine here means it begins on the item's first DoUpdate, not
            // immediately.
            dispatcher.Start(ShowStars());
        }

        /// <summary>
        /// Clearing sMan after disposing keeps a second Dispose call from disposing it again.
        /// </summary>
        public override void Dispose()
        {
            if (sMan != null)
            {
                sMan.Dispose();
                sMan = null;
            }
            base.Dispose();
        }

        protected override void DoUpdate()
        {
            dispatcher.Update();
            base.DoUpdate();
        }

        /// <summary>
        /// Hides stars and the icon first so they can fade in. Then it scales the whole dialog up,
        /// reveals each earned star, bursts confetti if all three were earned, plays sounds, pops
        /// the icon in and finally enables the buttons.
        /// </summary>
        IEnumerable ShowStars()
        {
            foreach (var r in stars)
            {
                if (r != null)
                    r.Alpha = 0;
            }
            playerIcon.Alpha = 0;
            // Scales the whole item from 0 to 1 with a cubic ease-out, then pauses for 250 before
            // the stars appear.
            yield return Coroutines.TweenValue(GameMath.Tween.TweenType.CubicEaseOut, 0, 1, 0.25f, v => Transform.Scale = new Vector3(v));
            yield return Coroutines.WaitTime(250);

            // Starts at 3 and loses one per missing star, so confetti fires only when every star
            // was earned. With two stars earned it ends at 2 and no confetti fires.
            var stillShowing = 3;
            for (int i = 0; i < stars.Length; i++)
            {
                if (stars[i] == null)
                {
                    stillShowing--;
                    continue;
                }
                // Star dust bursts at the star's position as it appears.
                starDust.Burst(stars[i].Transform.Translation);
                // Picks the sound by slot, not by count: the coins star in slot 1 plays
                // "StarStab2" even when the victory star is missing.
                sMan.Play("StarStab" +GameMath.IntToString(i + 1));
                // The lambda captures the loop variable i. This works because the loop stays
                // suspended at this yield until the tween finishes, so i still points at the
                // current star for every tween step.
                yield return Coroutines.TweenValue(GameMath.Tween.TweenType.BackEaseOut, 0, 1, 0.5f,
                                                   v => {
                                                       stars[i].Alpha = v;
                                                       stars[i].Transform.Scale = new Vector3(v);
                                                   });
                yield return Coroutines.WaitTime(100);
            }
            // Confetti bursts at the player icon's position.
            if (stillShowing == 3)
                confetti.Burst(playerIcon.Transform.Translation);
            sMan.Play("StarStabEnd");
            sMan.Play(dialog.Stage.WonLevel ? "PlayerWin" : "PlayerLost");

            // The back-ease-out makes the icon overshoot slightly before settling at full size and
            // opacity.
            yield return Coroutines.TweenValue(GameMath.Tween.TweenType.BackEaseOut, 0, 1, 0.5f,
                                               v => {
                                                   playerIcon.Alpha = v;
                                                   playerIcon.Transform.Scale = new Vector3(v);
                                               });

            // Enabling the buttons last keeps both clicks and shortcuts locked until the whole
            // reveal has played.
            dialog.EnableButtons();
        }
    }
}
