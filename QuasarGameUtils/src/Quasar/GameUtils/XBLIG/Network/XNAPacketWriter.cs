/*
 * Forwards each engine IPacketWriter Write overload to the XNA PacketWriter overload for the same
 * type. The wrapped writer is exposed so that SendData on the local network gamer can pass it to
 * XNA.
 */
using System;
using Microsoft.Xna.Framework.Net;
using Quasar.GameUtils.Network;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.XBLIG.Network
{
    class XNAPacketWriter : IPacketWriter
    {
        PacketWriter packetWriter;

        public XNAPacketWriter(PacketWriter packetWriter)
        {
            this.packetWriter = packetWriter;
        }

        public PacketWriter PacketWriter { get { return packetWriter; } }

        /// <summary>
        /// Each overload appends its value in call order. The receiver must read the same types
        /// back in the same sequence.
        /// </summary>
        public void Write(byte value)
        {
            packetWriter.Write(value);
        }

        public void Write(short value)
        {
            packetWriter.Write(value);
        }

        public void Write(int value)
        {
            packetWriter.Write(value);
        }

        public void Write(String value)
        {
            packetWriter.Write(value);
        }

        public void Write(Vector3 value)
        {
            packetWriter.Write(value);
        }

        public void Write(float value)
        {
            packetWriter.Write(value);
        }

        public void Write(bool value)
        {
            packetWriter.Write(value);
        }

        public void Write(Quaternion value)
        {
            packetWriter.Write(value);
        }
    }
}
