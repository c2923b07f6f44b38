using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Language;
using RedInvasionLP.Sections;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class MenuTests
    {
        static Layout LayoutOf(GameDriver driver)
        {
            return ((GUISection)driver.Section).Layout;
        }

        [Fact]
        public void StartGameSignsInAsksForStorageThenOpensWorldSelect()
        {
            var driver = new GameDriver();
            if (!Quasar.GameUtils.Player.Player.IsSignedIn(PlayerIndex.One))
            {
                driver.Press(Keys.Enter);
                Assert.True(Quasar.GameUtils.Player.Player.IsSignedIn(PlayerIndex.One));
                Assert.IsType<MainMenuSection>(driver.Section);
            }
            driver.Press(Keys.Enter);
            Assert.IsType<WorldSelectSection>(driver.Section);
            Assert.NotNull(BaseGame.PlayerStorageDevice(PlayerIndex.One));
        }

        [Fact]
        public void UnlockInTrialFailsWithTheDohMessage()
        {
            var driver = new GameDriver();
            driver.Press(Keys.Down, Keys.Enter);
            var dialog = LayoutOf(driver).Dialog;
            Assert.Equal("DOH".Translate(), dialog.Title);
            Assert.Equal("ERROR_PURCHASE".Translate(), dialog.Text);
            Assert.True(PlatformInterface.Instance.IsTrial);
            driver.Press(Keys.Enter);
            Assert.Null(LayoutOf(driver).Dialog);
        }

        [Fact]
        public void ExitPromptsTrialThenExitAndCancelStays()
        {
            var driver = new GameDriver();
            driver.Press(Keys.Escape);
            Assert.Equal("TRIAL_EXIT_PROMPT".Translate(), LayoutOf(driver).Dialog.Text);
            driver.Press(Keys.Enter);
            Assert.Equal("EXIT_PROMPT".Translate(), LayoutOf(driver).Dialog.Text);
            driver.Press(Keys.Escape);
            Assert.Null(LayoutOf(driver).Dialog);
            Assert.False(driver.Game.Finished);

            driver.Press(Keys.Up, Keys.Enter, Keys.Enter, Keys.Enter);
            Assert.True(driver.Game.Finished);
        }

        [Fact]
        public void SettingsAreAppliedAndSavedByBack()
        {
            var driver = new GameDriver();
            var folder = TestHost.NewSaveFolder();
            driver.Press(Keys.Up, Keys.Up, Keys.Enter);
            Assert.IsType<ExtrasSection>(driver.Section);
            driver.Press(Keys.Enter);
            Assert.IsType<SettingsSection>(driver.Section);
            var sound = Quasar.Audio.SoundVolume;

            driver.Press(Keys.Left, Keys.Down, Keys.Down, Keys.Right, Keys.Escape);
            Assert.IsType<MainMenuSection>(driver.Section);
            Assert.Equal(sound - 0.1f, Quasar.Audio.SoundVolume, 3);
            Assert.False(Quasar.Input.Gamepad.VibrationEnabled);
            var config = File.ReadAllText(Path.Combine(folder, "RedInvasionLPSave", "config.xml"));
            Assert.Contains("vibration=\"false\"", config);
            Quasar.Input.Gamepad.VibrationEnabled = true;
        }
    }
}
