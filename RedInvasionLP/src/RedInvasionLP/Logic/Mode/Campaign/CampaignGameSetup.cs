/*
 * Sets up a one-player campaign game. It registers the player index and creates campaign
 * persistent data for that player. Each time the stage loader is requested, it points the shared
 * loader at the current level. CreateSection then hooks the stage's finish event so that progress
 * is saved for a won level that passes the unlock check. Finally it initialises the section and
 * starts the game.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Sections;

namespace RedInvasionLP.Logic.Mode.Campaign
{
    /// <summary>
    /// A campaign of one player: it loads the level chosen in the level select, shows it in a stage section, and
    /// records the medals of the stages the player wins.
    /// </summary>
    class CampaignGameSetup : GameSetup
    {
        PlayerIndex playerIndex;

        public CampaignGameSetup(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            PlayerIndices.Add(playerIndex);
        }

        public override int GameMode { get { return (int)Mode.GameMode.Campaign; } }

        public override PersistentGameData CreatePersistentData()
        {
            return new CampaignPersistentGameData(playerIndex);
        }

        /// <summary>
        /// The cast throws if GameManager holds persistent data of another type.
        /// </summary>
        CampaignPersistentGameData Data { get { return (CampaignPersistentGameData)GameManager.PersistentData; } }

        public override IStageLoader StageLoader
        {
            get
            {
                StageParameters parameters = new StageParameters();
                parameters.Level = Data.CurrentLevel;
                parameters.PlayerIndex = playerIndex;
                // The loader is a shared instance, so each read of this property overwrites its
                // parameters.
                Stage.StageLoader.Instance.StageParameters = parameters;
                return Stage.StageLoader.Instance;
            }
        }

        public override GameSection CreateSection(GameData game)
        {
            Stage.Stage stage = (Stage.Stage)game.Stage;
            // World, level and unlock data are captured now, so the finish handler checks the
            // level that was loaded even if the current level changes later.
            WorldDefinition world = Data.CurrentWorld;
            LevelDefinition level = Data.CurrentLevel;
            CampaignUnlockData unlockData = Data.CampaignUnlockData;
            stage.OnGameFinished += finished =>
            {
                // Saving happens only when the level was won and the check on world, level, lives
                // and money passes.
                if (finished.WonLevel && unlockData.Check(world.Index, level.Index, finished.Player.Lives, finished.Player.Money))
                    unlockData.Save(true);
            };

            StageSection section = new StageSection(stage);
            section.InitScenes();
            section.InitSection();
            // The stage starts only after its scenes and the section are initialised.
            stage.StartGame();
            return section;
        }
    }
}
