using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Sections;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// How a game is set up: its mode, its players, the data kept between its stages, and how a stage is loaded
    /// and shown.
    /// </summary>
    public abstract class GameSetup
    {
        private List<PlayerIndex> playerIndices = new List<PlayerIndex>();

        /// <summary>
        /// The list itself is handed out, so callers fill it in place.
        /// </summary>
        public List<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        public abstract int GameMode { get; }

        public abstract PersistentGameData CreatePersistentData();

        /// <summary>
        /// The loader of the stage to play next.
        /// </summary>
        public abstract IStageLoader StageLoader { get; }

        /// <summary>
        /// Makes the section that plays the loaded stage.
        /// </summary>
        public abstract GameSection CreateSection(GameData game);
    }
}
