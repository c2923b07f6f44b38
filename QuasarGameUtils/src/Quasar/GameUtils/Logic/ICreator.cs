namespace Quasar.GameUtils.Logic
{
    /// <summary>
    /// Makes new items for a pool.
    /// </summary>
    public interface ICreator<T>
    {
        /// <summary>
        /// Called by the pooled list only when no released item is waiting.
        /// </summary>
        T Create();
    }
}
