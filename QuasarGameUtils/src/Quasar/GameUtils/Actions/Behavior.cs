namespace Quasar.GameUtils.Actions
{
    /// <summary>
    /// What an element does each frame, given to it from outside.
    /// </summary>
    public abstract class Behavior
    {
        /// <summary>
        /// Runs one frame of the behavior on the element it is given.
        /// </summary>
        public abstract void DoUpdate(Element element);
    }
}
