using System;
using System.Net;

namespace NetworkLib
{
    /// <summary>
    /// One buffer to send and how much of it went out. Client is the Socket, or for TCP_SSL the
    /// SslStream, that the send completes on; RemoteEndPoint is the UDP destination.
    /// </summary>
    public class SendPacket : IDisposable
    {
        private object m_Client = null;
        private byte[] m_Buffer = null;
        private int m_nLength = 0;
        private int m_nSentLength = 0;
        private EndPoint m_RemoteEP = null;

        public SendPacket(object Client, byte[] Buffer)
            : this(Client, Buffer, null)
        {
        }

        public SendPacket(object Client, byte[] Buffer, EndPoint RemoteEP)
        {
            m_Client = Client;
            m_Buffer = Buffer;
            m_nLength = (Buffer == null) ? 0 : Buffer.Length;
            m_RemoteEP = RemoteEP;
        }

        public bool IsDone()
        {
            return m_nSentLength >= m_nLength;
        }

        /// <summary>
        /// Drops the buffer; Length stays readable.
        /// </summary>
        public void Dispose()
        {
            m_Buffer = null;
        }

        public byte[] Buffer
        {
            get { return m_Buffer; }
        }

        public object Client
        {
            get { return m_Client; }
        }

        public EndPoint RemoteEndPoint
        {
            get { return m_RemoteEP; }
        }

        public int Length
        {
            get { return m_nLength; }
        }

        public int SentLength
        {
            get { return m_nSentLength; }
            set { m_nSentLength = value; }
        }

        public int RestLength
        {
            get { return m_nLength - m_nSentLength; }
        }

        /// <summary>
        /// Caller's tag of the packet (e.g. its command); BaseSession.nLastSendCommand reports it.
        /// </summary>
        public int nParam { get; set; }

        /// <summary>
        /// Bytes of the running SslStream write (EndWrite gives no count).
        /// </summary>
        public int nTryToSendLength { get; set; }
    }
}
