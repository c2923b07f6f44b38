/*
 * Drives the main menu with key presses through GameDriver and checks what follows: sign-in and a
 * storage device before world select, the trial purchase error, the two exit prompts, the GUI
 * layout's dialog, cancel, selector and column rules, and settings saved on leaving them. Each
 * test starts from a fresh GameDriver on the main menu, and the key sequences rely on the order of
 * the menu's entries.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Language;
using RedInvasionLP.Sections;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Casts the current section, so it only works while a GUI section such as a menu is shown.
        /// </summary>
        static Layout LayoutOf(GameDriver driver)
        {
            return ((GUISection)driver.Section).Layout;
        }

        [Fact]
        public void StartGameSignsInAsksForStorageThenOpensWorldSelect()
        {
            var driver = new GameDriver();
            // Sign-in happens only for a player not yet signed in: the first Enter signs in and
            // stays on the main menu, and the next one opens world select.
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
            // The entry below the first is the unlock; in trial it is expected to open the DOH
            // error dialog, which Enter closes.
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
            // In trial, Escape first shows the trial exit prompt, Enter on it leads to the plain
            // exit prompt, and Escape there closes the dialog with the game still running.
            driver.Press(Keys.Escape);
            Assert.Equal("TRIAL_EXIT_PROMPT".Translate(), LayoutOf(driver).Dialog.Text);
            driver.Press(Keys.Enter);
            Assert.Equal("EXIT_PROMPT".Translate(), LayoutOf(driver).Dialog.Text);
            driver.Press(Keys.Escape);
            Assert.Null(LayoutOf(driver).Dialog);
            Assert.False(driver.Game.Finished);

            // With the dialog closed, Up and Enter choose exit from the menu itself, and the later
            // Enters are expected to end the game.
            driver.Press(Keys.Up, Keys.Enter, Keys.Enter, Keys.Enter);
            Assert.True(driver.Game.Finished);
        }

        [Fact]
        public void DialogsCancelAndGroupsOfTheMenuKeepTheirRules()
        {
            var driver = new GameDriver();
            var layout = LayoutOf(driver);
            var group = layout.Controls.OfType<Group>().First();

            // a dialog with one answer gives it to A as to B
            DialogResult? answer = null;
            layout.ShowDialog("", "", DialogOptions.Cancel, (result, who) => answer = result);
            driver.Press(Keys.Enter);
            Assert.Equal(DialogResult.Cancel, answer);

            // the handler that handles a cancel is the last one asked
            bool asked = false;
            // Escape is taken by a cancel handler asked before this one, which opens a dialog, so
            // the handler added last is never called.
            layout.OnCancel += (l, who) => asked = true;
            driver.Press(Keys.Escape);
            Assert.NotNull(layout.Dialog);
            Assert.False(asked);

            // a looping selector with no options stays put
            var selector = new Selector(layout, group, "Empty", "Empty", true);
            selector.Move(1, PlayerIndex.One);
            Assert.Equal(-1, selector.CurrentOption);

            // the column starts at the group's position
            var row = new GroupNode(group).Children[0];
            // The first row is expected at the group's Y position minus the height of its first
            // control, to three decimals.
            Assert.Equal(group.Configuration.Position.Y - group.Controls[0].Size.Y, row.Transform.Translation.Y, 3);
        }

        [Fact]
        public void SettingsAreAppliedAndSavedByBack()
        {
            var driver = new GameDriver();
            // The driver already made a save folder; this new one is the folder whose config.xml
            // is read at the end.
            var folder = TestHost.NewSaveFolder();
            driver.Press(Keys.Up, Keys.Up, Keys.Enter);
            Assert.IsType<ExtrasSection>(driver.Section);
            driver.Press(Keys.Enter);
            Assert.IsType<SettingsSection>(driver.Section);
            var sound = Quasar.Audio.SoundVolume;

            // The test expects Left to take 0.1 off the sound volume, Right two entries down to
            // turn vibration off, and Escape to save and land on the main menu.
            driver.Press(Keys.Left, Keys.Down, Keys.Down, Keys.Right, Keys.Escape);
            Assert.IsType<MainMenuSection>(driver.Section);
            Assert.Equal(sound - 0.1f, Quasar.Audio.SoundVolume, 3);
            Assert.False(Quasar.Input.Gamepad.VibrationEnabled);
            var config = File.ReadAllText(Path.Combine(folder, "RedInvasionLPSave", "config.xml"));
            Assert.Contains("vibration=\"false\"", config);
            // Vibration is static, so it is turned back on.
            Quasar.Input.Gamepad.VibrationEnabled = true;
        }
    }
}
