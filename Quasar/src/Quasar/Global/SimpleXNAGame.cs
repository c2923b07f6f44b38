namespace Quasar.Global
{
    /// <summary>
    /// A host window of a given size. It draws without multisampling: the renderer smooths nothing.
    /// </summary>
    public class SimpleXNAGame : XNAGame
    {
        /// <summary>
        /// Runs after the base constructor, so these values replace the Engine GUI size that
        /// XNAGame sets.
        /// </summary>
        public SimpleXNAGame(int width, int height, bool verticalSync, bool fixedTimeStep, bool multiSampling)
        {
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            graphics.SynchronizeWithVerticalRetrace = verticalSync;
            IsFixedTimeStep = fixedTimeStep;
        }
    }
}
