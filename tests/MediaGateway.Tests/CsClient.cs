/*
 * Talks the CS protocol to a gateway over a loopback TCP connection. Send builds a
 * CS_HEADER_PACKET from the command and body length and writes the header and body as one buffer.
 * Read takes a fixed-size header, then as many body bytes as the header announces. LogIn sends one
 * JSON login request and reads the answer with Read. FreePorts is independent of any connection;
 * GatewayProcess uses it to pick the gateway's port.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using CommonLib;
using CommonLib.Network;

namespace MediaGateway.Tests
{
    /// <summary>
    /// A console's end of the CS protocol, for the tests.
    /// </summary>
    class CsClient : IDisposable
    {
        /// <summary>
        /// The marshalled size of the header struct is the number of bytes read before the body
        /// length is known.
        /// </summary>
        public static readonly int HeaderSize = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
        public TcpClient m_Client;
        public NetworkStream m_Stream;

        public CsClient(int nPort)
        {
            m_Client = new TcpClient("127.0.0.1", nPort);
            // A read that waits longer than 10 s throws IOException, which ReadExactly turns into
            // null, so a silent gateway ends a wait loop instead of hanging it.
            m_Client.ReceiveTimeout = 10000;
            m_Stream = m_Client.GetStream();
        }

        public void Send(CS_PACKET_TYPE nType, REQ_TYPE nCommand, SUB_REQ_TYPE nSub, string strJson)
        {
            Send(nType, (ushort)nCommand, nSub, Encoding.UTF8.GetBytes(strJson));
        }

        public void Send(CS_PACKET_TYPE nType, ushort nCommand, SUB_REQ_TYPE nSub, byte[] btBody)
        {
            CS_HEADER_PACKET header = new CS_HEADER_PACKET();
            // The session id is always 0; the command and sub-command travel in the header through
            // the RequestObj.
            header.SetHeader(0, nType, new RequestObj((REQ_TYPE)nCommand, nSub), btBody.Length);
            byte[] btPacket = CS_HEADER_PACKET.Binary_StructuresToBytes(header, btBody);
            m_Stream.Write(btPacket, 0, btPacket.Length);
        }

        /// <summary>
        /// One packet: its header and body; null when the gateway closed the link.
        /// </summary>
        public byte[] Read(out CS_HEADER_PACKET header)
        {
            header = new CS_HEADER_PACKET();
            byte[] btHeader = ReadExactly(HeaderSize);
            if (btHeader == null)
                return null;
            header = CS_HEADER_PACKET.Read_BytesToHeader(btHeader);
            // The body length is nBodySize plus nExtBodySize. When both are 0, the result is an
            // empty array, not null, so null still means only a closed or timed-out link.
            return ReadExactly(header.nBodySize + header.nExtBodySize);
        }

        private byte[] ReadExactly(int nLength)
        {
            byte[] btData = new byte[nLength];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until
            // nLength bytes are in. A return of 0 means the peer closed.
            for (int nRead = 0, n; nRead < nLength; nRead += n)
            {
                try { n = m_Stream.Read(btData, nRead, nLength - nRead); }
                catch (IOException) { return null; }
                if (n <= 0)
                    return null;
            }
            return btData;
        }

        public uint LogIn(string strID, out RES_CODE nResCode)
        {
            Send(CS_PACKET_TYPE.CS_PACKET_JSON, REQ_TYPE.REQ_LOGIN, SUB_REQ_TYPE.NONE,
                 "[{\"TypeName\":\"LogInMedia\",\"SessionType\":0,\"ClientType\":1,\"ID\":\"" + strID + "\"}]");
            CS_HEADER_PACKET header;
            byte[] btBody = Read(out header);
            // The result code is taken even when the body read failed. The session id is reported
            // only when a body arrived; otherwise it is 0.
            nResCode = (RES_CODE)header.nResCode;
            return btBody == null ? 0 : header.nSessID;
        }

        public void Dispose()
        {
            m_Client.Close();
        }

        /// <summary>
        /// First port of nCount consecutive ports that are free on 127.0.0.1.
        /// </summary>
        public static int FreePorts(int nCount)
        {
            // Binding port 0 makes the OS pick a port. That port and the nCount - 1 ports after it
            // must each bind on loopback. If any fails, the search starts again. Example: a pick
            // of 50000 with nCount 2 checks 50000 and 50001.
            while (true)
            {
                TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                int nPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                bool bFree = nPort + nCount < 65536;
                for (int i = 0; i < nCount && bFree; i++)
                {
                    try
                    {
                        TcpListener next = new TcpListener(System.Net.IPAddress.Loopback, nPort + i);
                        next.Start();
                        next.Stop();
                    }
                    catch (SocketException)
                    {
                        bFree = false;
                    }
                }
                if (bFree)
                    return nPort;
            }
        }
    }
}
