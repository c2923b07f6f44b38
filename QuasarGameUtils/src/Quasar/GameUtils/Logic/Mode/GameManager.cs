using Quasar.GameUtils.Sections;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// The game being played: its setup, the data kept between its stages, and the stage loaded now.
    /// </summary>
    public static class GameManager
    {
        public static GameSetup CurrentSetup { get; private set; }

        public static PersistentGameData PersistentData { get; private set; }

        public static GameData CurrentGame { get; private set; }

        public static int GameMode { get; private set; }

        public static void SetSetup(GameSetup setup)
        {
            CurrentSetup = setup;
        }

        /// <summary>
        /// Starts a game of the setup.
        /// </summary>
        public static void StartGame()
        {
            // SetSetup must come first, because a null setup throws here.
            GameMode = CurrentSetup.GameMode;
            // Fresh data for each game, so nothing carries over from the last one.
            PersistentData = CurrentSetup.CreatePersistentData();
            CurrentGame = null;
        }

        /// <summary>
        /// Loads the next stage of the game and makes the section that plays it.
        /// </summary>
        public static GameSection LoadStage()
        {
            // Each call replaces the current game, and the handlers on the old GameData's
            // OnStageFinished are not carried over.
            CurrentGame = new GameData(CurrentSetup.StageLoader.LoadStage());
            return CurrentSetup.CreateSection(CurrentGame);
        }

        public static void Clear()
        {
            CurrentSetup = null;
            PersistentData = null;
            CurrentGame = null;
            // 0 is also the value before any game has started.
            GameMode = 0;
        }
    }
}
