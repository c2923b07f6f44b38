using Quasar.GameUtils.Config;
using Microsoft.Xna.Framework;
using RedInvasionLP.Items.Game;

namespace RedInvasionLP.Config
{
    /// <summary>
    /// Defines the game configuration file. Contains General and Game configuration sections
    /// </summary>
    class GameConfig : ConfigFile
    {
        /// <summary>
        /// Singleton access for GameConfig
        /// </summary>
        private static GameConfig instance;
        public static GameConfig Instance { get { return instance; } }

        /// <summary>
        /// Static constructor for GameConfig
        /// </summary>
        static GameConfig()
        {
            // Runs before any static member is used, so the static properties always find an
            // instance.
            instance = new GameConfig();
        }

        /// <summary>
        /// Creates a new game config instance and its items
        /// </summary>
        public GameConfig()
            : base("config.xml", "Config")
        {
            // The static settings and SaveConfig/LoadConfig use only the instance built here,
            // never one made with the public constructor.
            generalConfig = new GeneralConfigSection(0.8f, 0.5f);
            AddItem(generalConfig);

            gameConfig = new GameConfigSection();
            AddItem(gameConfig);
        }

        /// <summary>
        /// Contains all the general options
        /// </summary>
        private GeneralConfigSection generalConfig;

        /// <summary>
        /// Contains all game-related options
        /// </summary>
        private GameConfigSection gameConfig;

#region Config Variables
        /// <summary>
        /// Defines whether vibration is enabled
        /// </summary>
        public static bool VibrationEnabled { get { return instance.generalConfig.VibrationEnabled; } set { instance.generalConfig.VibrationEnabled = value; } }

        /// <summary>
        /// Defines the camera mode as defined in GameCamera
        /// </summary>
        public static GameCamera.CameraModes CameraMode { get { return instance.gameConfig.CameraMode; } set { instance.gameConfig.CameraMode = value; } }
#endregion

        /// <summary>
        /// Saves the configuration immediately
        /// </summary>
        public static void SaveConfig()
        {
            instance.Save();
        }

        /// <summary>
        /// Loads the configuration
        /// </summary>
        public static void LoadConfig()
        {
            // Until this runs, the static properties return the sections' initial values, not the
            // file's.
            instance.Load();
        }
    }
}
