// Network support of the DataMan client: one VNP packet (header + body bytes) and the state object the
// connections hand to the sessions' callbacks.
using System;
using System.Runtime.InteropServices;
using DataMan.EventArgs;
using DataMan.Utility;

namespace DataMan.Network
{
    /// <summary>
    /// One received or built packet: the whole byte stream and its header read from the front.
    /// </summary>
    public class Packet<T>
    {
        /// <summary>
        /// Largest distance of two packet or frame sequences still taken as the same run (wrap-around window).
        /// </summary>
        public const int MAX_PACKET_GAP = 31676;

        public T PacketHeader { get; private set; }
        public byte[] PacketStream { get; private set; }
        public int PacketStreamLength { get; private set; }

        public Packet(byte[] buffer, int length)
        {
            PacketStream = new byte[length];
            Array.Copy(buffer, PacketStream, length);
            PacketStreamLength = length;
            PacketHeader = (T)ObjectByteArrayConverter.ByteArrayToObject(PacketStream, typeof(T));
        }

        /// <summary>
        /// Builds the bytes of a packet: the header, then the body (a byte array or a marshalled
        /// struct), then any extra data.
        /// </summary>
        public static byte[] Build(object header, object body, byte[] extendedData)
        {
            byte[] bodyBytes = body as byte[];
            if (body != null && bodyBytes == null)
            {
                bodyBytes = new byte[Marshal.SizeOf(body)];
                body.ObjectToByteArray(ref bodyBytes);
            }
            int headerSize = Marshal.SizeOf(header);
            int bodySize = bodyBytes == null ? 0 : bodyBytes.Length;
            byte[] stream = new byte[headerSize + bodySize + (extendedData == null ? 0 : extendedData.Length)];
            header.ObjectToByteArray(ref stream);
            if (bodyBytes != null)
                Array.Copy(bodyBytes, 0, stream, headerSize, bodySize);
            if (extendedData != null)
                Array.Copy(extendedData, 0, stream, headerSize + bodySize, extendedData.Length);
            return stream;
        }
    }

    public class StateObject
    {
        public object Packet { get; set; }
        public DeviceEventArgs EventArgs { get; set; }
    }
}
