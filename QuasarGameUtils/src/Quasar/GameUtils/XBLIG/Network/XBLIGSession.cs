/*
 * Adapts an XNA NetworkSession to the library's abstract Session. The constructor subscribes to
 * six XNA session events and re-raises each one through the matching base-class On* method with
 * Quasar event args. Properties and methods forward straight to the wrapped session. Gamers are
 * translated through GetGamerFor, which keeps one wrapper per XNA gamer in its Tag, so repeated
 * lookups for the same gamer return the same object. Dispose releases the wrapped session once and
 * clears the field before the base class disposes.
 */
using System;

using Quasar.GameUtils.Network;

using XNA = Microsoft.Xna.Framework.Net;

namespace Quasar.GameUtils.XBLIG.Network
{
    class XBLIGSession : Session
    {
        /// <summary>
        /// Owned by this wrapper: Dispose disposes it and then clears the reference.
        /// </summary>
        private XNA.NetworkSession session;

        public XBLIGSession(XNA.NetworkSession session)
        {
            this.session = session;

            // Each XNA event is routed to a private handler that converts its arguments and calls
            // the base-class On* method.
            session.GameEnded += new EventHandler<XNA.GameEndedEventArgs>(session_GameEnded);
            session.GamerJoined += new EventHandler<XNA.GamerJoinedEventArgs>(session_GamerJoined);
            session.GamerLeft += new EventHandler<XNA.GamerLeftEventArgs>(session_GamerLeft);
            session.GameStarted += new EventHandler<XNA.GameStartedEventArgs>(session_GameStarted);
            session.HostChanged += new EventHandler<XNA.HostChangedEventArgs>(session_HostChanged);
            session.SessionEnded += new EventHandler<XNA.NetworkSessionEndedEventArgs>(session_SessionEnded);

            // Exposes the XNA session's properties through the base-class field sessionProperties.
            sessionProperties = new XBLIGSessionProperties(session.SessionProperties);
        }

        private void session_SessionEnded(object sender, XNA.NetworkSessionEndedEventArgs e)
        {
            // XBLIGNetworkInterface.EndReason translates the XNA end reason into the library's
            // value.
            OnSessionEnded(new Quasar.GameUtils.Network.SessionEndedEventArgs(XBLIGNetworkInterface.EndReason(e.EndReason)));
        }

        private void session_HostChanged(object sender, XNA.HostChangedEventArgs e)
        {
            // GetGamerFor reuses the cached wrapper, so handlers can compare the new host against
            // gamers they already hold by reference.
            OnHostChanged(new Quasar.GameUtils.Network.HostChangedEventArgs(GetGamerFor(e.NewHost)));
        }

        private void session_GameStarted(object sender, XNA.GameStartedEventArgs e)
        {
            OnGameStarted(new Quasar.GameUtils.Network.GameStartedEventArgs());
        }

        private void session_GamerLeft(object sender, XNA.GamerLeftEventArgs e)
        {
            OnGamerLeft(new Quasar.GameUtils.Network.GamerLeftEventArgs(GetGamerFor(e.Gamer)));
        }

        private void session_GamerJoined(object sender, XNA.GamerJoinedEventArgs e)
        {
            OnGamerJoined(new Quasar.GameUtils.Network.GamerJoinedEventArgs(GetGamerFor(e.Gamer)));
        }

        private void session_GameEnded(object sender, XNA.GameEndedEventArgs e)
        {
            OnGameEnded(new Quasar.GameUtils.Network.GameEndedEventArgs());
        }

        public override IPacketReader CreatePacketReader()
        {
            // Each call builds a new XNA PacketReader, so callers never share a reader.
            return new XNAPacketReader(new XNA.PacketReader());
        }

        public override IPacketWriter CreatePacketWriter()
        {
            return new XNAPacketWriter(new XNA.PacketWriter());
        }

        /// <summary>
        /// Returns null for null input. Otherwise it reuses the wrapper stored in Tag. On first
        /// sight a local gamer gets an XBLIGLocalNetworkGamer and a remote gamer gets an
        /// XBLIGNetworkGamer, and the new wrapper is stored in Tag so later calls find the same
        /// object.
        /// </summary>
        public XBLIGNetworkGamer GetGamerFor(XNA.NetworkGamer gamer)
        {
            if (gamer == null)
                return null;

            // Tag must hold a wrapper created here; any other object would fail this cast.
            if (gamer.Tag != null)
                return (XBLIGNetworkGamer)gamer.Tag;

            // Local gamers are checked first because LocalNetworkGamer derives from NetworkGamer.
            // Storing the local wrapper type lets the LocalNetworkGamer overload cast the same Tag
            // back.
            if (gamer is XNA.LocalNetworkGamer)
            {
                XBLIGLocalNetworkGamer xblgamer = new XBLIGLocalNetworkGamer(this, gamer as XNA.LocalNetworkGamer);
                gamer.Tag = xblgamer;
                return xblgamer;
            }
            else
            {
                XBLIGNetworkGamer xblgamer = new XBLIGNetworkGamer(this, gamer);
                gamer.Tag = xblgamer;
                return xblgamer;
            }
        }

        /// <summary>
        /// Overload for local gamers. Its cast on Tag holds because the NetworkGamer overload also
        /// stores an XBLIGLocalNetworkGamer for any local gamer.
        /// </summary>
        public XBLIGLocalNetworkGamer GetGamerFor(XNA.LocalNetworkGamer gamer)
        {
            if (gamer == null)
                return null;

            if (gamer.Tag != null)
                return (XBLIGLocalNetworkGamer)gamer.Tag;

            XBLIGLocalNetworkGamer xblgamer = new XBLIGLocalNetworkGamer(this, gamer);
            gamer.Tag = xblgamer;
            return xblgamer;
        }

        public override bool IsEveryoneReady
        {
            get { return session.IsEveryoneReady; }
        }

        public override int MaxGamers
        {
            get { return session.MaxGamers; }
        }

        public override bool IsHost
        {
            get { return session.IsHost; }
        }

        /// <summary>
        /// If the lookup yields null, GetGamerFor passes the null through to the caller.
        /// </summary>
        public override INetworkGamer FindGamerById(byte id)
        {
            XNA.NetworkGamer gamer = session.FindGamerById(id);
            return GetGamerFor(gamer);
        }

        public override SessionState SessionState
        {
            get { return XBLIGNetworkInterface.SessionState(session.SessionState); }
        }

        public override void StartGame()
        {
            session.StartGame();
        }

        public override void EndGame()
        {
            session.EndGame();
        }

        public override void Update()
        {
            session.Update();
        }

        public override INetworkGamer Host
        {
            // A null host gives a null result through GetGamerFor.
            get { return GetGamerFor(session.Host); }
        }

        public override void GetHostAddress(System.Text.StringBuilder builder)
        {
        }

        public override bool AllowHostMigration
        {
            get
            {
                return session.AllowHostMigration;
            }
            set
            {
                session.AllowHostMigration = value;
            }
        }

        public override bool AllowJoinInProgress
        {
            get
            {
                return session.AllowJoinInProgress;
            }
            set
            {
                session.AllowJoinInProgress = value;
            }
        }

        /// <summary>
        /// The index follows the order of the XNA AllGamers collection. Use AllGamersCount as the
        /// bound.
        /// </summary>
        public override INetworkGamer GetGamer(int index)
        {
            return GetGamerFor(session.AllGamers[index]);
        }

        public override int AllGamersCount
        {
            get { return session.AllGamers.Count; }
        }

        public override ILocalNetworkGamer GetLocalGamer(int index)
        {
            return GetGamerFor(session.LocalGamers[index]);
        }

        public override float SimulatedPacketLoss
        {
            get
            {
                return session.SimulatedPacketLoss;
            }
            set
            {
                session.SimulatedPacketLoss = value;
            }
        }

        /// <summary>
        /// Exposed as float milliseconds and converted to and from TimeSpan: setting 150 stores
        /// TimeSpan.FromMilliseconds(150), which reads back as 150.
        /// </summary>
        public override float SimulatedLatency
        {
            get
            {
                return (float)session.SimulatedLatency.TotalMilliseconds;
            }
            set
            {
                session.SimulatedLatency = System.TimeSpan.FromMilliseconds(value);
            }
        }

        public override int LocalGamersCount
        {
            get { return session.LocalGamers.Count; }
        }

        /// <summary>
        /// The null check lets repeated Dispose calls dispose the XNA session only once, while
        /// base.Dispose runs on every call.
        /// </summary>
        public override void Dispose()
        {
            if (session != null)
            {
                session.Dispose();
                session = null;
            }

            base.Dispose();
        }
    }
}
