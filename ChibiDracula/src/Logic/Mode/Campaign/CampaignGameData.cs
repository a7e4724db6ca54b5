/*
 * Tracks one campaign stage. It builds the stage parameters from the persistent data, hooks stage
 * and player events once the stage is loaded, and scores the result when the stage reports that
 * the game has finished. PrepareNextStage writes the parameters into the shared StageLoader
 * instance, the same one passed to the base class. FinishStage awards up to three stars (victory,
 * all coins, never detected), records and saves a newly completed level, then hands off to the
 * base flow. The player event handlers are empty hooks.
 */
using System;
using System.Linq;
using Quasar;
using Quasar.Scenes;
using Quasar.GameUtils.Logic.Mode;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage;

namespace ChibiDracula.Logic.Mode.Campaign
{
    /// --------------------------------------------------
    /// <summary>
    /// Game data for campaign.
    /// </summary>
    /// --------------------------------------------------
    class CampaignGameData : BaseGameData<CampaignPersistentGameData, Stage.Stage>
    {
        #region Variables
        // --------------------------------------------------
        /// <summary>
        /// We need this.
        /// </summary>
        // --------------------------------------------------
        protected CampaignPersistentGameData persistentData;

        // --------------------------------------------------
        /// <summary>
        /// Current stars.
        /// </summary>
        // --------------------------------------------------
        private int stars;
        /// <summary>
        /// Set by FinishStage; it is 0 before FinishStage runs and after a loss.
        /// </summary>
        public int Stars
        {
            get
            {
                return stars;
            }
        }

        /// <summary>
        /// Each flag matches one star counted in FinishStage.
        /// </summary>
        private bool victoryStar, stealthStar, coinsStar;
        public bool VictoryStar
        {
            get
            {
                return victoryStar;
            }
        }
        public bool StealthStar
        {
            get
            {
                return stealthStar;
            }
        }
        public bool CoinsStar
        {
            get
            {
                return coinsStar;
            }
        }

        /// <summary>
        /// One-based world and level numbers as text, set in DoLoadStage.
        /// </summary>
        private string numWorld, numLevel;
        #endregion

        #region Constructors
        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        // --------------------------------------------------
        public CampaignGameData(CampaignPersistentGameData persistentData)
            : base(persistentData, StageLoader.Instance)
        {
            // Keep
            this.persistentData = persistentData;
        }
        #endregion

        #region Stage Handling

        // --------------------------------------------------
        /// <summary>
        /// Prepare the next stage loader.
        /// </summary>
        // --------------------------------------------------
        public override void PrepareNextStage()
        {
            // The player index comes from the campaign setup and the level from GameParameters,
            // which is null until InitGameParameters has been called on the persistent data.
            StageParameters parameters = new StageParameters
            {
                PlayerIndex = persistentData.Setup.PlayerIndex,
                Level = persistentData.GameParameters.Level
            };

            // The same loader instance goes to the base constructor, so these parameters apply to
            // the next load.
            StageLoader.Instance.StageParameters = parameters;
        }

        // --------------------------------------------------
        /// <summary>
        /// Customize the load stage.
        /// </summary>
        // --------------------------------------------------
        protected override Stage.Stage DoLoadStage()
        {
            // The base loads the stage first; the handlers below are then attached to that new
            // stage and its player.
            var stage = base.DoLoadStage();

            // React on stage state change
            stage.OnGameFinished += stage_OnGameFinished;
            stage.OnShowImageMessage += stage_OnShowImageMessage;

            // Player mechanics
            stage.Player.OnHide += player_Hide;
            stage.Player.OnUnhide += player_UnHide;
            stage.Player.OnPowerUpPick += player_PowerUpPick;
            stage.Player.OnPowerUpActivate += player_PowerUpActivate;

            // Indices are zero-based, so world index 0 and level index 2 give "1" and "3".
            numWorld = (stage.Parameters.Level.World.Index + 1).ToString();
            numLevel = (stage.Parameters.Level.Index + 1).ToString();

            return stage;
        }

        // --------------------------------------------------
        /// <summary>
        /// When the player hides.
        /// </summary>
        /// <param name="hideout"></param>
        /// <param name="vector"></param>
        // --------------------------------------------------
        void player_Hide(Hideout hideout, Microsoft.Xna.Framework.Vector2 vector)
        {
        }

        // --------------------------------------------------
        /// <summary>
        /// When the player is visible again.
        /// </summary>
        // --------------------------------------------------
        void player_UnHide()
        {
        }

        // --------------------------------------------------
        /// <summary>
        /// When the player gets a power up.
        /// </summary>
        // --------------------------------------------------
        void player_PowerUpPick(Player player)
        {
        }

        // --------------------------------------------------
        /// <summary>
        /// When the player spends a power up.
        /// </summary>
        // --------------------------------------------------
        void player_PowerUpActivate(Player player)
        {
        }
        #endregion

        #region Handling messages of the stage
        // --------------------------------------------------
        /// <summary>
        /// When the game is finished...
        /// </summary>
        /// <param name="obj"></param>
        // --------------------------------------------------
        void stage_OnGameFinished(Logic.Stage.Stage obj)
        {
            // Scoring runs as soon as the stage raises OnGameFinished.
            FinishStage();
        }

        // --------------------------------------------------
        /// <summary>
        /// Image message.
        /// </summary>
        /// <param name="obj"></param>
        // --------------------------------------------------
        void stage_OnShowImageMessage(Logic.Stage.Stage obj)
        {
        }
        #endregion

        #region Updating
        // --------------------------------------------
        /// <summary>
        /// Update.
        /// </summary>
        // ---------------------------------------------------------------------
        public override void Update()
        {
            base.Update();
        }
        #endregion

        #region Game flow
        // --------------------------------------------------
        /// <summary>
        /// Start the stage.
        /// </summary>
        // --------------------------------------------------
        public override void StartGame()
        {
            // The stage's own StartGame runs before the base game-flow StartGame.
            base.Stage.StartGame();

            // Start game.
            base.StartGame();
        }

        // --------------------------------------------------
        /// <summary>
        /// Finish this level and update game parameters.
        /// </summary>
        // --------------------------------------------------
        public override void FinishStage()
        {
            // Reset first so a previous result never carries over.
            stars = 0;
            victoryStar = coinsStar = stealthStar = false;

            // A won level scores one star, one more when the player's coins reach the stage total,
            // and one more when the player was never detected. For example, winning with 12 of 12
            // coins while detected gives 2 stars, with VictoryStar and CoinsStar set.
            if (base.Stage.WonLevel)
            {
                stars = 1;
                victoryStar = true;

                // Counts coins
                if (base.Stage.Player.Coins >= base.Stage.TotalCoins)
                {
                    stars++;
                    coinsStar = true;
                }

                // Stealth levels.
                if (!base.Stage.PlayerDetected)
                {
                    stars++;
                    stealthStar = true;
                }

                // Level completed.
                var newlyCompleted = persistentData.CampaignUnlockData.LevelCompleted(this.Stage.Parameters.Level.World.Index,
                    this.Stage.Parameters.Level.Index, stars);
                // The unlock data is saved only when LevelCompleted reports the level as newly
                // completed.
                if (newlyCompleted)
                    persistentData.CampaignUnlockData.Save(false);
            }
            else
            {
                stars = 0;
            }


            // Call inherited method
            base.FinishStage();
        }
        #endregion
    }
}
