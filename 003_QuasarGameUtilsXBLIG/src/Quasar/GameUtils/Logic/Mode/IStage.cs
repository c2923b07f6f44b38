namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// A playable stage of a game, as a stage loader makes it.
    /// </summary>
    public interface IStage
    {
    }
}
