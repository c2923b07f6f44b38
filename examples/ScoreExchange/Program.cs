/*
 * Exercises the game's platform services from a console. The save directory is moved to a temp
 * folder, and the platform and network interfaces are initialized on one XNAGame. It then signs in
 * two profiles and passes a string packet from a hosted session to a joined one. Next it runs two
 * per-machine score managers through 200 timer ticks and prints their scores, and it ends by
 * animating the first profile's avatar. Later sections read the gamers signed in first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Avatar;
using Quasar.GameUtils.XBLIG.Game;
using Quasar.GameUtils.XBLIG.Network;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.Global;

namespace ScoreExchange
{
    /// <summary>
    /// The highscores of one machine, kept in a file of its own.
    /// </summary>
    class MachineScores : XBLIGScoreManager<XBLIGSimpleHighscore>
    {
        string fileName;

        public MachineScores(string fileName)
            : base(new ScoreOrganizer<XBLIGSimpleHighscore>(10))
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Each instance gets its own file, so the two managers that Main keeps in one process do
        /// not share storage.
        /// </summary>
        protected override string FileName { get { return fileName; } }
    }

    static class Program
    {
        static void Main()
        {
            // Set before the game and interfaces are created, so code that reads this variable
            // afterward finds the temp folder.
            Environment.SetEnvironmentVariable("REDINVASION_SAVE_DIR", Path.Combine(Path.GetTempPath(), "ScoreExchange"));
            XNAGame game = new XNAGame();
            XBLIGPlatformInterface.Init(game);
            // Both interfaces are initialized before PlatformInterface.Instance and
            // NetworkInterface.Instance are read below.
            XBLIGNetworkInterface.Init(game);

            // two profiles signed in to LIVE
            Guide.ShowSignIn(1, true);
            // The Guide used here signs in at the first free player index, so this second call
            // fills PlayerIndex.Two.
            Guide.ShowSignIn(1, true);
            ISignedInGamer first = PlatformInterface.Instance.GetGamer(PlayerIndex.One);
            ISignedInGamer second = PlatformInterface.Instance.GetGamer(PlayerIndex.Two);
            Console.WriteLine("Signed in: " + first.Gamertag + ", " + second.Gamertag);

            // a session created by one, found and joined by the other
            NetworkInterface network = NetworkInterface.Instance;
            Session hosted = network.Create(SessionType.TwoPlayerMatch, new List<ISignedInGamer> { first }, 4, 0, network.CreateSessionProperties());
            IAvailableSessionCollection found = network.Find(SessionType.TwoPlayerMatch, new List<ISignedInGamer> { second }, network.CreateSessionProperties());
            // Takes the first session Find returned, so at least one session must be listed.
            Session joined = network.Join(found[0]);
            hosted.Update();
            joined.Update();
            Console.WriteLine("Session of " + found[0].HostGamertag + " joined: " + hosted.AllGamersCount + " gamers");

            IPacketWriter writer = hosted.CreatePacketWriter();
            writer.Write("hello from " + first.Gamertag);
            hosted.GetLocalGamer(0).SendData(writer, SendDataOptions.ReliableInOrder);
            IPacketReader reader = joined.CreatePacketReader();
            INetworkGamer sender;
            // Fills the reader with the next received packet and sets sender; ReadString then
            // reads the string written by the host.
            joined.GetLocalGamer(0).ReceiveData(reader, out sender);
            Console.WriteLine(sender.Gamer.Gamertag + " says: " + reader.ReadString());
            joined.Dispose();
            hosted.Dispose();

            // two machines' highscores exchanged through a session
            MachineScores scoresOfFirst = new MachineScores("first.txt");
            MachineScores scoresOfSecond = new MachineScores("second.txt");
            scoresOfFirst.AddScore(new XBLIGSimpleHighscore(first.Gamertag, 1200, DateTime.Now, true));
            scoresOfSecond.AddScore(new XBLIGSimpleHighscore(second.Gamertag, 900, DateTime.Now, true));
            for (int frame = 0; frame < 200; frame++)
            {
                // The default timer advances by 5 on each of the 200 iterations, 1000 in total,
                // and both managers are updated after every tick.
                Timer.DefaultTimer.Clock(5);
                scoresOfFirst.Update();
                scoresOfSecond.Update();
            }
            Print("First machine", scoresOfFirst);
            Print("Second machine", scoresOfSecond);
            scoresOfFirst.Dispose();
            scoresOfSecond.Dispose();

            // the avatar of a signed-in profile
            Avatar avatar = new Avatar(PlayerIndex.One, true);
            avatar.StartAnimation(AvatarGenderNeutralAnimationPreset.Wave, true, false);
            avatar.Update();
            Console.WriteLine("Avatar of " + first.Gamertag + ": " + avatar.BodyType + ", " + avatar.Bones.Count + " bones");
        }

        /// <summary>
        /// Writes the machine label, then every all-time aggregated highscore as gamertag and score
        /// on one line, and ends the line.
        /// </summary>
        static void Print(string machine, MachineScores scores)
        {
            Console.Write(machine + " knows:");
            foreach (XBLIGSimpleHighscore score in scores.AggregateHighscores(ScorePeriod.ALLTIME))
                Console.Write(" " + score.Gamertag + " " + score.Score);
            Console.WriteLine();
        }
    }
}
