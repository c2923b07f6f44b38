using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI;

namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// What the game asks of the platform it runs on: its gamers and their sign-in, the trial and the purchase,
    /// the guide and messaging. A platform layer derives from it and makes itself the Instance.
    /// </summary>
    public abstract class PlatformInterface
    {
        #region Instance

        /// <summary>
        /// Set by the derived platform layer. It stays null when there is none, and BaseGame checks
        /// for that.
        /// </summary>
        protected static PlatformInterface instance;

        public static PlatformInterface Instance { get { return instance; } }

        #endregion

        #region Gamers

        /// <summary>
        /// The signed-in gamer at each player index, or null.
        /// </summary>
        protected ISignedInGamer[] gamers = new ISignedInGamer[4];

        protected List<ISignedInGamer> signedGamers = new List<ISignedInGamer>();

        /// <summary>
        /// Called by the platform layer when a profile signs in.
        /// </summary>
        public Action<PlayerIndex, ISignedInGamer> SignedIn;

        /// <summary>
        /// Called by the platform layer when a profile signs out.
        /// </summary>
        public Action<PlayerIndex, ISignedInGamer> SignedOut;

        public ISignedInGamer GetGamer(PlayerIndex playerIndex)
        {
            // PlayerIndex One to Four maps to 0 to 3, the four slots of the array.
            return gamers[(int)playerIndex];
        }

        public List<ISignedInGamer> SignedGamers { get { return signedGamers; } }

        #endregion

        #region Platform

        public abstract void ShowSignIn(int paneCount, bool onlineOnly);

        public abstract void ShowGamerCard(PlayerIndex who, IGamer gamer);

        /// <summary>
        /// Called once a frame.
        /// </summary>
        public abstract void Update();

        public abstract bool IsTrial { get; }

        /// <summary>
        /// The guide is the platform's own overlay shown over the game.
        /// </summary>
        public abstract bool IsGuideVisible { get; }

        public abstract bool SupportsInGameUnlock { get; }
        public abstract bool SupportsUnlock { get; }
        public abstract bool SupportsFriends { get; }
        public abstract bool HasMessaging { get; }

        /// <summary>
        /// Tries to buy the full game, telling the player on the layout when it can't.
        /// </summary>
        public abstract void TryBuy(PlayerIndex who, Layout layout);

        public abstract bool TryBuy(PlayerIndex who);

        public abstract bool CanSendMessages(PlayerIndex who);

        public abstract bool SendToFriends(PlayerIndex who, string message);

        #endregion
    }
}
