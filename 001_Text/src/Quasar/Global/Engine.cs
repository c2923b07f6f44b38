using System;
using System.IO;
using Microsoft.Xna.Framework;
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

        #endregion

        #region Properties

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
