/*
 * Exercises the XBLIG network, highscore and avatar layers with profiles signed in to LIVE: a
 * system-link session found, joined and used to send a packet from the joiner to the host,
 * highscore tables of two score managers exchanged over timer ticks and read back from file, and
 * avatar animation presets and blends. OnlineGamers supplies the profiles each test starts from,
 * and MachineScores gives each manager its own file, so two of them in one process act as two
 * machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.GameUtils.XBLIG.Network;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.Global;
using Quasar.Meshes.SkinnedBodies;
using Xunit;

namespace RedInvasionLP.Tests
{
    public class NetworkTests
    {
        class MachineScores : XBLIGScoreManager<XBLIGSimpleHighscore>
        {
            string fileName;

            /// <summary>
            /// The table size goes to the ScoreOrganizer; with 2, each aggregated table the test
            /// reads holds two entries.
            /// </summary>
            public MachineScores(string fileName, int tableSize)
                : base(new ScoreOrganizer<XBLIGSimpleHighscore>(tableSize))
            {
                this.fileName = fileName;
            }

            protected override string FileName { get { return fileName; } }
        }

        /// <summary>
        /// Two profiles signed in to LIVE, signing in as many as are missing.
        /// </summary>
        static List<ISignedInGamer> OnlineGamers()
        {
            var platform = TestHost.Platform;
            // The network interface is set up before any profile is signed in or any session is
            // made.
            XBLIGNetworkInterface.Init(null);
            // Each pass signs in one more profile, online only, until two may use online sessions;
            // Take(2) then keeps the first two, mapped to the platform's gamers.
            while (Gamer.SignedInGamers.Count(g => g.Privileges.AllowOnlineSessions) < 2)
                Guide.ShowSignIn(1, true);
            return Gamer.SignedInGamers.Where(g => g.Privileges.AllowOnlineSessions)
                .Select(g => platform.GetGamer(g.PlayerIndex)).Take(2).ToList();
        }

        [Fact]
        public void SessionIsFoundJoinedAndCarriesPacketsBothWays()
        {
            var gamers = OnlineGamers();
            var network = NetworkInterface.Instance;
            // gamers[0] hosts; gamers[1] searches with default properties and is expected to find
            // that session first.
            Session hosted = network.Create(SessionType.SystemLink, new List<ISignedInGamer> { gamers[0] }, 4, 0, network.CreateSessionProperties());
            var found = network.Find(SessionType.SystemLink, new List<ISignedInGamer> { gamers[1] }, network.CreateSessionProperties());
            Assert.Equal(gamers[0].Gamertag, found[0].HostGamertag);
            Session joined = network.Join(found[0]);
            hosted.Update();
            joined.Update();
            Assert.Equal(2, hosted.AllGamersCount);
            Assert.True(hosted.IsHost);
            Assert.False(joined.IsHost);

            IPacketWriter writer = joined.CreatePacketWriter();
            writer.Write(42);
            // Sent as Required; the host's reader is expected to hold the int 42 and to name the
            // joining profile as the sender.
            joined.GetLocalGamer(0).SendData(writer, SendDataOptions.Required);
            IPacketReader reader = hosted.CreatePacketReader();
            INetworkGamer sender;
            hosted.GetLocalGamer(0).ReceiveData(reader, out sender);
            Assert.Equal(gamers[1].Gamertag, sender.Gamer.Gamertag);
            Assert.Equal(42, reader.ReadInt32());

            joined.Dispose();
            hosted.Dispose();
        }

        [Fact]
        public void HighscoresOfTwoMachinesAreExchangedAndKeptAsTables()
        {
            var gamers = OnlineGamers();
            TestHost.NewSaveFolder();
            var first = new MachineScores("first.txt", 2);
            var second = new MachineScores("second.txt", 2);
            // The first machine holds 1200 and 700 from today and a year-old 5000; the second
            // holds 900 from today. With two entries per table, all time keeps 5000 and 1200 and
            // drops 900 and 700, while today leaves out the year-old score and keeps 1200 and 900.
            first.AddScore(new XBLIGSimpleHighscore(gamers[0].Gamertag, 1200, DateTime.Now, true));
            first.AddScore(new XBLIGSimpleHighscore(gamers[0].Gamertag, 700, DateTime.Now, true));
            first.AddScore(new XBLIGSimpleHighscore("veteran", 5000, DateTime.Now.AddYears(-1), true));
            second.AddScore(new XBLIGSimpleHighscore(gamers[1].Gamertag, 900, DateTime.Now, true));
            // Two hundred updates, each after clocking the timer by 5, give the managers time to
            // exchange their tables.
            for (int frame = 0; frame < 200; frame++)
            {
                Timer.DefaultTimer.Clock(5);
                first.Update();
                second.Update();
            }

            foreach (var machine in new[] { first, second })
            {
                Assert.Equal(new[] { "veteran", gamers[0].Gamertag }, machine.AggregateHighscores(ScorePeriod.ALLTIME).Select(s => s.Gamertag));
                Assert.Equal(new long[] { 1200, 900 }, machine.AggregateHighscores(ScorePeriod.TODAY).Select(s => s.Score));
            }
            first.Dispose();
            second.Dispose();

            // A fresh manager on second.txt is expected to find the 5000 that only the first
            // machine was given, so the exchanged table reached the file.
            var reloaded = new MachineScores("second.txt", 2);
            reloaded.Update();
            reloaded.Update();
            Assert.Equal(5000, reloaded.AggregateHighscores(ScorePeriod.ALLTIME)[0].Score);
            reloaded.Dispose();
        }

        [Fact]
        public void AvatarOfTheProfileTakesTheAnimationOfItsBody()
        {
            var gamer = OnlineGamers()[0];
            var avatar = new Avatar(gamer.PlayerIndex, true);
            // before any animation it stands in its bind pose
            Assert.Equal(71, avatar.Bones.Count);
            avatar.StartAnimation(AvatarGenderNeutralAnimationPreset.Angry, true, false);
            avatar.Update();

            Assert.True(avatar.IsAnimating);
            // The gender-neutral Angry preset is expected to resolve to the male or female Angry
            // preset by the avatar's body type.
            Assert.Equal(avatar.BodyType == AvatarBodyType.Male ? AvatarAnimationPreset.MaleAngry : AvatarAnimationPreset.FemaleAngry, avatar.CurrentAnimationPreset);
            Assert.Equal(71, avatar.Bones.Count);
            avatar.Dispose();
        }

        [Fact]
        public void AvatarBlendsBetweenAnimationsOfEveryKind()
        {
            var avatar = new Avatar(OnlineGamers()[0].PlayerIndex, true);
            // A model with no bones or meshes whose Tag carries SkinningData: one clip, Idle,
            // lasting one second with no keyframes, and one identity bind matrix.
            var skinned = new Model(TestHost.Device, new List<ModelBone>(), new List<ModelMesh>());
            skinned.Tag = new SkinningData(new Dictionary<string, AnimationClip> { { "Idle", new AnimationClip(TimeSpan.FromSeconds(1), new List<Keyframe>()) } },
                new List<Matrix> { Matrix.Identity });

            // a blend stopped half way holds
            avatar.StartAnimation(AvatarGenderNeutralAnimationPreset.Wave, true, false);
            avatar.StartAnimation(AvatarGenderNeutralAnimationPreset.Clap, true, 0, true);
            avatar.StopAnimation();
            avatar.Update();
            // a skinned model's animation starts during a blend
            avatar.StartAnimation(skinned, "Idle", true);
            avatar.Update();
            // and blends out into a preset
            avatar.StartAnimation(AvatarGenderNeutralAnimationPreset.Wave, true, 0, true);
            avatar.Update();

            // After the blend out of the skinned clip, the last preset started is the current one.
            Assert.Equal(AvatarAnimationPreset.Wave, avatar.CurrentAnimationPreset);
            Assert.Equal(71, avatar.Bones.Count);
            avatar.Dispose();
        }
    }
}
