/*
 * Forwards each engine IPacketReader call one-to-one to the matching XNA PacketReader method. The
 * reader only consumes the next bytes of the packet. Values must therefore be read in the same
 * order and with the same types that XNAPacketWriter wrote them, for example ReadByte then
 * ReadInt32 after Write(byte) then Write(int). The wrapped reader is exposed so that ReceiveData
 * can hand it to XNA to be filled.
 */
using System;
using Microsoft.Xna.Framework.Net;
using Quasar.GameUtils.Network;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.XBLIG.Network
{
    class XNAPacketReader : IPacketReader
    {
        PacketReader packetReader;

        public XNAPacketReader(PacketReader packetReader)
        {
            this.packetReader = packetReader;
        }

        public PacketReader PacketReader { get { return packetReader; } }

        public byte ReadByte()
        {
            return packetReader.ReadByte();
        }

        public bool ReadBoolean()
        {
            return packetReader.ReadBoolean();
        }

        public Quaternion ReadQuaternion()
        {
            return packetReader.ReadQuaternion();
        }

        public int ReadInt32()
        {
            return packetReader.ReadInt32();
        }

        public float ReadSingle()
        {
            return packetReader.ReadSingle();
        }

        public short ReadInt16()
        {
            return packetReader.ReadInt16();
        }

        public String ReadString()
        {
            return packetReader.ReadString();
        }

        public Vector3 ReadVector3()
        {
            return packetReader.ReadVector3();
        }
    }
}
