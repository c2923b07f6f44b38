/*
 * Checks the platform layer: signing in through Guide raises SignedIn and registers the gamer, and
 * CampaignUnlockData keeps medals in the save folder, writing nothing in trial and falling back
 * from a damaged data file to its backup. Tests that leave trial mode set Guide.SimulateTrialMode
 * back to true in finally, the state the rest of the tests run in.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RedInvasionLP.Logic.Mode.Campaign;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void SignInMakesThePlayerSignedInAndCallsThePlatformBack()
        {
            var platform = TestHost.Platform;
            PlayerIndex? signedIn = null;
            platform.SignedIn += (index, gamer) => signedIn = index;

            // One sign-in pane, not limited to online profiles.
            Guide.ShowSignIn(1, false);

            Assert.NotNull(signedIn);
            Assert.True(Quasar.GameUtils.Player.Player.IsSignedIn(signedIn.Value));
            Assert.Equal(signedIn.Value, platform.GetGamer(signedIn.Value).PlayerIndex);
            Assert.Contains(platform.GetGamer(signedIn.Value), platform.SignedGamers);
            Assert.True(platform.IsTrial);
        }

        [Fact]
        public void MedalsAreSavedAndReadBackButNotInTrial()
        {
            var folder = TestHost.NewSaveFolder();
            var player = TestHost.SignedInPlayerWithDevice();

            var trial = new CampaignUnlockData(player);
            // Check reports an unlock even in trial, but Save is expected to write no .xml file
            // there.
            Assert.True(trial.Check(0, 0, 20, 1000));
            trial.Save(true);
            Assert.False(Directory.Exists(folder) && Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories).Length > 0);

            Guide.SimulateTrialMode = false;
            try
            {
                var data = new CampaignUnlockData(player);
                Assert.Equal(0, data.TotalMedals);
                // Level 0 with (20, 1000) unlocks three medals, as the read-back shows; repeating
                // it with (0, 0) unlocks nothing; level 1 with (0, 0) gains one, so the total is
                // 4.
                Assert.True(data.Check(0, 0, 20, 1000));
                Assert.False(data.Check(0, 0, 0, 0));
                Assert.True(data.Check(0, 1, 0, 0));
                Assert.Equal(4, data.TotalMedals);
                data.Save(true);

                var readBack = new CampaignUnlockData(player);
                Assert.Equal(4, readBack.TotalMedals);
                Assert.Equal(3, readBack.GetWorldData(0).GetLevelData(0).MedalsUnlocked);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void DamagedSaveFallsBackToTheBackupThenToNoMedals()
        {
            var folder = TestHost.NewSaveFolder();
            var player = TestHost.SignedInPlayerWithDevice();
            Guide.SimulateTrialMode = false;
            try
            {
                var data = new CampaignUnlockData(player);
                data.Check(0, 0, 0, 0);
                data.Save(true);
                data.Check(0, 1, 20, 1000);
                data.Save(true);

                // The two saves leave a backup that holds the first, with one medal; breaking the
                // data file makes the load use it, and emptying the backup as well leaves no
                // medals.
                var container = Directory.GetDirectories(folder)[0];
                File.WriteAllText(Path.Combine(container, "campaign_data.xml"), "<Unlock><Worlds>");
                Assert.Equal(1, new CampaignUnlockData(player).TotalMedals);

                File.WriteAllText(Path.Combine(container, "campaign_backup.xml"), "");
                Assert.Equal(0, new CampaignUnlockData(player).TotalMedals);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
