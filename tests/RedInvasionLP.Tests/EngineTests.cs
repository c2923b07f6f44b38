/*
 * Checks engine services through the running game: section switching, which shows only after
 * GameDriver runs a frame, placeholder assets for unknown names, font measuring, translation keys
 * found by scanning the source tree, settings saved and loaded through GameConfig, and the
 * keyboard driving the controller's menu input. The tests share static state such as InputManager
 * and Gamepad vibration, so a test here that leaves a key held or vibration off sets it back
 * before it ends.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.Audios;
using Quasar.GameUtils.Sections;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using RedInvasionLP.Config;
using RedInvasionLP.Items.Game;
using RedInvasionLP.Sections;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// A new driver already stands on the main menu; each switch below, by id, by instance or
        /// back to the main screen, is checked only after a frame has run the main loop.
        /// </summary>
        [Fact]
        public void SectionsSwitchByIdByInstanceAndToTheMainScreen()
        {
            var driver = new GameDriver();
            Assert.IsType<MainMenuSection>(driver.Section);

            driver.Game.NextGameSectionId = ExtendedGameState.Extras;
            driver.Frame();
            Assert.IsType<ExtrasSection>(driver.Section);

            var howToPlay = new HowToPlaySection(ExtendedGameState.Extras, "Game");
            driver.Game.NextGameSection = howToPlay;
            driver.Frame();
            Assert.Same(howToPlay, driver.Section);
            driver.Press(Keys.Escape);
            Assert.IsType<ExtrasSection>(driver.Section);

            driver.Game.GoToMainScreen();
            driver.Frame();
            Assert.IsType<MainMenuSection>(driver.Section);
        }

        [Fact]
        public void MissingArtIsAPlaceholderAndFontsMeasureText()
        {
            var device = TestHost.Device;
            // Unknown names are expected to give a 1 by 1 texture, a Cube model, and either no
            // sound or one shorter than a second, rather than an error.
            var texture = TextureManager.Textures["NoSuchTexture"];
            Assert.Equal(1, texture.Width);
            Assert.Equal(1, texture.Height);
            Assert.IsAssignableFrom<Cube>(MeshManager.Meshes["NoSuchModel"]);
            var sound = SoundEffectManager.SoundEffects["NoSuchSound"];
            Assert.True(sound == null || sound.Duration.TotalSeconds < 1);

            var font = BitmapFontManager.Fonts["HUD_Small"];
            Assert.True(font.MeasureString("WAVE") > font.MeasureString("W"));
            // "ab\na" has the lines "ab" and "a", so measuring it is expected to give the width of
            // its widest line, "ab".
            Assert.Equal(font.MeasureString("ab"), font.MeasureString("ab\na"));
            Assert.Equal(font.MeasureString("W"), font.MeasureString("W\u2603"));
            // the icons the game draws: buttons, medals, objective marks
            foreach (var name in new[] { "Standard", "HUD_Small", "HUD_Big" })
                foreach (var icon in "\u03E8\u03E9\u03EA\u03EB\u03EC\u03ED\u03F4\u03F5\u03F7\u03F8")
                    Assert.True(BitmapFontManager.Fonts[name].MeasureString(icon.ToString()) > 0, name + " lacks U+" + ((int)icon).ToString("X4"));
        }

        [Fact]
        public void EveryLanguageKeyTheCodeUsesHasAText()
        {
            var root = new DirectoryInfo(System.AppContext.BaseDirectory);
            // Climbs from the test binaries' folder until a folder holds RedInvasionLP.sln, so the
            // test must run inside the solution's tree.
            while (!File.Exists(Path.Combine(root.FullName, "RedInvasionLP.sln")))
                root = root.Parent;
            // Scans every .cs file outside a tests folder for Texts["KEY"], "KEY".Translate() and
            // Translate("KEY"), with keys of capitals, digits, underscores and braces. Each match
            // fills only one group, so joining all three gives the key: "START_GAME".Translate()
            // sets group 2 to START_GAME and leaves groups 1 and 3 empty.
            var keys = Directory.GetFiles(root.FullName, "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "tests" + Path.DirectorySeparatorChar))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Texts\\[\"([A-Z0-9_{}]+)\"\\]|\"([A-Z0-9_{}]+)\"\\.Translate\\(\\)|Translate\\(\"([A-Z0-9_{}]+)\"\\)"))
                .Select(m => m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value)
                .Distinct().ToList();

            // Proves the scan found keys at all; on an empty list the next check would pass.
            Assert.Contains("START_GAME", keys);
            Assert.DoesNotContain(keys, k => !LanguageManager.Texts.ContainsKey(k));
        }

        [Fact]
        public void SettingsSurviveASaveAndANewLoad()
        {
            TestHost.NewSaveFolder();
            Quasar.Audio.SoundVolume = 0.3f;
            Quasar.Audio.MusicVolume = 0.9f;
            GameConfig.VibrationEnabled = false;
            GameConfig.CameraMode = GameCamera.CameraModes.Ortho;
            GameConfig.SaveConfig();

            // Values unlike the saved ones, so only LoadConfig can bring back the asserted ones.
            Quasar.Audio.SoundVolume = 1;
            Quasar.Audio.MusicVolume = 1;
            GameConfig.VibrationEnabled = true;
            GameConfig.CameraMode = GameCamera.CameraModes.Perspective;
            GameConfig.LoadConfig();

            Assert.Equal(0.3f, Quasar.Audio.SoundVolume, 3);
            Assert.Equal(0.9f, Quasar.Audio.MusicVolume, 3);
            Assert.False(Gamepad.VibrationEnabled);
            Assert.Equal(GameCamera.CameraModes.Ortho, GameConfig.CameraMode);
            // Vibration is static, so it is turned back on for the tests that follow.
            GameConfig.VibrationEnabled = true;
        }

        [Fact]
        public void KeyboardStandsInForTheController()
        {
            InputManager.ClearIndices();
            // MenuInteract reports a new press, not a held key: Enter is down in both updates, so
            // it is true after the first and false after the second, when it was already down.
            InputManager.Update(new KeyboardState(Keys.Enter));
            Assert.True(InputManager.MenuInteract());
            InputManager.Update(new KeyboardState(Keys.Enter));
            Assert.False(InputManager.MenuInteract());

            InputManager.Update(new KeyboardState(Keys.Escape, Keys.Left));
            Assert.True(InputManager.MenuCancel());
            Assert.True(InputManager.MenuLeftRepeat());
            Assert.Equal(new Vector2(-1, 0), InputManager.MenuMovement());

            InputManager.Update(new KeyboardState(Keys.Space));
            Assert.True(InputManager.MenuStart(PlayerIndex.One));
            Assert.True(Gamepad.Instance(PlayerIndex.One).Connected);
            // Releases every key so none stays held into a later test.
            InputManager.Update(new KeyboardState());
        }
    }
}
