/*
 * Keeps campaign state across stages: unlock data bound to one player, plus the world and level
 * that SetWorld and SetLevel last stored.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;

namespace RedInvasionLP.Logic.Mode.Campaign
{
    /// <summary>
    /// What a campaign keeps between its stages: the player's medals, and the world and level being played.
    /// </summary>
    class CampaignPersistentGameData : PersistentGameData
    {
        CampaignUnlockData campaignUnlockData;
        WorldDefinition currentWorld;
        LevelDefinition currentLevel;

        public CampaignPersistentGameData(PlayerIndex playerIndex)
        {
            // The unlock data is created once, here, for this player index, and is never replaced.
            campaignUnlockData = new CampaignUnlockData(playerIndex);
        }

        public CampaignUnlockData CampaignUnlockData { get { return campaignUnlockData; } }

        public WorldDefinition CurrentWorld { get { return currentWorld; } }

        public LevelDefinition CurrentLevel { get { return currentLevel; } }

        public void SetWorld(WorldDefinition world)
        {
            currentWorld = world;
        }

        public void SetLevel(LevelDefinition level)
        {
            currentLevel = level;
        }
    }
}
