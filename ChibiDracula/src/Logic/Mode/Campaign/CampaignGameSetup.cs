/*
 * Defines the single-player setup for campaign mode, which supplies campaign persistent data built
 * from the setup itself.
 */
using ChibiDracula.Logic.Mode.Campaign;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;

namespace ChibiDracula.Logic.Mode.Campaign
{
    class CampaignGameSetup : SinglePlayerSetup<GameMode>
    {
        #region Contructors
        public CampaignGameSetup(PlayerIndex playerIndex)
            : base(GameMode.Campaign, playerIndex)
        {
        }

        #endregion

        public override IPersistentGameData SetupPersistentData()
        {
            // The setup passes itself to the data object it creates.
            return new CampaignPersistentGameData(this);
        }
    }
}
