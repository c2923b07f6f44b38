using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.ContentPipeline;

namespace Quasar.Global
{
    /// <summary>
    /// The engine's shared state: the game it runs, the graphics device, the content, and the size of the GUI.
    /// </summary>
    public sealed class Engine
    {
        #region Fields

        private static Engine instance = new Engine();
        private static EngineContentManager contentManager;
        private static GraphicsDevice device;
        private static Game game;
        private static List<Action> disposeHandlers = new List<Action>();

        /// <summary>
        /// Per instance, but the private constructor and the static Instance leave a single engine
        /// and so a single lock.
        /// </summary>
        private object renderLock = new object();

        #endregion

        private Engine()
        {
        }

        #region Properties

        public static Engine Instance { get { return instance; } }

        /// <summary>
        /// Held while the frame is drawn, so that what is built for drawing elsewhere is not half done.
        /// </summary>
        public object RenderLock { get { return renderLock; } }

        /// <summary>
        /// The game the engine runs.
        /// </summary>
        public static Game Game { get { return game; } set { game = value; } }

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
                // Made on first use with its own service container, rooted at the Content folder
                // under the program's base directory.
                if (contentManager == null)
                {
                    contentManager = new EngineContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content"));
                }
                return contentManager;
            }
        }

        /// <summary>
        /// The size of the GUI, whatever the size of the window.
        /// </summary>
        public const float GUIWidth = 1280;
        public const float GUIHeight = 720;

        /// <summary>
        /// Elements are placed in these units whatever the size of the back buffer.
        /// </summary>
        public static Vector2 GUISize { get { return new Vector2(GUIWidth, GUIHeight); } }

        public static Vector2 BackBufferSize
        {
            // Reads the device's presentation parameters, so it throws when no device is set;
            // AspectRatio checks first.
            get { return new Vector2(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight); }
        }

        /// <summary>
        /// Without a device it falls back to the GUI's ratio, 1280 / 720 ≈ 1.78.
        /// </summary>
        public static float AspectRatio { get { return device != null ? BackBufferSize.X / BackBufferSize.Y : GUIWidth / GUIHeight; } }

        #endregion

        #region Disposing

        /// <summary>
        /// Registers what must be released when the engine closes.
        /// </summary>
        public static void RegisterDisposeHandler(Action handler)
        {
            disposeHandlers.Add(handler);
        }

        public static void Dispose()
        {
            // Runs over a copy, so a handler may register another without breaking the loop. One
            // registered this way is then cleared without running.
            foreach (Action handler in disposeHandlers.ToArray())
                handler();
            // Clearing the list means a second Dispose runs no handler twice.
            disposeHandlers.Clear();
        }

        #endregion
    }
}
