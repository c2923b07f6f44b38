/*
 * Declares the types the game uses to deal with a platform's network sessions: the gamers in a
 * session, the values a session is found by, the sessions found, the packet reader and writer, and
 * the arguments of a session's events. They are all interfaces, enums and data classes. A platform
 * layer supplies the objects behind them through NetworkInterface and Session.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Network
{
    public enum SessionType
    {
        SystemLink,
        TwoPlayerMatch
    }

    public enum SessionState
    {
        Lobby,
        Playing,
        Ended
    }

    public enum SessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected
    }

    public enum SendDataOptions
    {
        None,
        InOrder,
        Required,
        ReliableInOrder
    }

    /// <summary>
    /// A gamer of a session.
    /// </summary>
    public interface INetworkGamer
    {
        IGamer Gamer { get; }
        Session Session { get; }
        bool HasVoice { get; }
        bool IsHost { get; }
        bool IsTalking { get; }
        bool IsLocal { get; }
        /// <summary>
        /// Session.FindGamerById takes this same byte to find the gamer again.
        /// </summary>
        byte Id { get; }
        TimeSpan RoundtripTime { get; }
        bool IsDisposed { get; }
        bool IsReady { get; set; }
        /// <summary>
        /// A slot for the game's own per-gamer data.
        /// </summary>
        object Tag { get; set; }
        void RemoveFromSession();
    }

    /// <summary>
    /// A gamer of a session playing on this machine: it sends and receives the packets.
    /// </summary>
    public interface ILocalNetworkGamer : INetworkGamer
    {
        bool IsDataAvailable { get; }
        ISignedInGamer SignedInGamer { get; }
        void SendData(IPacketWriter packetWriter, SendDataOptions sendOptions);
        void SendData(IPacketWriter packetWriter, SendDataOptions sendOptions, INetworkGamer receiver);
        int ReceiveData(IPacketReader packetReader, out INetworkGamer sender);
        void SendPartyInvites();
    }

    /// <summary>
    /// The values a session is found by.
    /// </summary>
    public interface ISessionProperties
    {
        int Count { get; }
        /// <summary>
        /// Each slot holds an int or null; NetworkInterface.Find and Create both take a set of
        /// these, made by CreateSessionProperties.
        /// </summary>
        int? this[int index] { get; set; }
    }

    /// <summary>
    /// A session found, that can be joined.
    /// </summary>
    public interface IAvailableSession
    {
        string HostGamertag { get; }
        int CurrentGamerCount { get; }
        int OpenPrivateGamerSlots { get; }
        int OpenPublicGamerSlots { get; }
        ISessionProperties SessionProperties { get; }
        int AverageRoundtripTime { get; }
        bool IsAverageRoundtripTimeAvailable { get; }
    }

    /// <summary>
    /// What NetworkInterface.Find returns; an entry from it is what NetworkInterface.Join takes.
    /// </summary>
    public interface IAvailableSessionCollection
    {
        int Count { get; }
        IEnumerable<IAvailableSession> Sessions { get; }
        IAvailableSession this[int index] { get; }
    }

    /// <summary>
    /// Its eight reads mirror the writer's eight overloads, so a packet must be read back in the
    /// order and with the types it was written.
    /// </summary>
    public interface IPacketReader
    {
        byte ReadByte();
        bool ReadBoolean();
        Quaternion ReadQuaternion();
        int ReadInt32();
        float ReadSingle();
        short ReadInt16();
        string ReadString();
        Vector3 ReadVector3();
    }

    /// <summary>
    /// The overload is picked at compile time from the argument's static type. Write(5) goes to
    /// Write(int) and must be read with ReadInt32, while a byte variable goes to Write(byte) and
    /// pairs with ReadByte.
    /// </summary>
    public interface IPacketWriter
    {
        void Write(byte value);
        void Write(short value);
        void Write(int value);
        void Write(string value);
        void Write(Vector3 value);
        void Write(float value);
        void Write(bool value);
        void Write(Quaternion value);
    }

    #region Event arguments

    /// <summary>
    /// Passed to the handler given to NetworkInterface.RegisterInviteAccepted.
    /// </summary>
    public class InviteAcceptedArgs : EventArgs
    {
        /// <summary>
        /// Each event argument class sets its value once in the constructor, and the private setter
        /// keeps it fixed after that.
        /// </summary>
        public InviteAcceptedArgs(ISignedInGamer gamer) { Gamer = gamer; }
        public ISignedInGamer Gamer { get; private set; }
    }

    public class SessionEndedEventArgs : EventArgs
    {
        public SessionEndedEventArgs(SessionEndReason endReason) { EndReason = endReason; }
        public SessionEndReason EndReason { get; private set; }
    }

    public class HostChangedEventArgs : EventArgs
    {
        public HostChangedEventArgs(INetworkGamer newHost) { NewHost = newHost; }
        public INetworkGamer NewHost { get; private set; }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(INetworkGamer gamer) { Gamer = gamer; }
        public INetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(INetworkGamer gamer) { Gamer = gamer; }
        public INetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// Carries no data; the event itself is the news.
    /// </summary>
    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    #endregion
}
