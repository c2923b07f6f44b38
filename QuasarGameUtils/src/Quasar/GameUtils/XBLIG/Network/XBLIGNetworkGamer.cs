/*
 * Adapts XNA network gamers to the engine's INetworkGamer and ILocalNetworkGamer interfaces by
 * forwarding status properties and data transfer to the wrapped XNA objects. Instances are created
 * only inside this assembly, always together with their owning XBLIGSession. ReceiveData uses that
 * session to turn an XNA sender back into its wrapper. The local subclass casts the engine's
 * packet reader, packet writer and receiver arguments straight to the XNA-backed types in this
 * namespace. Any other implementation passed in throws InvalidCastException.
 */
using System;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Game;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Quasar.GameUtils.XBLIG.Game;

namespace Quasar.GameUtils.XBLIG.Network
{
    public class XBLIGNetworkGamer : XBLIGGamer, INetworkGamer
    {
        XBLIGSession session;
        /// <summary>
        /// This is the same object as the base class's gamer, stored at its network type so the
        /// forwarded properties need no cast.
        /// </summary>
        NetworkGamer gamer;
        /// <summary>
        /// A free slot where callers can attach their own data. Nothing in this class reads it.
        /// </summary>
        Object tag;

        internal XBLIGNetworkGamer(XBLIGSession session, NetworkGamer gamer)
            : base(gamer)
        {
            this.session = session;
            this.gamer = gamer;
        }

        internal XBLIGSession XNASession { get { return session; } }
        public NetworkGamer NetworkGamer { get { return gamer; } }

        #region INetworkGamer Members

        /// <summary>
        /// The wrapper itself serves as the IGamer, because it derives from XBLIGGamer.
        /// </summary>
        public IGamer Gamer { get { return this; } }

        public Session Session { get { return session; } }
        public bool HasVoice { get { return gamer.HasVoice; } }
        public bool IsHost { get { return gamer.IsHost; } }
        public bool IsTalking { get { return gamer.IsTalking; } }
        public bool IsLocal { get { return gamer.IsLocal; } }
        public byte Id { get { return gamer.Id; } }
        public TimeSpan RoundtripTime { get { return gamer.RoundtripTime; } }

        public void RemoveFromSession()
        {
            // Acts on the gamer's machine rather than on this gamer alone.
            gamer.Machine.RemoveFromSession();
        }

        public bool IsDisposed
        {
            get { return gamer.IsDisposed; }
        }

        public bool IsReady
        {
            get
            {
                return gamer.IsReady;
            }
            set
            {
                gamer.IsReady = value;
            }
        }

        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        #endregion
    }

    public class XBLIGLocalNetworkGamer : XBLIGNetworkGamer, ILocalNetworkGamer
    {
        LocalNetworkGamer localGamer;
        ISignedInGamer igamer;

        internal XBLIGLocalNetworkGamer(XBLIGSession session, LocalNetworkGamer gamer)
            : base(session, gamer)
        {
            this.localGamer = gamer;
            // Looks up the engine's signed-in gamer once, by its XNA player index, when the
            // wrapper is built. Later sign-in changes are not picked up.
            this.igamer = PlatformInterface.Instance.GetGamer(localGamer.SignedInGamer.PlayerIndex);
        }

        #region ILocalNetworkGamer Members

        public bool IsDataAvailable
        {
            get { return localGamer.IsDataAvailable; }
        }

        public void SendData(IPacketWriter packetWriter, Quasar.GameUtils.Network.SendDataOptions sendOptions)
        {
            // The options are translated through XBLIGNetworkInterface.SendDataOptions, so
            // Required is sent as XNA Reliable.
            localGamer.SendData(((XNAPacketWriter)packetWriter).PacketWriter, XBLIGNetworkInterface.SendDataOptions(sendOptions));
        }

        public void SendData(IPacketWriter packetWriter, Quasar.GameUtils.Network.SendDataOptions sendOptions, INetworkGamer receiver)
        {
            // The receiver must be an XBLIGNetworkGamer, because the target is its underlying XNA
            // NetworkGamer.
            localGamer.SendData(((XNAPacketWriter)packetWriter).PacketWriter, XBLIGNetworkInterface.SendDataOptions(sendOptions), ((XBLIGNetworkGamer)receiver).NetworkGamer);
        }

        public int ReceiveData(IPacketReader packetReader, out INetworkGamer sender)
        {
            NetworkGamer gamerSender;
            // XNA fills the wrapped PacketReader and reports the sender as an XNA gamer. The
            // session maps that sender to its wrapper, and the returned count is passed through
            // unchanged.
            int value = localGamer.ReceiveData(((XNAPacketReader)packetReader).PacketReader, out gamerSender);
            sender = XNASession.GetGamerFor(gamerSender);
            return value;
        }

        public void SendPartyInvites()
        {
            localGamer.SendPartyInvites();
        }

        public ISignedInGamer SignedInGamer
        {
            get { return igamer; }
        }

        #endregion

    }
}
