/*
 * Implements the engine's NetworkInterface on top of XNA NetworkSession. Each create, find or join
 * call converts the engine's signed-in gamers to XNA SignedInGamer objects and calls the matching
 * synchronous NetworkSession method. It then wraps the result in an XBLIGSession or an
 * XNAAvailableSessionCollection. Init installs a single shared instance, but only when the
 * platform interface is the XBLIG one. Static helpers translate session type, end reason, state
 * and send options between the two enum sets, and unlisted values go to a fixed fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.XBLIG.Game;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.GameUtils.XBLIG.Network
{
    public class XBLIGNetworkInterface : NetworkInterface
    {
        /// <summary>
        /// If PlatformInterface.Instance is not yet set or is another platform, the type check
        /// fails and nothing is installed. Repeated calls keep the first instance.
        /// </summary>
        public static void Init(Global.XNAGame game)
        {
            if (PlatformInterface.Instance is XBLIG.Game.XBLIGPlatformInterface == false)
            {
                return;
            }

            if (NetworkInterface.instance == null)
            {
                NetworkInterface.instance = new XBLIGNetworkInterface();
            }
        }

        /// <summary>
        /// Protected so that outside code obtains instances through Init.
        /// </summary>
        protected XBLIGNetworkInterface()
        {

        }

        public override ISessionProperties CreateSessionProperties()
        {
            return new XBLIGSessionProperties(new NetworkSessionProperties());
        }

        /// <summary>
        /// Every player must be an XBLIGSignedInGamer, and properties must come from
        /// CreateSessionProperties, or the casts throw.
        /// </summary>
        public override Session Create(SessionType sessionType, List<ISignedInGamer> players, int playerNumber, int privateSlots, ISessionProperties properties)
        {
            List<SignedInGamer> sigGamers = new List<SignedInGamer>(players.Count);
            foreach (ISignedInGamer gamer in players)
            {
                sigGamers.Add(((XBLIGSignedInGamer)gamer).SignedInGamer);
            }
            NetworkSession session = NetworkSession.Create(SessionType(sessionType), sigGamers, playerNumber, privateSlots, ((XBLIGSessionProperties)properties).Properties);
            return new XBLIGSession(session);
        }

        public override Session JoinInvited(List<ISignedInGamer> players)
        {
            List<SignedInGamer> sigGamers = new List<SignedInGamer>(players.Count);
            foreach (ISignedInGamer gamer in players)
            {
                sigGamers.Add(((XBLIGSignedInGamer)gamer).SignedInGamer);
            }
            NetworkSession session = NetworkSession.JoinInvited(sigGamers);
            return new XBLIGSession(session);
        }

        /// <summary>
        /// Session count from the most recent Find. It is reset to 0 before the search, so a
        /// throwing Find leaves 0 rather than an old count.
        /// </summary>
        int foundSessions;
        public override IAvailableSessionCollection Find(SessionType sessionType, List<ISignedInGamer> players, ISessionProperties properties)
        {
            List<SignedInGamer> sigGamers = new List<SignedInGamer>(players.Count);
            foreach (ISignedInGamer gamer in players)
            {
                sigGamers.Add(((XBLIGSignedInGamer)gamer).SignedInGamer);
            }
            foundSessions = 0;
            AvailableNetworkSessionCollection readOnly = NetworkSession.Find(SessionType(sessionType), sigGamers, ((XBLIGSessionProperties)properties).Properties);
            foundSessions = readOnly.Count;
            return new XNAAvailableSessionCollection(readOnly);
        }

        public override int FoundSessions
        {
            get { return foundSessions; }
        }

        /// <summary>
        /// Joining by address is not supported by this implementation and always throws.
        /// </summary>
        public override Session JoinByAddress(List<ISignedInGamer> players, string text)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Engine-side handlers, re-raised from XNA's static InviteAccepted event.
        /// </summary>
        event Action<object, InviteAcceptedArgs> inviteAccepted;
        public override void RegisterInviteAccepted(Action<object, InviteAcceptedArgs> eventHandler)
        {
            // Subscribes to XNA only while no local handler exists, so repeated registrations keep
            // a single XNA subscription.
            if (inviteAccepted == null)
                NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);
            inviteAccepted += eventHandler;
        }

        private void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            // Re-raises the event with this interface as the sender. The accepting gamer is looked
            // up by player index.
            if (inviteAccepted != null)
                inviteAccepted.Invoke(this, new InviteAcceptedArgs(PlatformInterface.Instance.GetGamer(e.Gamer.PlayerIndex)));
        }

        public override Session Join(IAvailableSession availableSession)
        {
            NetworkSession session = NetworkSession.Join(((XNAAvailableSession)availableSession).Session);
            return new XBLIGSession(session);
        }

        /// <summary>
        /// TwoPlayerMatch maps to PlayerMatch. SystemLink, and any other value, maps to SystemLink.
        /// </summary>
        public static NetworkSessionType SessionType(SessionType sessionType)
        {
            switch (sessionType)
            {
                case Quasar.GameUtils.Network.SessionType.TwoPlayerMatch:
                    return Microsoft.Xna.Framework.Net.NetworkSessionType.PlayerMatch;
                default:
                case Quasar.GameUtils.Network.SessionType.SystemLink:
                    return Microsoft.Xna.Framework.Net.NetworkSessionType.SystemLink;
            }
        }

        /// <summary>
        /// Unlisted XNA reasons fall back to Disconnected.
        /// </summary>
        public static SessionEndReason EndReason(NetworkSessionEndReason endReason)
        {
            switch (endReason)
            {
                case NetworkSessionEndReason.ClientSignedOut:
                    return Quasar.GameUtils.Network.SessionEndReason.ClientSignedOut;
                default:
                case NetworkSessionEndReason.Disconnected:
                    return Quasar.GameUtils.Network.SessionEndReason.Disconnected;
                case NetworkSessionEndReason.HostEndedSession:
                    return Quasar.GameUtils.Network.SessionEndReason.HostEndedSession;
                case NetworkSessionEndReason.RemovedByHost:
                    return Quasar.GameUtils.Network.SessionEndReason.RemovedByHost;
            }
        }

        /// <summary>
        /// Unknown XNA states are reported as Ended.
        /// </summary>
        public static SessionState SessionState(NetworkSessionState sessionState)
        {
            switch (sessionState)
            {
                case NetworkSessionState.Lobby:
                    return Quasar.GameUtils.Network.SessionState.Lobby;
                case NetworkSessionState.Playing:
                    return Quasar.GameUtils.Network.SessionState.Playing;
                default:
                case NetworkSessionState.Ended:
                    return Quasar.GameUtils.Network.SessionState.Ended;
            }
        }

        /// <summary>
        /// Required becomes XNA Reliable. Any unlisted value becomes None.
        /// </summary>
        public static Microsoft.Xna.Framework.Net.SendDataOptions SendDataOptions(Quasar.GameUtils.Network.SendDataOptions dataOptions)
        {
            switch (dataOptions)
            {
                default:
                case Quasar.GameUtils.Network.SendDataOptions.None:
                    return Microsoft.Xna.Framework.Net.SendDataOptions.None;
                case Quasar.GameUtils.Network.SendDataOptions.InOrder:
                    return Microsoft.Xna.Framework.Net.SendDataOptions.InOrder;
                case Quasar.GameUtils.Network.SendDataOptions.Required:
                    return Microsoft.Xna.Framework.Net.SendDataOptions.Reliable;
                case Quasar.GameUtils.Network.SendDataOptions.ReliableInOrder:
                    return Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder;
            }
        }
    }
}
