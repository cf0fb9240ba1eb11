using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;

namespace NetworkLib
{
    /// <summary>
    /// Receive buffer of one session. Bytes are read in after RecvLength; the subclass framing
    /// sets PacketLength, and ExtractPacketBuffer cuts that many bytes off the front.
    /// </summary>
    public class RecvPacket
    {
        private object m_ClientSock = null;
        private byte[] m_Buffer = null;
        private int m_nRecvLength = 0;
        private int m_nPacketLength = 0;

        /// <summary>
        /// Sender of the last datagram (UDP); passed by ref to ReceiveFrom.
        /// </summary>
        public EndPoint m_RemoteEP = null;

        public RecvPacket(Socket sock, int nSize, EndPoint RemoteEP)
            : this((object)sock, nSize, RemoteEP)
        {
        }

        public RecvPacket(SslStream stream, int nSize, EndPoint RemoteEP)
            : this((object)stream, nSize, RemoteEP)
        {
        }

        private RecvPacket(object client, int nSize, EndPoint RemoteEP)
        {
            m_ClientSock = client;
            m_Buffer = new byte[nSize];
            m_RemoteEP = RemoteEP;
        }

        /// <summary>
        /// Cuts the first nLength received bytes into a new packet of exactly that size and moves
        /// the rest to the front. Returns null when fewer than nLength bytes were received.
        /// Example: RecvLength 10, nLength 4 gives a 4-byte packet and leaves RecvLength 6.
        /// </summary>
        public RecvPacket ExtractPacketBuffer(int nLength)
        {
            if (nLength <= 0 || nLength > m_nRecvLength)
                return null;

            RecvPacket packet = new RecvPacket(m_ClientSock, nLength, m_RemoteEP);
            System.Buffer.BlockCopy(m_Buffer, 0, packet.m_Buffer, 0, nLength);
            packet.m_nRecvLength = nLength;

            // 남은 데이터를 앞으로 이동
            m_nRecvLength -= nLength;
            System.Buffer.BlockCopy(m_Buffer, nLength, m_Buffer, 0, m_nRecvLength);

            return packet;
        }

        public byte[] Buffer
        {
            get { return m_Buffer; }
        }

        /// <summary>
        /// Size of the buffer. Setting it resizes the buffer and keeps the received bytes; it
        /// never shrinks below RecvLength.
        /// </summary>
        public int Length
        {
            get { return m_Buffer.Length; }
            set { Array.Resize(ref m_Buffer, Math.Max(value, m_nRecvLength)); }
        }

        public int RecvLength
        {
            get { return m_nRecvLength; }
            set { m_nRecvLength = value; }
        }

        /// <summary>
        /// Free room after the received bytes (Length - RecvLength).
        /// </summary>
        public int RestLength
        {
            get { return m_Buffer.Length - m_nRecvLength; }
        }

        public int PacketLength
        {
            get { return m_nPacketLength; }
            set { m_nPacketLength = value; }
        }

        /// <summary>
        /// The Socket, or for TCP_SSL the SslStream, the packet is read from.
        /// </summary>
        public object ClientSock
        {
            get { return m_ClientSock; }
        }
    }
}
