using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.ContentPipeline;

namespace Quasar.Global
{
    /// <summary>
    /// The engine's shared state.
    /// </summary>
    public static class Engine
    {
        #region Fields

        private static EngineContentManager contentManager;
        private static GraphicsDevice device;

        #endregion

        #region Properties

        /// <summary>
        /// The graphics device of the hosting game.
        /// </summary>
        public static GraphicsDevice Device { get { return device; } set { device = value; } }

        /// <summary>
        /// The loader of the content folder beside the program.
        /// </summary>
        public static EngineContentManager ContentManager
        {
            get
            {
                if (contentManager == null)
                {
                    contentManager = new EngineContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content"));
                }
                return contentManager;
            }
        }

        #endregion
    }
}
