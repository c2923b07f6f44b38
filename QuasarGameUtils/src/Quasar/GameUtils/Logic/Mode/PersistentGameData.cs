namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// The data a game keeps from one stage to the next, while it is played.
    /// </summary>
    public abstract class PersistentGameData
    {
    }
}
