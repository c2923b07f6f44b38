/*
 * Stands for one network session of the platform. Derived classes supply the gamers, the state and
 * the packet reader and writer. They also raise the session's events through the protected On
 * helpers. Game code subscribes to the events and calls Update each frame.
 */
using System;
using System.Text;

namespace Quasar.GameUtils.Network
{
    /// <summary>
    /// A network session of the platform: its gamers, its state, and the events of its life, raised by Update.
    /// </summary>
    public abstract class Session : IDisposable
    {
        /// <summary>
        /// Set by the derived class; the base only exposes it.
        /// </summary>
        protected ISessionProperties sessionProperties;

        public ISessionProperties SessionProperties { get { return sessionProperties; } }

        #region Events

        public event EventHandler<SessionEndedEventArgs> SessionEnded;
        public event EventHandler<HostChangedEventArgs> HostChanged;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        /// <summary>
        /// Each helper passes the session as sender and does nothing when no handler is subscribed;
        /// being protected, they let only derived classes raise the events.
        /// </summary>
        protected void OnSessionEnded(SessionEndedEventArgs e) { if (SessionEnded != null) SessionEnded(this, e); }
        protected void OnHostChanged(HostChangedEventArgs e) { if (HostChanged != null) HostChanged(this, e); }
        protected void OnGameStarted(GameStartedEventArgs e) { if (GameStarted != null) GameStarted(this, e); }
        protected void OnGameEnded(GameEndedEventArgs e) { if (GameEnded != null) GameEnded(this, e); }
        protected void OnGamerJoined(GamerJoinedEventArgs e) { if (GamerJoined != null) GamerJoined(this, e); }
        protected void OnGamerLeft(GamerLeftEventArgs e) { if (GamerLeft != null) GamerLeft(this, e); }

        #endregion

        public abstract IPacketReader CreatePacketReader();
        public abstract IPacketWriter CreatePacketWriter();

        public abstract bool IsEveryoneReady { get; }
        public abstract int MaxGamers { get; }
        public abstract bool IsHost { get; }
        public abstract SessionState SessionState { get; }
        public abstract INetworkGamer Host { get; }
        public abstract bool AllowHostMigration { get; set; }
        public abstract bool AllowJoinInProgress { get; set; }
        public abstract float SimulatedPacketLoss { get; set; }
        public abstract float SimulatedLatency { get; set; }

        /// <summary>
        /// These counts go with GetGamer and GetLocalGamer, which take an index; FindGamerById
        /// looks a gamer up by its byte Id instead.
        /// </summary>
        public abstract int AllGamersCount { get; }
        public abstract int LocalGamersCount { get; }
        public abstract INetworkGamer GetGamer(int index);
        public abstract ILocalNetworkGamer GetLocalGamer(int index);
        public abstract INetworkGamer FindGamerById(byte id);

        /// <summary>
        /// Writes into the caller's builder rather than returning a string.
        /// </summary>
        public abstract void GetHostAddress(StringBuilder builder);
        public abstract void StartGame();
        public abstract void EndGame();

        /// <summary>
        /// Raises the events of what happened since the last update; call it once a frame.
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// The base holds nothing to free, so disposing it does nothing unless a derived class
        /// overrides this.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
