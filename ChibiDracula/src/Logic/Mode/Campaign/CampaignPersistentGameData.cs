/*
 * Holds campaign state that lives across rounds: the unlock data for the setup's player and the
 * current game parameters. Each new round gets a fresh CampaignGameData built on this object.
 * Disposing it saves the unlock data before the base cleanup.
 */
using Quasar.GameUtils.Logic.Mode;

namespace ChibiDracula.Logic.Mode.Campaign
{
    /// --------------------------------------------------
    /// <summary>
    /// Campaign Data that is kept on disk. In this case,
    /// they are:
    ///  - Unlocks
    /// </summary>
    /// --------------------------------------------------
    class CampaignPersistentGameData : PersistentGameData<CampaignGameSetup>
    {
        // --------------------------------------------------
        /// <summary>
        /// Unlocks.
        /// </summary>
        // --------------------------------------------------
        private CampaignUnlockData campaignUnlockData;


        #region Custom Props
        // --------------------------------------------------
        /// <summary>
        /// Singleton.
        /// </summary>
        // --------------------------------------------------
        public static CampaignPersistentGameData Instance
        {
            get
            {
                // Looked up through GameManager on each access rather than cached in a static
                // field.
                return GameManager.GetPersistentData<CampaignPersistentGameData>();
            }
        }
        #endregion

        // --------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        // --------------------------------------------------
        public CampaignPersistentGameData(CampaignGameSetup setup)
            : base(setup)
        {
            // The unlock data is created once per persistent object, keyed by the setup's player
            // index.
            campaignUnlockData = new CampaignUnlockData(setup.PlayerIndex);
        }

        #region Props
        public CampaignUnlockData CampaignUnlockData
        {
            get
            {
                return campaignUnlockData;
            }
        }

        // --------------------------------------------------
        /// <summary>
        /// Parameters.
        /// </summary>
        // --------------------------------------------------
        private CampaignGameParameters gameParameters;
        /// <summary>
        /// Null until InitGameParameters is called. CampaignGameData.PrepareNextStage reads its
        /// Level, so it must be initialised and given a Level before a stage is prepared.
        /// </summary>
        public CampaignGameParameters GameParameters
        {
            get
            {
                return gameParameters;
            }
        }

        public CampaignGameData CurrentGame
        {
            get
            {
                // The as cast yields null when there is no current game or when it is not a
                // campaign game.
                return currentGame as CampaignGameData;
            }
        }
        #endregion


        // --------------------------------------------------
        /// <summary>
        /// Init game parameters.
        /// </summary>
        // --------------------------------------------------
        public void InitGameParameters()
        {
            // Replaces any earlier parameters, so the Level must be set again afterwards.
            this.gameParameters = new CampaignGameParameters();
        }

        // --------------------------------------------------
        /// <summary>
        /// Prepare the next round.
        /// </summary>
        // --------------------------------------------------
        protected override IGameData DoPrepareNextRound()
        {
            // Each round's game data shares this persistent object, which is how it reaches the
            // setup, the parameters and the unlock data.
            return new CampaignGameData(this);
        }

        // --------------------------------------------------
        /// <summary>
        /// Round ended.
        /// </summary>
        // --------------------------------------------------
        public override void RoundEnded()
        {
            base.RoundEnded();
        }

        // --------------------------------------------------
        /// <summary>
        /// Dispose
        /// </summary>
        // --------------------------------------------------
        public override void Dispose()
        {
            // Saving before base disposal writes the unlocks even when no stage finished with a
            // new completion.
            campaignUnlockData.Save(false);

            base.Dispose();
        }

        #region Information Classes
        // --------------------------------------------------
        /// <summary>
        /// Game parameters I need.
        /// </summary>
        // --------------------------------------------------
        public class CampaignGameParameters
        {
            /// <summary>
            /// Level the next stage is loaded from.
            /// </summary>
            public LevelDefinition Level { get; set; }


            // --------------------------------------------------
            /// <summary>
            /// Constructor.
            /// </summary>
            // --------------------------------------------------
            public CampaignGameParameters()
            {
            }


        }
        #endregion

    }
}
