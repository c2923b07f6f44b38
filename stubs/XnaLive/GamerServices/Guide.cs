// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.Guide (the Xbox LIVE guide, sign-in and marketplace),
// which MonoGame lacks. Signing in makes a profile named after the user's login; the game is unpaid (trial) unless
// a test sets SimulateTrialMode; the marketplace sells nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Whether the game runs as a trial. No billing service stands behind this stand-in, so it stays unpaid
        /// unless a test sets it.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>
        /// The guide never covers the game: its screens complete at once.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Signs in a profile at the first free player index. With onlineOnly it is signed in to this stand-in's LIVE,
        /// otherwise it is a local offline profile.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (Gamer.SignedInGamers[index] != null)
                    continue;

                string gamertag = Environment.UserName + (index == PlayerIndex.One ? "" : ((int)index + 1).ToString());
                SignedInGamer gamer = new SignedInGamer(gamertag, index, onlineOnly);
                Gamer.SignedInGamers.Set(index, gamer);
                SignedInGamer.RaiseSignedIn(gamer);
                return;
            }
        }

        public static void ShowGamerCard(PlayerIndex player, Gamer gamer)
        {
        }

        /// <summary>
        /// Opens the marketplace, where nothing is sold: the game stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// There is no LIVE messaging behind this stand-in; a message to friends goes nowhere.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }
    }

    /// <summary>
    /// The component that runs the gamer services in a game; this stand-in's services need no running.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
