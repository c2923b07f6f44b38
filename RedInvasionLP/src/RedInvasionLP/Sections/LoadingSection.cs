/*
 * Shows a loading scene while a StageLoader control prepares the next section. When the loader
 * raises its interaction event, the loaded section becomes the next game section; a load error
 * returns to the main screen. If the loaded section was never handed over, it is disposed together
 * with this one.
 */
using Microsoft.Xna.Framework;
using RedInvasionLP.Template;
using RedInvasionLP.Template.Controls;
using Quasar.GameUtils.Template.Controls;
using Quasar.Scenes;
using Quasar.GUI;
using Quasar.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Logic.Mode;
using Quasar;
using RedInvasionLP.Config;
using System;
using RedInvasionLP.Items;
using RedInvasionLP.Logic;

namespace RedInvasionLP.Sections
{
    class LoadingSection : GUISection
    {
        StageLoader loader;
        Scene loadingScene;
        LoadingItem loadingItem;
        bool accepted;

        public LoadingSection()
            : base(ExtendedGameState.Loading, new Layout("", "", ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(Layout);
            // With confirmation off, the gamepad vibration in OnFinishLoad does not run.
            loader.NeedsUserConfirm = false;
            loader.LoadFinished += OnFinishLoad;
            loader.OnInteraction += OnInteraction;
            loader.LoadError += OnLoadError;
            Layout.AddControl(loader);
        }

        void OnInteraction()
        {
            // Marks that the loaded section now belongs to the game, so Dispose must leave it
            // alone.
            accepted = true;
            BaseGame.Instance.NextGameSection = loader.LoadedSection; // End this section and go to loaded one.
        }

        void OnLoadError()
        {
            BaseGame.Instance.GoToMainScreen();
        }

        void OnFinishLoad()
        {
            if (loader.NeedsUserConfirm && GameConfig.VibrationEnabled)
            {
                foreach (PlayerIndex index in GameManager.CurrentSetup.PlayerIndices)
                {
                    // Each active player's gamepad vibrates at 0.4 intensity on both motors with a
                    // duration of 333.
                    Gamepad.Instance(index).vibrateFor(0.4f, 0.4f, 333);
                }
            }
        }

        protected override void initScenes()
        {
            base.initScenes();

            // Loading starts before the loading scene is built and added.
            loader.startLoading();

            loadingItem = new LoadingItem();
            loadingScene = new Scene2D();
            loadingScene.Add(loadingItem);

            AddScene(loadingScene, true);
        }

        public override void MainLoop()
        {
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.Playing);
            base.MainLoop();
        }

        public override void Dispose()
        {
            // The loaded section is disposed only when it was not handed off. Any exception from
            // checking or disposing it is swallowed, so this section's own disposal still runs.
            if (!accepted)
            {
                try //If we are going to dispose, maybe we dont have a section loaded to dispose, so we have to avoid an exception if that is the case.
                {
                    if (loader.LoadedSection != null)
                    {
                        loader.LoadedSection.Dispose();
                    }
                }
                catch (Exception)
                { }
            }

            base.Dispose();
        }
    }
}
