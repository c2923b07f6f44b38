/*
 * Exchanges highscores with other players over XNA network sessions, with all of the work driven
 * by Update. Each Update counts backoffTime down. Once it reaches zero and data is loaded, the
 * manager starts an asynchronous find. It then joins the first session whose host is not in
 * previousHosts, or, if no session qualifies and it has all-time scores, it creates its own
 * session. A joiner queues its real scores for the host, and a host queues them for each gamer who
 * joins. SendData drains the queues a group at a time, and UpdateLocalGamers feeds incoming score
 * packets to AddScore. async, session, isJoin and isCreate together record the current stage.
 * StopImmediately and session_SessionEnded reset that stage.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Quasar.GameUtils.Scores;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using static Quasar.Global.Timer;
using Math = System.Math;
using Quasar.GameUtils.Logic;

namespace Quasar.GameUtils.XBLIG.Scores
{
    public abstract class XBLIGScoreManager<T> : ScoreManager<T>
        where T: XBLIGHighscore, IEquatable<T>, IComparable<T>, new()
    {
        /// <summary>
        /// Values are in the same units as DefaultTimer.LastInterval. BACKOFF_TIME is the wait
        /// between attempts. BACKOFF_TIME_SUCCESS is the wait after a session in which another user
        /// took part. SESSION_MAX_LENGTH is the session age after which the manager disconnects
        /// once all sends finish.
        /// </summary>
        private const uint BACKOFF_TIME = 30000;
        private const uint BACKOFF_TIME_SUCCESS = 600000;
        private const uint SESSION_MAX_LENGTH = 5 * 60 * 1000;

        /// <summary>
        /// Finds and creates use the same session type and identifier properties, so only managers
        /// built with a matching identifier find each other's sessions.
        /// </summary>
        private const NetworkSessionType SessionType = NetworkSessionType.PlayerMatch;
        private const int PACKET_GROUP = 8;
        /// <summary>
        /// Every score packet starts with this byte. A receiver that reads any other first byte,
        /// including the zero byte SendData sends when a queue empties, takes the default branch.
        /// </summary>
        private const byte Version = 4;

        /// <summary>
        /// Null when the manager is built without an identifier; the value is passed as-is to find
        /// and create.
        /// </summary>
        private NetworkSessionProperties identifier;

        /// <summary>
        /// Starts at BACKOFF_TIME, so the first network attempt waits one full backoff after
        /// construction.
        /// </summary>
        private long backoffTime = BACKOFF_TIME;
        private bool isJoin = false;
        private bool isCreate = false;
        /// <summary>
        /// Set when the session outlives SESSION_MAX_LENGTH or when a non-host reads a non-score
        /// packet. SendData acts on it only once no queues remain.
        /// </summary>
        private bool timeToDisconnect = false;
        private long sessionDuration = 0;

        private PacketReader reader = new PacketReader();
        private PacketWriter writer = new PacketWriter();
        private bool enabled = true;
        /// <summary>
        /// Records whether a remote user took part, which selects the longer success backoff when
        /// the session ends.
        /// </summary>
        private bool usersConnected = false;

        private IAsyncResult async;
        private NetworkSession session;
        /// <summary>
        /// Holds the gamertags of hosts already joined and of gamers who joined our hosted session.
        /// A find skips sessions hosted by anyone listed here, so scores are not exchanged twice
        /// with the same player.
        /// </summary>
        private Dictionary<string, bool> previousHosts = new Dictionary<string, bool>();
        /// <summary>
        /// Per-recipient queues of scores still to send. The lists come from Pool and go back to it
        /// whenever an entry is removed.
        /// </summary>
        private Dictionary<NetworkGamer, List<T>> toSend = new Dictionary<NetworkGamer, List<T>>();
        private List<NetworkGamer> toRemoveList = new List<NetworkGamer>();
        /// <summary>
        /// A reused one-element list holding the signed-in gamer passed to BeginFind and
        /// BeginCreate.
        /// </summary>
        private List<SignedInGamer> hostGamer = new List<SignedInGamer>(1);
        private StringBuilder receiveBuilder = new StringBuilder(64);

        public bool IsJoin { get { return isJoin; } }
        public bool IsCreate { get { return isCreate; } }
        public long SessionDuration { get { return sessionDuration; } }
        public long BackoffTime { get { return backoffTime; } }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Disabling tears down any pending operation or open session at once. Enabling
                // only lets a later Update start again after the backoff.
                if (value != enabled)
                {
                    if (!value)
                    {
                        StopImmediately();
                    }
                    enabled = value;
                }
            }
        }
        public bool UsingNetwork
        {
            // True while an asynchronous find, join or create is pending, or while a session is
            // open.
            get { return session != null || async != null; }
        }

        public IAsyncResult Async
        {
            get { return async; }
        }

        public NetworkSession Session
        {
            get { return session; }
        }

        public Dictionary<string, bool> PreviousHosts
        {
            get { return previousHosts; }
        }

        public Dictionary<NetworkGamer, List<T>> ToSend
        {
            get { return toSend; }
        }

        protected XBLIGScoreManager(KeyValuePair<int, int> identifier, ScoreOrganizer<T> organizer)
            : base(organizer)
        {
            this.identifier = new NetworkSessionProperties();
            this.identifier[identifier.Key] = identifier.Value;

            storeGlobalData = true;
        }

        protected XBLIGScoreManager(ScoreOrganizer<T> organizer)
            : base(organizer)
        {
            this.identifier = null;

            storeGlobalData = true;
        }

        /// <summary>
        /// Finishes whichever async operation is pending, disposes any session a join or create
        /// produced, and ignores failures along the way. It then ends an open session through
        /// session_SessionEnded, which also empties the queues and sets the next backoff.
        /// </summary>
        private void StopImmediately()
        {
            if (async != null)
            {
                try
                {
                    if (isCreate)
                    {
                        NetworkSession.EndCreate(async).Dispose();
                    }
                    else if (isJoin)
                    {
                        NetworkSession.EndJoin(async).Dispose();
                    }
                    else
                    {
                        // A find produces no session, so there is nothing to dispose.
                        NetworkSession.EndFind(async);
                    }
                }
                catch (Exception) { }

                async = null;
                isJoin = false;
                isCreate = false;
            }

            if (session != null)
            {
                try
                {
                    session_SessionEnded(null, null);
                }
                catch (Exception) { }
                // Cleared again in case session_SessionEnded threw before it cleared the field.
                session = null;
            }
        }

        /// <summary>
        /// Base-class tasks may start only when no network work is pending, and CheckFindOrCreate
        /// waits until no tasks run, which keeps the two apart.
        /// </summary>
        protected override bool CanStartTasks
        {
            get
            {
                return session == null && async == null;
            }
        }

        public override void Update()
        {
            base.Update();

            if (session != null)
            {
                // Session age grows by each frame interval. With a limit of 300000, a session at
                // age 299990 that gets an interval of 20 reaches 300010 and is flagged to
                // disconnect.
                sessionDuration += DefaultTimer.LastInterval;
                if (sessionDuration > SESSION_MAX_LENGTH)
                    timeToDisconnect = true;
            }

            // While backing off, nothing else runs, including session.Update and sending. The
            // remaining time is clamped at zero: 30000 minus an interval of 40 leaves 29960, and
            // 20 minus 40 leaves 0.
            if (backoffTime > 0)
            {
                backoffTime = Math.Max(0, backoffTime - DefaultTimer.LastInterval);
                return;
            }

            if (!dataLoaded)
                return;

            if (!enabled)
                return;

            // Any exception while starting or finishing a network operation drops the async and
            // session references and backs off for BACKOFF_TIME.
            try
            {
                CheckFindOrCreate();
                CheckAsyncStatus();
            }
            catch (Exception)
            {
                async = null;
                session = null;

                backoffTime = BACKOFF_TIME;
            }

            if (session != null)
            {
                try
                {
                    session.Update();
                    // session.Update can raise SessionEnded, whose handler clears session, so the
                    // rest of this step is skipped in that case.
                    if (session == null)
                        return;

                    UpdateLocalGamers();
                    SendData();
                }
                catch (Exception)
                {
                    // Any failure while receiving or sending ends the session and empties the
                    // queues.
                    session_SessionEnded(null, null);
                }
            }
        }

        /// <summary>
        /// Starts a find only when nothing is pending, no base tasks run and no new scores are
        /// pending. backoffTime is set to BACKOFF_TIME first and cleared only if a signed-in gamer
        /// allowed online sessions starts the find. With no such gamer, the next attempt waits a
        /// full backoff.
        /// </summary>
        private void CheckFindOrCreate()
        {
            if (session == null && async == null && !AreTasksRunning && !AreNewScoresPending)
            {
                backoffTime = BACKOFF_TIME;
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                {
                    if (g.Privileges.AllowOnlineSessions)
                    {
                        hostGamer.Clear();
                        hostGamer.Add(g);
                        async = NetworkSession.BeginFind(SessionType, hostGamer, identifier, null, null);
                        backoffTime = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once the pending operation completes. isJoin and isCreate tell which End call
        /// matches async, and when neither is set the operation was a find.
        /// </summary>
        private void CheckAsyncStatus()
        {
            if (async != null && async.IsCompleted)
            {
                if (isJoin)
                {
                    isJoin = false;
                    session = NetworkSession.EndJoin(async);
                    async = null;

                    // A find skips hosts already listed, so this tag is normally new. A duplicate
                    // would make Add throw into the catch in Update.
                    previousHosts.Add(session.Host.Gamertag, true);

                    // The joiner queues all of its non-fake scores from every period for the host
                    // only. session_GamerJoined is not attached for a joined session, so no other
                    // gamer gets a queue from it.
                    List<T> toSendT = Pool<List<T>>.Fetch();
                    toSendT.Clear();
                    for (int i = 0; i < (int)ScorePeriod.COUNT_; i++)
                    {
                        foreach (T s in AggregateHighscores((ScorePeriod)i))
                        {
                            if (!s.IsFake)
                                toSendT.Add(s);
                        }
                    }
                    toSend.Add(session.Host, toSendT);

                    session.SessionEnded += session_SessionEnded;
                    session.GamerJoined += session_Join_GamerJoined;

                    // Voice sending is turned off to every remote gamer already present.
                    // session_Join_GamerJoined does the same for gamers who arrive later.
                    foreach (LocalNetworkGamer localGamer in session.LocalGamers)
                    {
                        foreach (NetworkGamer gamer in session.RemoteGamers)
                        {
                            localGamer.EnableSendVoice(gamer, false);
                        }
                    }

                    // Joining counts as a connection, which selects BACKOFF_TIME_SUCCESS when the
                    // session ends.
                    usersConnected = true;
                }
                else if (isCreate)
                {
                    isCreate = false;
                    session = NetworkSession.EndCreate(async);
                    async = null;

                    session.GamerJoined += session_GamerJoined;
                    session.GamerLeft += session_GamerLeft;
                    session.SessionEnded += session_SessionEnded;

                    // Stays false until a gamer other than the first local one joins. A hosted
                    // session nobody visits therefore backs off only BACKOFF_TIME when it ends.
                    usersConnected = false;
                }
                else
                {
                    // This default backoff stays in place if neither a join nor a create starts
                    // below.
                    backoffTime = BACKOFF_TIME;
                    AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(async);
                    async = null;

                    foreach (AvailableNetworkSession availableSession in availableSessions)
                    {
                        if (!previousHosts.ContainsKey(availableSession.HostGamertag))
                        {
                            isJoin = true;
                            async = NetworkSession.BeginJoin(availableSession, null, null);
                            backoffTime = 0;
                            break;
                        }
                    }

                    // Creates a session only when nothing was joined and at least one all-time
                    // score exists. The session allows up to 31 gamers and has no private slots.
                    if (!isJoin && AggregateHighscores(ScorePeriod.ALLTIME).Count > 0) //no one to join, so create
                    {
                        foreach (SignedInGamer g in Gamer.SignedInGamers)
                        {
                            if (g.Privileges.AllowOnlineSessions)
                            {
                                hostGamer.Clear();
                                hostGamer.Add(g);
                                async = NetworkSession.BeginCreate(SessionType, hostGamer, 31, 0, identifier, null, null);
                                isCreate = true;
                                backoffTime = 0;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads at most 20 packets per local gamer per Update. A packet that starts with Version
        /// is parsed as scores until the reader is exhausted, a Read returns false, or PACKET_GROUP
        /// + 24 = 32 scores are taken. Each parsed score goes to AddScore, and parse errors are
        /// swallowed.
        /// </summary>
        private void UpdateLocalGamers()
        {
            foreach (LocalNetworkGamer localGamer in session.LocalGamers)
            {
                NetworkGamer gamer = null;
                bool dataReceived = false;
                int packetsRead = 0;
                while (localGamer.IsDataAvailable)
                {
                    dataReceived = true;
                    localGamer.ReceiveData(reader, out gamer);

                    byte version = reader.ReadByte();

                    switch (version)
                    {
                        case Version:
                            try
                            {
                                int received = 0;
                                while ((reader.Position < reader.Length))
                                {
                                    T score = CreateEmptyHighScore();
                                    if (!score.Read(reader))
                                        break;

                                    AddScore(score);
                                    received++;

                                    if (received >= PACKET_GROUP + 24) //have to take into account replication from other hosts
                                        break;
                                }
                            }
                            catch(Exception)
                            { }
                            break;
                        default:
                            // The zero byte that SendData sends when a queue empties lands here,
                            // so a joiner leaves once the host has sent all of its scores. A host
                            // ignores such packets.
                            timeToDisconnect = !session.IsHost;
                            break;
                    }

                    //this is so we don't hold up the UI.  There will usually never
                    //be more than 5 available to read
                    packetsRead++;
                    if (packetsRead >= 20)
                        break;
                }

                if (dataReceived)
                {
                    session.FindGamerById(gamer.Id);
                }
            }
        }

        /// <summary>
        /// Each call sends one reliable, in-order packet per queued recipient through the first
        /// local gamer. The packet holds Version followed by up to PACKET_GROUP scores taken from
        /// the end of the list, or a single zero byte once the list is empty, after which the queue
        /// is returned to the pool. For example, 19 queued scores go out as 8, 8 and 3, and the
        /// zero byte follows on the fourth call.
        /// </summary>
        private void SendData()
        {
            if (toSend.Count > 0) //we must have people missing scores
            {
                toRemoveList.Clear();
                foreach (KeyValuePair<NetworkGamer, List<T>> send in toSend)
                {
                    if (send.Value.Count == 0) //they're finished with us
                    {
                        writer.Write((byte)0);
                        session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, send.Key);
                        toRemoveList.Add(send.Key);
                    }
                    else
                    {
                        int num = Math.Min(PACKET_GROUP, send.Value.Count);
                        if (num > 0)
                        {
                            writer.Write(Version);
                            for (int i = 0; i < num; i++)
                            {
                                T score = send.Value[send.Value.Count - 1];
                                score.Write(writer);
                                send.Value.RemoveAt(send.Value.Count - 1); //back to left so it's not an O(n) operation
                            }

                            try
                            {
                                session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder, send.Key);
                            }
                            catch (Exception) { }
                        }
                    }
                }

                // Removal waits for this loop because the dictionary cannot change while it is
                // being enumerated.
                foreach (NetworkGamer ng in toRemoveList)
                {
                    List<T> sent = toSend[ng];
                    sent.Clear();
                    Pool<List<T>>.Insert(sent);
                    toSend.Remove(ng);
                }
            }
            else if (timeToDisconnect)
            {
                // The session is ended only when timeToDisconnect is set and no recipient still
                // has a queue.
                session_SessionEnded(null, null);
            }
        }

        private void session_Join_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (!e.Gamer.IsLocal)
            {
                foreach (LocalNetworkGamer localGamer in session.LocalGamers)
                {
                    localGamer.EnableSendVoice(e.Gamer, false);
                }
            }
        }

        /// <summary>
        /// Also called directly with null arguments to end the session. It disposes the session at
        /// most once, returns each queued list to the pool, and picks the next backoff from
        /// usersConnected.
        /// </summary>
        private void session_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            if (session != null)
            {
                sessionDuration = 0;
                timeToDisconnect = false;
                session.Dispose();
                session = null;
            }

            foreach (KeyValuePair<NetworkGamer, List<T>> pair in toSend)
            {
                pair.Value.Clear();
                Pool<List<T>>.Insert(pair.Value);
            }
            toSend.Clear();

            if (usersConnected)
                backoffTime = BACKOFF_TIME_SUCCESS;
            else
                backoffTime = BACKOFF_TIME;
        }

        /// <summary>
        /// A gamer who leaves before their queue drains has the list returned to the pool and
        /// receives no end marker.
        /// </summary>
        private void session_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (toSend.ContainsKey(e.Gamer))
            {
                List<T> sent = toSend[e.Gamer];
                sent.Clear();
                Pool<List<T>>.Insert(sent);
                toSend.Remove(e.Gamer);
            }
        }

        /// <summary>
        /// Handler for a hosted session. Remote gamers get voice sending disabled and their
        /// gamertag recorded, so this manager will not later join a session they host. Any gamer
        /// other than our first local one gets a fresh queue of all non-fake scores.
        /// </summary>
        private void session_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (!e.Gamer.IsLocal)
            {
                foreach (LocalNetworkGamer localGamer in session.LocalGamers)
                {
                    localGamer.EnableSendVoice(e.Gamer, false);
                }

                if (!previousHosts.ContainsKey(e.Gamer.Gamertag))
                {
                    previousHosts.Add(e.Gamer.Gamertag, true);
                }
            }

            // Skips our own first local gamer, whose scores need no transfer.
            if (e.Gamer == session.LocalGamers[0]) //we don't need that, since our list is already populated
                return;

            usersConnected = true;

            List<T> toSendT = Pool<List<T>>.Fetch();
            toSendT.Clear();
            int count = 0;
            for (int i = 0; i < (int)ScorePeriod.COUNT_; i++)
            {
                count += AggregateHighscores((ScorePeriod)i).Count;
            }
            // The capacity counts every score of every period, fake ones included, so the adds
            // below never grow the list.
            toSendT.Capacity = count;
            for (int i = 0; i < (int)ScorePeriod.COUNT_; i++)
            {
                foreach (T s in AggregateHighscores((ScorePeriod)i))
                {
                    if (!s.IsFake)
                        toSendT.Add(s);
                }
            }
            toSend.Add(e.Gamer, toSendT);
        }

        /// <summary>
        /// Stops any network work before the base class releases its own resources.
        /// </summary>
        public override void Dispose()
        {
            StopImmediately();
            base.Dispose();
        }
    }
}
