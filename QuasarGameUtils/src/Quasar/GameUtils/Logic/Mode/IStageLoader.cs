namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// Makes the stage that a game mode plays next.
    /// </summary>
    public interface IStageLoader
    {
        /// <summary>
        /// Called by GameManager.LoadStage, once for each stage played.
        /// </summary>
        IStage LoadStage();
    }
}
