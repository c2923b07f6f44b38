using System;

namespace Quasar
{
    /// <summary>
    /// A game the engine runs: set up once the graphics device exists, then updated and drawn each frame.
    /// </summary>
    public abstract class Game : IDisposable
    {
        /// <summary>
        /// Whether the game is over; the host then closes.
        /// </summary>
        public bool Finished { get; protected set; }

        /// <summary>
        /// Setup that needs the graphics device belongs here rather than in the constructor.
        /// </summary>
        public virtual void InitGame()
        {
        }

        /// <summary>
        /// Updates the game for one frame; setting Finished ends the game.
        /// </summary>
        public virtual void MainLoop()
        {
        }

        public virtual void Render()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
