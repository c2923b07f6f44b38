/*
 * Runs one level while it is being played. The constructor builds the pause menu and wires the
 * stage and game finish events. InitScenes and then InitRenderProcesses build the scenes and a
 * chain of render processes. InitRenderProcesses reads the scenes and the upgrade layout that
 * InitScenes creates, so it must come second. MainLoop updates the game each frame, sets music
 * volume and background blur, and handles pausing by the Start button, a disconnected gamepad or
 * the platform guide. Saving to storage stays off from construction until Dispose turns it back
 * on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Audios;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Render.RenderProcesses;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI;
using Quasar.Input;
using Quasar.Language;
using Quasar.Render.Sorters;
using Quasar.Render;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Scenes;
using RedInvasionLP.Template;
using Quasar.GameUtils.Render;
using Quasar;
using RedInvasionLP.Config;

namespace RedInvasionLP.Sections
{
    class StageSection : GameSection
    {
        StageScene stageScene;
        Stage2DScene stage2DScene;
        HUDScene HUDScene;

        Scene layoutScene;
        Scene upgradeScene;

        Stage stage;

        Layout pauseLayout;
        UpgradeLayout upgradeLayout;

        FinalScene finalPP;

        Group pauseGroup;
        RenderPass2D sceneRenderPass;

        BlurRenderProcess blurRenderProcess;

        /// <summary>
        /// Subscribes to the current game's OnStageFinished, which Dispose unsubscribes. Cancel on
        /// the group and on the layout both resume play, the same as the Resume button.
        /// </summary>
        public StageSection(Stage stage) : base(ExtendedGameState.Playing)
        {
            StorageManager.Instance.SaveEnabled = false;

            GameManager.CurrentGame.OnStageFinished += OnStageFinished;

            this.stage = stage;
            pauseLayout = new Layout("Pause", "PAUSE_TITLE".Translate(), ExtendedGameTemplate.Template);

            pauseGroup = new Group(pauseLayout);
            // The id "MainMenuGroup" picks the group configuration that ExtendedGameTemplate
            // registers. It also makes CreateGroupControl build MenuButtonItem elements for these
            // buttons.
            pauseGroup.SetId("MainMenuGroup");
            pauseGroup.OnCancel += OnResume;

            Button resumeGameButton = pauseLayout.AddButton(pauseGroup, "Resume", "RESUME_GAME".Translate(), OnResume);
            pauseLayout.AddButton(pauseGroup, "Retry", "RETRY_GAME".Translate(), OnRetry);
            pauseLayout.AddButton(pauseGroup, "Exit", "EXIT".Translate(), OnExit);

            pauseLayout.AddControl(pauseGroup);

            // Focus starts on Resume, so pressing OK right away unpauses.
            pauseGroup.ActiveControl = resumeGameButton;

            ButtonInstructions buttonInstructions = new ButtonInstructions(pauseLayout);
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.MenuOk, "OK".Translate());
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.MenuCancel, "BACK".Translate());

            pauseLayout.AddControl(buttonInstructions);

            pauseLayout.OnCancel += OnResume;

            // When the stage reports the game is over, the music stops and the next section
            // becomes the results screen.
            stage.OnGameFinished += new Action<Stage>(stage_OnGameFinished);
        }

        private void stage_OnGameFinished(Stage obj)
        {
            XACTJukebox.Instance.Stop();

            BaseGame.Instance.NextGameSection = new ResultsSection();
        }

        private bool OnResume(Group group, PlayerIndex whoPressed)
        {
            Resume();

            return true;
        }

        /// <summary>
        /// Resume returns early, leaving the stage paused, while this flag is set and the platform
        /// guide is still visible.
        /// </summary>
        bool trialCausedPause = false;
        private void Resume()
        {
            if (trialCausedPause && PlatformInterface.Instance.IsGuideVisible) return;
            trialCausedPause = false;

            // Undoes the SetForcedPlayerIndex call made when Start paused the game, so menu input
            // is no longer tied to that pad.
            InputManager.ClearForcedPlayerIndex();

            stage.Resume();
        }

        private void Retry()
        {
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
        }

        /// <summary>
        /// The three OnResume overloads match the callback signatures of group cancel, layout
        /// cancel and button press. All of them end in Resume.
        /// </summary>
        private bool OnResume(Layout layout, PlayerIndex whoPressed)
        {
            Resume();

            return true;
        }

        private void OnResume(Button buttonPressed, PlayerIndex whoPressed)
        {
            Resume();
        }

        private void OnRetry(Button buttonPressed, PlayerIndex whoPressed)
        {
            Retry();
        }

        public override void InitSection()
        {
            base.InitSection();
        }

        /// <summary>
        /// Set when MainLoop pauses because the guide is visible. While paused, MainLoop resumes on
        /// its own once the guide closes. Pauses from Start or a disconnected gamepad clear the
        /// flag, so those pauses wait for the player.
        /// </summary>
        bool guideCausedPause = false;

        /// <summary>
        /// Only stageScene is added with true. The 2D scene shares the stage scene's camera, and
        /// the HUD gets the stage's GameCamera. The upgrade layout is created here, but its scene
        /// is added in initRenderProcesses.
        /// </summary>
        public void InitScenes()
        {
            stageScene = new StageScene(stage);
            AddScene(stageScene, true);

            stage2DScene = new Stage2DScene(stage, stageScene.Camera);
            AddScene(stage2DScene, false);

            HUDScene = new HUDScene(stage);
            HUDScene.StageCamera = stageScene.GameCamera;
            AddScene(HUDScene, false);

            layoutScene = new LayoutScene(pauseLayout);
            AddScene(layoutScene, false);

            upgradeLayout = new UpgradeLayout(stage);
        }

        public void InitRenderProcesses()
        {
            initRenderProcesses();
        }

        /// <summary>
        /// Left empty because the scenes are built through the public InitScenes instead.
        /// </summary>
        protected override void initScenes()
        {
        }

        /// <summary>
        /// Chain: stageScene renders into the shared antialias pass, FakeDOF reads that target and
        /// also draws stage2DScene, blur reads the DOF output, and FinalScene composes the blurred
        /// result. The main pass then draws finalPP, followed by the HUD, upgrade and pause scenes,
        /// which get no post-processing.
        /// </summary>
        protected override void initRenderProcesses()
        {
            upgradeScene = new LayoutScene(upgradeLayout);
            AddScene(upgradeScene, false);

            sceneRenderPass = RedInvasionLPGame.AntialiasPass;
            // The antialias pass is a static object on the game class, reused by each stage. It is
            // cleared here before this stage's scene is added, and cleared again in Dispose.
            sceneRenderPass.Clear();
            sceneRenderPass.MustClearColor = true;
            sceneRenderPass.BackgroundColor = Color.Gray;
            sceneRenderPass.MustClearDepth = true;
            sceneRenderPass.addSource(stageScene);

            AddExtraRenderProcess(new RenderProcess(sceneRenderPass));

            FakeDOFRenderProcess dofRenderProcess = new FakeDOFRenderProcess(sceneRenderPass.RenderTarget);
            dofRenderProcess.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);
            dofRenderProcess.BaseDistance = new Vector2(0.25f);
            dofRenderProcess.Aperture = new Vector2(2);
            dofRenderProcess.addSource(stage2DScene);

            AddExtraRenderProcess(dofRenderProcess);

            blurRenderProcess = new BlurRenderProcess(dofRenderProcess.RenderTarget);
            blurRenderProcess.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);

            AddExtraRenderProcess(blurRenderProcess);

            finalPP = new FinalScene(stageScene.Camera, blurRenderProcess.RenderTarget, stage);
            AddScene(finalPP, false);

            // Replaces the base section's main pass with a new 2D pass, which the MainRenderPass
            // property then returns.
            mainRenderPass = new RenderPass2D(false);

            //This pass will be PPed with some filters
            this.MainRenderPass.addSource(finalPP, SimpleSorter.Instance);

            //This pass will not be PPed
            this.MainRenderPass.addSource(HUDScene, SimpleSorter.Instance);
            this.MainRenderPass.addSource(upgradeScene, SimpleSorter.Instance);
            this.MainRenderPass.addSource(layoutScene, SimpleSorter.Instance);
        }

        private void OnExit(Button buttonPressed, PlayerIndex whoPressed)
        {
            // Exiting asks for confirmation; only a Yes answer leaves through OnExitConfirm.
            pauseLayout.ShowDialog("EXIT".Translate(), "EXIT_STAGE_PROMPT".Translate(), DialogOptions.YesNo, OnExitConfirm);
        }

        private void OnExitConfirm(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
                ForceExit();
        }

        /// <summary>
        /// Drops the forced pad, tells the game the stage is finished (which can raise
        /// OnStageFinished), then picks the next section.
        /// </summary>
        private void ForceExit()
        {
            InputManager.ClearForcedPlayerIndex();
            GameManager.CurrentGame.FinishStage();
            Finish(HUDScene.EFinishAction.Exit);
        }

        /// <summary>
        /// Music is stopped only when finish data is supplied; a null argument does nothing.
        /// </summary>
        private void OnStageFinished(GameData data)
        {
            if (data != null)
                XACTJukebox.Instance.Stop();
        }

        /// <summary>
        /// Exit goes to level select in Campaign mode and to the main screen in any other mode.
        /// Retry switches to the Loading state.
        /// </summary>
        private void Finish(HUDScene.EFinishAction action)
        {
            switch (action)
            {
                case HUDScene.EFinishAction.Exit:
                    {
                        if (GameManager.GameMode == (int)Logic.Mode.GameMode.Campaign)
                        {
                            BaseGame.Instance.NextGameSection = new LevelSelectSection();
                        }
                        else
                            BaseGame.Instance.GoToMainScreen();
                    }
                    break;
                case HUDScene.EFinishAction.Retry:
                    {
                        BaseGame.Instance.NextGameSectionId = ExtendedGameState.Loading;
                    }
                    break;
            }
        }

        public override void MainLoop()
        {
            GameManager.CurrentGame.Update();

            HUDScene.Enabled = !stage.IsPaused;
            // Blur eases toward 0 while the stage is playable and toward 2 otherwise. Pause and
            // end screens therefore fade the background out of focus rather than cutting to it.
            blurRenderProcess.Blur = GameMath.Damping(blurRenderProcess.Blur, stage.IsInPlayableState ? 0 : 2, 0.95f);

            // While paused, music plays at half volume. Either a guide-caused pause is resumed or
            // the pause menu is updated, never both in one frame.
            if (stage.StageState == StageState.Paused)
            {
                //Let top scenes update
                XACTJukebox.Instance.Volume = 0.5f;

                if (guideCausedPause && !PlatformInterface.Instance.IsGuideVisible)
                {
                    guideCausedPause = false;
                    Resume();
                }
                else
                    pauseLayout.Update();
            }
            else
            {
                XACTJukebox.Instance.Volume = 1f;

                Player player = stage.Player;

                // A disconnected pad pauses without forcing a player index, so any pad can resume.
                if (!Gamepad.Instance(player.Owner).Connected)
                {
                    guideCausedPause = false;
                    stage.Pause();
                }

                // Start pauses and ties menu input to the owning pad until Resume clears it.
                if (InputManager.MenuStart(player.Owner))
                {
                    guideCausedPause = false;
                    InputManager.SetForcedPlayerIndex(player.Owner);
                    stage.Pause();
                }

                upgradeLayout.Update();

                // Checked last, so a frame where the guide opens leaves guideCausedPause true even
                // if an earlier check in the same frame already paused.
                if (PlatformInterface.Instance.IsGuideVisible)
                {
                    guideCausedPause = true;
                    stage.Pause();
                }
            }

            // Set after this frame's pause handling, so the pause menu appears in the same frame
            // the stage pauses.
            layoutScene.Enabled = stage.IsPaused;
        }

        /// <summary>
        /// Turns saving back on, restores full volume, stops music, unsubscribes from the game and
        /// disposes the scenes. It also clears the shared antialias pass so the next stage starts
        /// with no sources. A full collection, a wait for finalizers and a second collection
        /// follow, to release the level's objects before the next section loads.
        /// </summary>
        public override void Dispose()
        {
            StorageManager.Instance.SaveEnabled = true;

            XACTJukebox.Instance.Volume = 1f;
            XACTJukebox.Instance.Stop();

            if (GameManager.CurrentGame != null)
                GameManager.CurrentGame.OnStageFinished -= OnStageFinished;

            if (stageScene != null)
                stageScene.Dispose();
            stageScene = null;

            if (HUDScene != null)
                HUDScene.Dispose();
            RedInvasionLPGame.AntialiasPass.Clear();
            HUDScene = null;
            stage = null;

            base.Dispose();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
