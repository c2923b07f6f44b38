/*
 * Builds the settings menu with selectors for sound volume, music volume, vibration and camera
 * mode. Each selector starts from the current configuration. Volume changes and the vibration test
 * take effect at once through OnChange handlers. Vibration and camera mode are written and saved
 * only in Apply. Every route out of the menu (a cancel on the group or layout, or an interaction
 * on a selector) goes through GoBack, which applies, saves and returns to the main section.
 */
using System;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Language;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Input;
using Quasar.GameUtils.Game;

namespace RedInvasionLP.Sections
{
    class SettingsSection:GUISection
    {
        private Selector audioSelector;
        private Selector musicSelector;
        private Selector vibrationSelector;
        private Selector cameraSelector;

        public SettingsSection()
            : base(ExtendedGameState.Settings, new Layout("", LanguageManager.Texts["SETTINGS_TITLE"], Template.ExtendedGameTemplate.Template))
        {
            Group mainGroup = new Group(Layout);
            mainGroup.SetId("MainMenuGroup");
            // The last argument passed as true for vibration and camera is not used by the volume
            // selectors.
            audioSelector = Layout.AddSelector(mainGroup, "Audio", "AUDIO_VOLUME".Translate());
            musicSelector = Layout.AddSelector(mainGroup, "Music", "MUSIC_VOLUME_CAPS".Translate());
            vibrationSelector = Layout.AddSelector(mainGroup, "Vibration", "VIBRATION_CAPS".Translate(), true);
            cameraSelector = Layout.AddSelector(mainGroup, "Camera", "CAMERA".Translate(), true);
            mainGroup.OnCancel += OnCancel;
            Layout.AddControl(mainGroup);
            
            FillVolumes();
            FillVibration();
            FillCameras();



            Layout.OnCancel += OnCancel; 

            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Accept, "OK".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, "BACK".Translate());
            Layout.AddControl(instructions);

        }



        private void OnGraphicsClick(Button button, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            Apply();
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Graphics;

        }



        private void FillVibration()
        {
            // An interaction on a selector is routed to OnCancel, so confirming here applies the
            // settings and leaves the menu.
            vibrationSelector.OnInteraction += OnCancel;
            vibrationSelector.OnChange += OnVibrationChange;
            vibrationSelector.addOption(0, LanguageManager.Texts["OFF"]);
            vibrationSelector.addOption(1, LanguageManager.Texts["ON"]);
            // Option 1 means on and option 0 means off, matching the labels added above.
            vibrationSelector.CurrentOption = Config.GameConfig.VibrationEnabled?1:0;
        }



        private void FillCameras()
        {
            cameraSelector.OnInteraction += OnCancel;
            cameraSelector.addOption(0, LanguageManager.Texts["MODERN"]);
            cameraSelector.addOption(1, LanguageManager.Texts["CLASSIC"]);
            // The option index is the camera mode cast to int, so the order of options must match
            // the CameraModes values.
            cameraSelector.CurrentOption = (int)Config.GameConfig.CameraMode;
        }


        void OnVibrationChange(Selector selectorChanged, int selection, String value)
        {
            // A test rumble plays when vibration is switched on, but only when exactly one player
            // index is registered.
            if (selection == 1) {
                if (InputManager.PlayerIndices.Count == 1)
                    Gamepad.Instance(InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
            }
        }


        private void FillVolumes()
        {
            audioSelector.OnInteraction += OnCancel;
            musicSelector.OnInteraction += OnCancel;


            // Eleven options, 0 to 10, labelled in steps of ten percent.
            for (int i = 0; i <= 10; i++)
            {
                audioSelector.addOption(i, (i * 10).ToString() + "%");
                musicSelector.addOption(i, (i * 10).ToString() + "%");
            }

            // Math.Round uses banker's rounding: a volume of 0.35 gives 3.5, which becomes 4,
            // while 0.25 gives 2.
            audioSelector.CurrentOption = (int)Math.Round(Audio.SoundVolume * 10);
            musicSelector.CurrentOption = (int)Math.Round(Audio.MusicVolume * 10);

            // The handlers are attached after CurrentOption is set, so the initial assignment
            // cannot call them.
            audioSelector.OnChange += SetAudioVolume;
            musicSelector.OnChange += SetMusicVolume;
            
        }



        private void SetAudioVolume(Selector selectorChanged, int selection, String value)
        {
            // Selection 7 gives a volume of 0.7.
            Audio.SoundVolume = selection * 0.1f;
        }


        private void SetMusicVolume(Selector selectorChanged, int selection, String value)
        {
            Audio.MusicVolume = selection * 0.1f;
            // The jukebox is told to update its volume so the new music level applies to playing
            // music.
            Quasar.GameUtils.Audio.XACTJukebox.Instance.UpdateVolume();
        }




        /// <summary>
        /// Three overloads match the different cancel event signatures of buttons, groups and
        /// layouts; all of them end in GoBack.
        /// </summary>
        private void OnCancel(Button buttonPressed, PlayerIndex whoPressed)
        {
            GoBack();
        }



        private bool OnCancel(Group g, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }



        private bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        /// <summary>
        /// Writes the vibration and camera choices, then saves the configuration; the volumes were
        /// already set live.
        /// </summary>
        private void Apply()
        {
           

            Gamepad.VibrationEnabled = vibrationSelector.CurrentOption == 1;
            Config.GameConfig.CameraMode = (Items.Game.GameCamera.CameraModes)cameraSelector.CurrentOption;

            Config.GameConfig.SaveConfig();
        }

        /// <summary>
        /// Apply runs before switching sections, so every way out keeps the choices.
        /// </summary>
        private void GoBack()
        {
            Apply();            
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Main;
        }

        public override void MainLoop()
        {
            // The presence is set on every loop iteration while this menu runs.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.SettingsMenu);
            base.MainLoop();
        }
    }


}
