// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net enumerations, session properties and event arguments,
// which MonoGame lacks.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    /// <summary>
    /// The values a session is searched by; a value left null matches any.
    /// </summary>
    public class NetworkSessionProperties : IEnumerable<int?>
    {
        readonly int?[] values = new int?[8];

        public int Count { get { return values.Length; } }

        public int? this[int index] { get { return values[index]; } set { values[index] = value; } }

        /// <summary>
        /// Whether a session of these properties is one searched for with the others.
        /// </summary>
        internal bool Matches(NetworkSessionProperties searched)
        {
            if (searched == null)
                return true;
            for (int i = 0; i < values.Length; i++)
                if (searched.values[i].HasValue && searched.values[i] != values[i])
                    return false;
            return true;
        }

        internal NetworkSessionProperties Copy()
        {
            NetworkSessionProperties copy = new NetworkSessionProperties();
            values.CopyTo(copy.values, 0);
            return copy;
        }

        public IEnumerator<int?> GetEnumerator()
        {
            return ((IEnumerable<int?>)values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class HostChangedEventArgs : EventArgs
    {
        public HostChangedEventArgs(NetworkGamer oldHost, NetworkGamer newHost) { OldHost = oldHost; NewHost = newHost; }
        public NetworkGamer OldHost { get; private set; }
        public NetworkGamer NewHost { get; private set; }
    }

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
