// Network support of the DataManMS client: one VNP packet (header + body bytes), built for sending or
// cut from the received stream, and the state object the connections hand to the sessions' callbacks.
using System;
using System.Runtime.InteropServices;
using DataManMS.EventArgs;
using DataManMS.Utility;

namespace DataManMS.Network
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

        /// <summary>
        /// A packet of the header alone.
        /// </summary>
        public Packet(T header)
        {
            PacketHeader = header;
            PacketStream = Build(header, null, null);
            PacketStreamLength = PacketStream.Length;
        }

        /// <summary>
        /// A copy of buffer[0..length); the receive buffer is reused by the next read.
        /// </summary>
        public Packet(byte[] buffer, int length)
        {
            PacketStream = new byte[length];
            Array.Copy(buffer, PacketStream, length);
            PacketStreamLength = length;
            ReadHeader();
        }

        /// <summary>
        /// Adds the next received bytes to a packet that is not complete yet.
        /// </summary>
        public void Append(byte[] buffer, int length)
        {
            byte[] stream = new byte[PacketStreamLength + length];
            Array.Copy(PacketStream, stream, PacketStreamLength);
            Array.Copy(buffer, 0, stream, PacketStreamLength, length);
            PacketStream = stream;
            PacketStreamLength = stream.Length;
            ReadHeader();
        }

        /// <summary>
        /// A stream shorter than the header is read as if zero-padded (its type is then 0 until more comes).
        /// </summary>
        private void ReadHeader()
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] head = PacketStream;
            if (PacketStreamLength < size)
            {
                head = new byte[size];
                Array.Copy(PacketStream, head, PacketStreamLength);
            }
            PacketHeader = (T)ObjectByteArrayConverter.ByteArrayToObject(head, typeof(T));
        }

        /// <summary>
        /// Builds the bytes of a packet: the header, then the body (a byte array or a marshalled
        /// struct), then any extra data.
        /// </summary>
        internal static byte[] Build(object header, object body, byte[] extendedData)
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

    /// <summary>
    /// A packet built for sending: a header and its body (XML bytes, a media chunk or a struct).
    /// </summary>
    public class Packet<T1, T2>
    {
        public byte[] PacketStream { get; private set; }

        public Packet(T1 header, T2 body) : this(header, body, null) { }

        public Packet(T1 header, T2 body, byte[] extendedData)
        {
            PacketStream = Packet<T1>.Build(header, body, extendedData);
        }
    }

    public class StateObject
    {
        public object Packet { get; set; }
        public DeviceEventArgs EventArgs { get; set; }
    }
}
