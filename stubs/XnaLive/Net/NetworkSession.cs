// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net.NetworkSession (a game's server, not rebuilt), which MonoGame
// lacks. Sessions live in memory in this process: Create registers one, Find returns those another profile may
// join, Join enters one, and the packets a local gamer sends reach the other gamers' session objects. Each
// profile sees the session through its own NetworkSession object; events are raised by its Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        #region Shared session

        internal sealed class Member
        {
            public byte Id;
            public SignedInGamer SignedInGamer;
            public NetworkSession Owner;
            public bool Ready;

            public void Deliver(byte senderId, byte[] packet)
            {
                LocalNetworkGamer gamer = Owner.FindGamerById(Id) as LocalNetworkGamer;
                if (gamer != null)
                    gamer.Inbox.Enqueue(new KeyValuePair<byte, byte[]>(senderId, packet));
            }
        }

        internal sealed class SharedSession
        {
            public NetworkSessionType Type;
            public int MaxGamers;
            public int PrivateSlots;
            public NetworkSessionProperties Properties;
            public NetworkSessionState State = NetworkSessionState.Lobby;
            public List<Member> Members = new List<Member>();
            public List<NetworkSession> Views = new List<NetworkSession>();
            public Member Host;
            public byte NextId;
        }

        static readonly List<SharedSession> sessions = new List<SharedSession>();

        #endregion

        #region Fields

        internal readonly SharedSession Shared;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        readonly Queue<Action> events = new Queue<Action>();
        bool disposed;

        #endregion

        NetworkSession(SharedSession shared)
        {
            Shared = shared;
            shared.Views.Add(this);
            foreach (Member member in shared.Members)
                AddGamer(member);
        }

        #region Events

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        /// <summary>
        /// This stub never raises HostChanged; XNA raises it when, with AllowHostMigration set, a
        /// new host takes over from one who left.
        /// </summary>
        public event EventHandler<HostChangedEventArgs> HostChanged;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>
        /// There are no invites in this stand-in's LIVE: this is never raised.
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Raises the events of what happened since the last update.
        /// </summary>
        public void Update()
        {
            while (events.Count > 0)
                events.Dequeue()();
        }

        #endregion

        #region Creating, finding and joining

        /// <summary>
        /// Unlike XNA, which accepts only 2 to 31 for maxGamers and throws
        /// ArgumentOutOfRangeException otherwise, this stub takes any value without a check.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            SharedSession shared = new SharedSession();
            shared.Type = sessionType;
            shared.MaxGamers = maxGamers;
            shared.PrivateSlots = privateGamerSlots;
            shared.Properties = sessionProperties != null ? sessionProperties.Copy() : new NetworkSessionProperties();
            sessions.Add(shared);
            NetworkSession session = new NetworkSession(shared);
            session.AddMembers(localGamers);
            shared.Host = shared.Members[0];
            return session;
        }

        /// <summary>
        /// The sessions of the type and properties with room for the gamers.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties)
        {
            List<SignedInGamer> searching = new List<SignedInGamer>(localGamers);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (SharedSession shared in sessions)
            {
                if (shared.Type != sessionType || !shared.Properties.Matches(searchProperties) ||
                    shared.Members.Count + searching.Count > shared.MaxGamers)
                    continue;
                found.Add(new AvailableNetworkSession(shared, searching));
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            if (!sessions.Contains(availableSession.Shared))
                throw new NetworkSessionJoinException("The session has ended.");
            NetworkSession session = new NetworkSession(availableSession.Shared);
            session.AddMembers(availableSession.Gamers);
            return session;
        }

        /// <summary>
        /// No invite can be accepted in this stand-in's LIVE.
        /// </summary>
        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            throw new InvalidOperationException("No invite has been accepted.");
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(Create(sessionType, localGamers, maxGamers, privateGamerSlots, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(Find(sessionType, localGamers, searchProperties), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return CompletedAsyncResult.Value<NetworkSession>(result);
        }

        #endregion

        #region Gamers

        void AddMembers(IEnumerable<SignedInGamer> gamers)
        {
            foreach (SignedInGamer signedInGamer in gamers)
            {
                Member member = new Member();
                member.Id = Shared.NextId++;
                member.SignedInGamer = signedInGamer;
                member.Owner = this;
                Shared.Members.Add(member);
                foreach (NetworkSession view in Shared.Views)
                    view.AddGamer(member);
            }
        }

        void AddGamer(Member member)
        {
            NetworkGamer gamer;
            if (member.Owner == this)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(this, member);
                localGamers.Add(local);
                gamer = local;
            }
            else
            {
                gamer = new NetworkGamer(this, member);
                remoteGamers.Add(gamer);
            }
            allGamers.Add(gamer);
            events.Enqueue(() => { if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer)); });
        }

        void RemoveGamer(Member member)
        {
            NetworkGamer gamer = FindGamerById(member.Id);
            if (gamer == null)
                return;
            allGamers.Remove(gamer);
            remoteGamers.Remove(gamer);
            gamer.IsDisposed = true;
            events.Enqueue(() => { if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer)); });
        }

        /// <summary>
        /// Takes this session object's gamers out of the session; when the host leaves, the session ends for all.
        /// </summary>
        internal void Leave(NetworkSessionEndReason reason)
        {
            if (!Shared.Views.Remove(this))
                return;
            bool hostLeft = localGamers.Exists(g => g.Member == Shared.Host);
            foreach (LocalNetworkGamer gamer in localGamers)
            {
                Shared.Members.Remove(gamer.Member);
                foreach (NetworkSession view in Shared.Views)
                    view.RemoveGamer(gamer.Member);
            }
            if (hostLeft)
            {
                sessions.Remove(Shared);
                Shared.State = NetworkSessionState.Ended;
                foreach (NetworkSession view in Shared.Views.ToArray())
                    view.End(NetworkSessionEndReason.HostEndedSession);
            }
            if (reason != NetworkSessionEndReason.ClientSignedOut)
                End(reason);
        }

        void End(NetworkSessionEndReason reason)
        {
            Shared.Views.Remove(this);
            events.Enqueue(() => { if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs(reason)); });
        }

        public GamerCollection<NetworkGamer> AllGamers { get { return new GamerCollection<NetworkGamer>(allGamers); } }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return new GamerCollection<LocalNetworkGamer>(localGamers); } }

        public GamerCollection<NetworkGamer> RemoteGamers { get { return new GamerCollection<NetworkGamer>(remoteGamers); } }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            return allGamers.Find(g => g.Id == gamerId);
        }

        public NetworkGamer Host { get { return Shared.Host != null ? FindGamerById(Shared.Host.Id) : null; } }

        public bool IsHost { get { return localGamers.Exists(g => g.Member == Shared.Host); } }

        public bool IsEveryoneReady { get { return Shared.Members.TrueForAll(m => m.Ready); } }

        #endregion

        #region Session

        public NetworkSessionProperties SessionProperties { get { return Shared.Properties; } }

        public int MaxGamers { get { return Shared.MaxGamers; } }

        public NetworkSessionState SessionState { get { return Shared.State; } }

        /// <summary>
        /// Stored and otherwise ignored here: when the host leaves, Leave ends the session for
        /// every view whatever this says, while XNA migrates the host instead when it is set.
        /// </summary>
        public bool AllowHostMigration { get; set; }

        /// <summary>
        /// Stored and otherwise ignored here: Find and Join never look at the state, so a session
        /// in Playing can still be found and joined, while XNA refuses joins during play unless
        /// this is true.
        /// </summary>
        public bool AllowJoinInProgress { get; set; }

        /// <summary>
        /// Kept for the game to read; the packets of this stand-in are neither lost nor late.
        /// </summary>
        public float SimulatedPacketLoss { get; set; }

        public TimeSpan SimulatedLatency { get; set; }

        public bool IsDisposed { get { return disposed; } }

        /// <summary>
        /// No check here of who calls or of the state, unlike XNA, where only the host may start
        /// the game and only from the lobby, and any other call throws InvalidOperationException.
        /// </summary>
        public void StartGame()
        {
            Shared.State = NetworkSessionState.Playing;
            foreach (NetworkSession view in Shared.Views)
                view.events.Enqueue(() => { if (view.GameStarted != null) view.GameStarted(view, new GameStartedEventArgs()); });
        }

        public void EndGame()
        {
            Shared.State = NetworkSessionState.Lobby;
            foreach (NetworkSession view in Shared.Views)
                view.events.Enqueue(() => { if (view.GameEnded != null) view.GameEnded(view, new GameEndedEventArgs()); });
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Leave(NetworkSessionEndReason.ClientSignedOut);
        }

        #endregion
    }

    public class NetworkSessionJoinException : Exception
    {
        public NetworkSessionJoinException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A session found, that the searching gamers may join.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        internal readonly NetworkSession.SharedSession Shared;
        internal readonly List<SignedInGamer> Gamers;

        internal AvailableNetworkSession(NetworkSession.SharedSession shared, List<SignedInGamer> gamers)
        {
            Shared = shared;
            Gamers = gamers;
            QualityOfService = new QualityOfService();
        }

        public string HostGamertag { get { return Shared.Host.SignedInGamer.Gamertag; } }

        public int CurrentGamerCount { get { return Shared.Members.Count; } }

        public int OpenPrivateGamerSlots { get { return Shared.PrivateSlots; } }

        public int OpenPublicGamerSlots { get { return Shared.MaxGamers - Shared.PrivateSlots - Shared.Members.Count; } }

        public NetworkSessionProperties SessionProperties { get { return Shared.Properties; } }

        public QualityOfService QualityOfService { get; private set; }
    }

    /// <summary>
    /// The connection to a session's host: in this process it is immediate.
    /// </summary>
    public sealed class QualityOfService
    {
        public bool IsAvailable { get { return true; } }

        public TimeSpan AverageRoundtripTime { get { return TimeSpan.Zero; } }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }
    }
}
