// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net gamers, which MonoGame lacks. A gamer of a session as one
// session object sees it; the local ones send packets that the other gamers of the session receive.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession Session;
        internal readonly NetworkSession.Member Member;

        internal NetworkGamer(NetworkSession session, NetworkSession.Member member)
            : base(member.SignedInGamer.Gamertag)
        {
            Session = session;
            Member = member;
            Machine = new NetworkMachine(this);
        }

        public byte Id { get { return Member.Id; } }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }

        public bool IsHost { get { return Session.Shared.Host == Member; } }

        public bool HasVoice { get { return false; } }

        public bool IsTalking { get { return false; } }

        public TimeSpan RoundtripTime { get { return TimeSpan.Zero; } }

        public bool IsReady { get { return Member.Ready; } set { Member.Ready = value; } }

        public bool IsDisposed { get; internal set; }

        public object Tag { get; set; }

        public NetworkMachine Machine { get; private set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<byte, byte[]>> Inbox = new Queue<KeyValuePair<byte, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, NetworkSession.Member member)
            : base(session, member)
        {
        }

        public SignedInGamer SignedInGamer { get { return Member.SignedInGamer; } }

        public bool IsDataAvailable { get { return Inbox.Count > 0; } }

        /// <summary>
        /// Sends what the writer holds to every other gamer of the session, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] packet = data.TakeData();
            foreach (NetworkSession.Member member in Session.Shared.Members)
                if (member != Member)
                    member.Deliver(Id, packet);
        }

        /// <summary>
        /// Sends what the writer holds to the gamer, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            recipient.Member.Deliver(Id, data.TakeData());
        }

        /// <summary>
        /// Puts the next packet received in the reader; tells who sent it. Returns its size.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte, byte[]> packet = Inbox.Dequeue();
            data.Load(packet.Value);
            sender = Session.FindGamerById(packet.Key);
            return packet.Value.Length;
        }

        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }

        /// <summary>
        /// There are no parties in this stand-in's LIVE: no invite is sent.
        /// </summary>
        public void SendPartyInvites()
        {
        }
    }

    /// <summary>
    /// The machine a gamer plays on.
    /// </summary>
    public class NetworkMachine
    {
        readonly NetworkGamer gamer;

        internal NetworkMachine(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// The host takes the machine's gamers out of the session.
        /// </summary>
        public void RemoveFromSession()
        {
            gamer.Member.Owner.Leave(NetworkSessionEndReason.RemovedByHost);
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : NetworkGamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }
}
