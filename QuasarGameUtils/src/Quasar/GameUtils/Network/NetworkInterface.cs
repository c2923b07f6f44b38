using System;
using System.Collections.Generic;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Network
{
    /// <summary>
    /// What the game asks of the platform's network: to create, find and join sessions. A platform layer derives
    /// from it and makes itself the Instance.
    /// </summary>
    public abstract class NetworkInterface
    {
        /// <summary>
        /// Set by the derived platform layer, and null until one does.
        /// </summary>
        protected static NetworkInterface instance;

        public static NetworkInterface Instance { get { return instance; } }

        /// <summary>
        /// The properties made here are what Create and Find take.
        /// </summary>
        public abstract ISessionProperties CreateSessionProperties();

        public abstract Session Create(SessionType sessionType, List<ISignedInGamer> players, int playerNumber, int privateSlots, ISessionProperties properties);

        public abstract IAvailableSessionCollection Find(SessionType sessionType, List<ISignedInGamer> players, ISessionProperties properties);

        /// <summary>
        /// How many sessions the last Find found.
        /// </summary>
        public abstract int FoundSessions { get; }

        public abstract Session Join(IAvailableSession availableSession);

        public abstract Session JoinInvited(List<ISignedInGamer> players);

        public abstract Session JoinByAddress(List<ISignedInGamer> players, string text);

        /// <summary>
        /// The handler gets an InviteAcceptedArgs that carries the signed-in gamer.
        /// </summary>
        public abstract void RegisterInviteAccepted(Action<object, InviteAcceptedArgs> eventHandler);
    }
}
