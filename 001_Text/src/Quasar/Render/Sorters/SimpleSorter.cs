namespace Quasar.Render.Sorters
{
    /// <summary>
    /// Draws a scene's elements in the order they were added.
    /// </summary>
    public class SimpleSorter
    {
        private static SimpleSorter instance = new SimpleSorter();

        public static SimpleSorter Instance { get { return instance; } }
    }
}
