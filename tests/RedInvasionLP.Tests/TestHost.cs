using System;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.Global;
using Quasar;
using Quasar.Render;
using Microsoft.Xna.Framework.Graphics;

namespace RedInvasionLP.Tests
{
    /// <summary>
    /// The one XNA game of the test run, with the Xbox Live platform layer on it, and a save folder per test.
    /// </summary>
    static class TestHost
    {
        /// <summary>
        /// One game serves the whole run; it is created on first use.
        /// </summary>
        static XNAGame game;

        /// <summary>
        /// The platform layer, set up on the game as Program does it.
        /// </summary>
        public static PlatformInterface Platform
        {
            get
            {
                if (game == null)
                {
                    game = new XNAGame();
                    // The platform layer must be set up on the game before
                    // PlatformInterface.Instance is read.
                    XBLIGPlatformInterface.Init(game);
                }
                return PlatformInterface.Instance;
            }
        }

        /// <summary>
        /// Makes the game's graphics device (running one frame of the host) and returns it.
        /// </summary>
        public static GraphicsDevice Device
        {
            get
            {
                if (Engine.Device == null)
                {
                    var platform = Platform;
                    // Engine.Device is only set once the host has run a frame.
                    game.RunOneFrame();
                }
                return Engine.Device;
            }
        }

        /// <summary>
        /// Draws the scene into a new render target of the GUI's size and reads its pixels back.
        /// </summary>
        public static Color[] Draw(Scene scene, out int width)
        {
            var device = Device;
            var target = new RenderTarget2D(device, (int)Engine.GUIWidth, (int)Engine.GUIHeight, false, SurfaceFormat.Color, DepthFormat.Depth24);
            var pass = new RenderPass2D(target);
            // Both buffers are cleared so nothing from an earlier frame shows in the pixels.
            pass.MustClearColor = pass.MustClearDepth = true;
            pass.addSource(scene);
            pass.Render();
            // The target is unbound before GetData, since XNA won't read a render target that is
            // still set.
            device.SetRenderTarget(null);
            width = target.Width;
            // Pixels are row-major; callers index them with y * width + x.
            var pixels = new Color[target.Width * target.Height];
            target.GetData(pixels);
            target.Dispose();
            return pixels;
        }

        /// <summary>
        /// Points the storage at a new empty folder and returns it.
        /// </summary>
        public static string NewSaveFolder()
        {
            // Each call gets a fresh folder, so saves from one test can't reach another; the
            // folder isn't created here.
            string folder = Path.Combine(Path.GetTempPath(), "RedInvasionLP.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("REDINVASION_SAVE_DIR", folder);
            return folder;
        }

        /// <summary>
        /// The first profile, signed in as the main menu signs it in, with the storage device it chose.
        /// </summary>
        public static PlayerIndex SignedInPlayerWithDevice()
        {
            var platform = Platform;
            // Sign-in is shown only when no gamer is signed in at PlayerIndex.One.
            if (platform.GetGamer(PlayerIndex.One) == null)
                platform.ShowSignIn(1, false);
            StorageManager.Instance.AskForDevice(PlayerIndex.One, null);
            return PlayerIndex.One;
        }
    }
}
