/*
 * Drives the game through the campaign's menus with a GameDriver that presses keys and runs
 * frames. Each test reaches level select and may start the first level of the current world. It
 * then forces a win or a loss on the Stage and checks the results, the medals recorded and which
 * levels unlock. It also checks that trial mode refuses levels and worlds. The tests share static
 * game state: the player's sign-in, GameManager's current game and persistent data, and
 * Guide.SimulateTrialMode, which one test turns off and sets back to true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Language;
using RedInvasionLP.Logic.Mode.Campaign;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Sections;
using RedInvasionLP.Template.Controls;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class CampaignTests
    {
        static GameDriver ToLevelSelect()
        {
            var driver = new GameDriver();
            // Sign-in is static, so a test that ran earlier in the same process may already have
            // signed player one in, and then no extra Enter is needed.
            if (!Quasar.GameUtils.Player.Player.IsSignedIn(PlayerIndex.One))
                driver.Press(Keys.Enter);
            driver.Press(Keys.Enter, Keys.Enter);
            Assert.IsType<LevelSelectSection>(driver.Section);
            return driver;
        }

        static Stage PlayFirstLevel(GameDriver driver)
        {
            driver.Press(Keys.Enter);
            driver.RunUntil(() => driver.Section is StageSection);
            var stage = (Stage)GameManager.CurrentGame.Stage;
            // Enter on a fresh level select starts the level at index 0 of the persistent data's
            // current world, and the stage opens by showing its message.
            Assert.Same(((CampaignPersistentGameData)GameManager.PersistentData).CurrentWorld.Levels[0], stage.LevelDefinition);
            Assert.Equal(StageState.ShowingMessage, stage.StageState);
            // Space dismisses the opening message, which moves the stage from ShowingMessage to
            // Playing, so WinGame and LoseGame act on a running stage.
            driver.Press(Keys.Space);
            Assert.Equal(StageState.Playing, stage.StageState);
            return stage;
        }

        static LevelSelect LevelSelectOf(GameDriver driver)
        {
            return (LevelSelect)((GUISection)driver.Section).Layout.ActiveControl;
        }

        [Fact]
        public void WonStageRecordsItsMedalsAndUnlocksTheNextLevels()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                var driver = ToLevelSelect();
                // Level 2 starts out locked, so its being available after the win shows that the
                // win unlocked it.
                Assert.False(LevelSelectOf(driver).IsLevelAvailable(2));
                var stage = PlayFirstLevel(driver);

                stage.WinGame();
                driver.RunUntil(() => driver.Section is ResultsSection);
                Assert.Equal(3, ((CampaignPersistentGameData)GameManager.PersistentData).CampaignUnlockData.TotalMedals);
                // A CampaignUnlockData built anew for player one also reports 3 medals, so the win
                // reached beyond the in-memory persistent data object.
                Assert.Equal(3, new CampaignUnlockData(PlayerIndex.One).TotalMedals);

                driver.Press(Keys.Escape);
                Assert.True(LevelSelectOf(driver).IsLevelAvailable(2));
            }
            finally
            {
                // This runs in finally, so trial simulation is back on even when an assertion
                // fails, as the trial test expects levels past 3 to be locked.
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void LostStageOffersRetry()
        {
            var driver = ToLevelSelect();
            var stage = PlayFirstLevel(driver);
            stage.LoseGame();
            driver.RunUntil(() => driver.Section is ResultsSection);
            Assert.Equal(0, ((CampaignPersistentGameData)GameManager.PersistentData).CampaignUnlockData.TotalMedals);

            // Enter on the results of a lost stage retries: a new Stage object is built for the
            // same level definition.
            driver.Press(Keys.Enter);
            driver.RunUntil(() => driver.Section is StageSection);
            Assert.NotSame(stage, GameManager.CurrentGame.Stage);
            Assert.Same(stage.LevelDefinition, ((Stage)GameManager.CurrentGame.Stage).LevelDefinition);
        }

        [Fact]
        public void TrialRefusesLevelsAndWorldsOutsideTheTrial()
        {
            var driver = ToLevelSelect();
            Assert.True(LevelSelectOf(driver).IsLevelAvailable(3));
            Assert.False(LevelSelectOf(driver).IsLevelAvailable(4));

            // Picking a level outside the trial keeps level select and opens a dialog titled with
            // the translated TRIAL_MODE; two Escapes close it and go back to world select.
            driver.Press(Keys.Right, Keys.Right, Keys.Enter);
            Assert.IsType<LevelSelectSection>(driver.Section);
            Assert.Equal("TRIAL_MODE".Translate(), ((GUISection)driver.Section).Layout.Dialog.Title);
            driver.Press(Keys.Escape, Keys.Escape);
            Assert.IsType<WorldSelectSection>(driver.Section);

            // Moving to the next world and pressing Enter stays on world select, with a dialog
            // whose text is the translated NOT_AVAILABLE_IN_TRIAL.
            driver.Press(Keys.Right, Keys.Enter);
            Assert.IsType<WorldSelectSection>(driver.Section);
            Assert.Equal("NOT_AVAILABLE_IN_TRIAL".Translate(), ((GUISection)driver.Section).Layout.Dialog.Text);
        }
    }
}
