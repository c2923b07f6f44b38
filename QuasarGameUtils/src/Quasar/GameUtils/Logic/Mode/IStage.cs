namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// A playable stage of a game, as a stage loader makes it; the game's data updates it each frame.
    /// </summary>
    public interface IStage
    {
        /// <summary>
        /// One frame of the stage, called through GameData.Update.
        /// </summary>
        void Update();
    }
}
