using System;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.Global;

namespace RedInvasionLP.Tests
{
    /// <summary>
    /// The one XNA game of the test run, with the Xbox Live platform layer on it, and a save folder per test.
    /// </summary>
    static class TestHost
    {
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
                    XBLIGPlatformInterface.Init(game);
                }
                return PlatformInterface.Instance;
            }
        }

        /// <summary>
        /// Points the storage at a new empty folder and returns it.
        /// </summary>
        public static string NewSaveFolder()
        {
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
            if (platform.GetGamer(PlayerIndex.One) == null)
                platform.ShowSignIn(1, false);
            StorageManager.Instance.AskForDevice(PlayerIndex.One, null);
            return PlayerIndex.One;
        }
    }
}
