/*
 * Wraps an XNA AvailableNetworkSession behind IAvailableSession: most members pass straight
 * through, and the session properties are wrapped once at construction.
 */
using Microsoft.Xna.Framework.Net;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Network;

namespace Quasar.GameUtils.XBLIG.Network
{
    internal class XNAAvailableSession : IAvailableSession
    {
        private XBLIGSessionProperties properties;
        private AvailableNetworkSession session;

        public XNAAvailableSession(AvailableNetworkSession session)
        {
            this.session = session;
            properties = new XBLIGSessionProperties(session.SessionProperties);
        }

        public AvailableNetworkSession Session { get { return session; } }
        public string HostGamertag { get { return session.HostGamertag; } }
        public int CurrentGamerCount { get { return session.CurrentGamerCount; } }
        public int OpenPrivateGamerSlots { get { return session.OpenPrivateGamerSlots; } }
        public int OpenPublicGamerSlots { get { return session.OpenPublicGamerSlots; } }
        public ISessionProperties SessionProperties { get { return properties; } }
        /// <summary>
        /// Returns -1 while quality-of-service data is not yet measured; otherwise whole
        /// milliseconds, so 42.7 ms becomes 42.
        /// </summary>
        public int AverageRoundtripTime { get { return session.QualityOfService.IsAvailable ? (int)session.QualityOfService.AverageRoundtripTime.TotalMilliseconds : -1; } }
        public bool IsAverageRoundtripTimeAvailable { get { return session.QualityOfService.IsAvailable; } }
    }
}
