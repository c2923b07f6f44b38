/*
 * Adapts the shared BaseGame engine to this game: it registers the game's template, loads its
 * config, supplies its own sections and preloads its asset folders. LoadSection takes BGSection
 * off before every section load and adds it back unless the new section id is Intro, Playing, 3 or
 * 6. IsMenuState and IsSignInSafe sort state ids into gameplay and menu states, and sign-in is
 * restricted only during Playing and Loading. AntialiasPass is one static pass built on first
 * access and shared from then on.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.Render.Passes;
using Quasar.Render;
using Quasar;
using Quasar.GameUtils.Player;
using Global = Quasar.Global;
using Quasar.GameUtils.Sections;
using RedInvasionLP.Config;
using RedInvasionLP.Sections;
using RedInvasionLP.Template;
using Quasar.GameUtils.Logic.Mode;
using RedInvasionLP.Logic.Mode;

namespace RedInvasionLP
{
    class RedInvasionLPGame : BaseGame
    {
        /// <summary>
        /// Hands the save container name below to the base engine constructor.
        /// </summary>
        public RedInvasionLPGame()
            : base(ContainerName, true)
        {
        }

        public const string ContainerName = "RedInvasionLPSave";
        /// <summary>
        /// Backing field for AntialiasPass; stays null until that property is first read.
        /// </summary>
        static RenderPass2D aaPass = null;
        protected override void LoadTemplate()
        {
            // Registers the game's template instance under the key ExtendedGameTemplate.Template.
            TemplateManager.Templates.AddTemplate(ExtendedGameTemplate.Template, new ExtendedGameTemplate());
        }

        public override void LoadConfig()
        {
            GameConfig.LoadConfig();
        }

        protected override void LoadSection(Quasar.GameUtils.Sections.GameSection section, bool initSection)
        {
            // Removing the background before the base load means a later re-add never leaves an
            // earlier copy attached, and sections that skip the background do not inherit it from
            // the previous section.
            if (BGSection.HasInstance)
                RemoveExtraSection(BGSection.Instance);
            base.LoadSection(section, initSection);
            // Intro, Playing and ids 3 and 6 run without the background; every other id, unknown
            // ones included, gets BGSection added after the base load.
            switch (section.Id)
            {
                case ExtendedGameState.Intro:
                case 3:
                case 6:
                case ExtendedGameState.Playing:
                    break;
                default:
                    ((BaseGame)Global.Engine.Game).AddExtraSection(BGSection.Instance);
                    break;
            }
        }

        protected override bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            // Outside Playing and Loading, sign-in is always allowed.
            if (state != ExtendedGameState.Playing && state != ExtendedGameState.Loading)
                return true;
            var gameSetup = GameManager.CurrentSetup;
            // During Playing or Loading a controller may sign in only if it is not one of the
            // current setup's players; with no current setup the answer is false.
            return gameSetup != null && !gameSetup.PlayerIndices.Contains(playerIndex);
        }

        protected override bool IsMenuState(int state)
        {
            // Only Intro, Playing and Loading count as non-menu states; every other id, including
            // ids unknown here, is treated as a menu.
            switch (state)
            {
                case ExtendedGameState.Intro:
                case ExtendedGameState.Playing:
                case ExtendedGameState.Loading:
                    return false;
            }
            return true;
        }

        public override GameSection GetSection(int sectionId)
        {
            // Each call builds a new section object; ids other than these four fall through to the
            // base engine.
            switch (sectionId)
            {
                case ExtendedGameState.Main:
                    return new MainMenuSection();
                case ExtendedGameState.Loading:
                    return new LoadingSection();
                case ExtendedGameState.Settings:
                    return new SettingsSection();
                case ExtendedGameState.Extras:
                    return new ExtrasSection();
                default:
                    return base.GetSection(sectionId);
            }
        }

        public override void InitGame()
        {
            base.InitGame();

            SplashScreenSection.Shader = "SplashScreen2";
        }

        public override void MainLoop()
        {
            base.MainLoop();
        }

        protected override void PreloadThings()
        {
            // Game folders are queued before base.PreloadThings runs. The second argument is true
            // only for the GUI and HUD texture folders, and the third is false only for the sound,
            // music, menu music and layout folders.
            BaseGame.preloadAssetDir("Shaders/", false, true);
            BaseGame.preloadAssetDir("Textures/GUI/", true, true);
            BaseGame.preloadAssetDir("Fonts/", false, true);
            BaseGame.preloadAssetDir("Textures/", false, true);
            BaseGame.preloadAssetDir("Particles/", false, true);
            BaseGame.preloadAssetDir("Textures/HowToPlay/", false, true);
            BaseGame.preloadAssetDir("Textures/HUD/", true, true);
            BaseGame.preloadAssetDir("Textures/Particles/", false, true);
            BaseGame.preloadAssetDir("Maps/", false, true);
            BaseGame.preloadAssetDir("Models/", false, true);
            BaseGame.preloadAssetDir("Models/Turrets/", false, true);
            BaseGame.preloadAssetDir("Models/Decorations/", false, true);
            BaseGame.preloadAssetDir("Models/Enemies/", false, true);
            BaseGame.preloadAssetDir("Sounds/", false, false);
            BaseGame.preloadAssetDir("Sounds/Enemy/", false, false);
            BaseGame.preloadAssetDir("Sounds/Turret/", false, false);
            BaseGame.preloadAssetDir("Music/", false, false);
            BaseGame.preloadAssetDir("MenuMusic/", false, false);
            BaseGame.preloadAssetDir("Layouts/", false, false);
            BaseGame.preloadAssetDir("Textures/Credits/", false, true);
            BaseGame.preloadAssetDir("Textures/OtherGames/", false, true);
            BaseGame.preloadAssetDir("Textures/Awards/", false, true);
            base.PreloadThings();
        }

        public static RenderPass2D AntialiasPass
        {
            get 
            {
                // Built once from the back buffer size at first access with the argument 4; later
                // reads return that same cached pass even if the back buffer size changes.
                if (aaPass == null)
                    aaPass = new AntialiasRenderPass(Global.Engine.BackBufferSize, 4);
                return aaPass;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
