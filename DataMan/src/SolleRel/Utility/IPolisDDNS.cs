/*
 * Looks up a device's registered address from a DDNS directory server over TCP. It resolves the
 * server host, with the IPOLIS_DDNS_ADDRESS environment variable overriding the built-in name, and
 * connects to the first resolved address on the given port. It then sends a text request naming
 * the DDNS ID and reads the reply until a blank line or 64 KiB. IPolisInfo parses the reply;
 * failures come back with IsGetDdns false when name resolution failed and true otherwise.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SolleRel.Utility
{
    public static class IPolisDDNS
    {
        private const string strServerAddress = "ddns.camera-vendor.example";
        private const int nBufferSize = 65536;

        public const int SERVER_OLD_PORT = 7016;
        public const int SERVER_NEW_PORT = 7026;

        /// <summary>
        /// Get IPWebcam IP Address with DDNS
        /// </summary>
        /// <param name="nServerPort">DDNS server port</param>
        /// <param name="strDdns">IDWebcam DDNS ID</param>
        /// <returns>IPWebcam IP Address</returns>
        public static IPolisInfo GetAddress(int nServerPort, string strDdns)
        {
            // The socket is one static field shared across calls, so a connection still open from
            // an earlier call is closed before a new one is made.
            if (socket != null && socket.Connected)
            {
                socket.Close();
            }

            IPHostEntry hostEntry = null;
            
            try
            {
                hostEntry = Dns.GetHostEntry(System.Environment.GetEnvironmentVariable("IPOLIS_DDNS_ADDRESS") ?? strServerAddress);
            }
            catch
            {
                // IsGetDdns false marks that the directory server's name itself could not be
                // resolved.
                return new IPolisInfo(false);
            }

            try
            {
                if (hostEntry.AddressList.Length == 0)
                {
                    return new IPolisInfo(true);
                }

                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(hostEntry.AddressList[0].ToString()), nServerPort);

                socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, nBufferSize);
                socket.Connect(endPoint);

                if (socket.Connected)
                {
                    string strRequest = string.Format("DIRGETSVRINFO BMSP/0.3\r\nID: {0}\r\n\r\n", strDdns);
                    byte[] request = Encoding.ASCII.GetBytes(strRequest);

                    socket.Send(request);

                    byte[] receiveBuff = new byte[nBufferSize];

                    int nTotal = 0;
                    int nRead;
                    // Reading stops when the buffer is full, when the peer closes (Receive returns
                    // 0), or when the text received so far contains the blank line that ends the
                    // reply. Each read rescans from the start of the buffer.
                    while (nTotal < receiveBuff.Length && (nRead = socket.Receive(receiveBuff, nTotal, receiveBuff.Length - nTotal, SocketFlags.None)) > 0)
                    {
                        nTotal += nRead;
                        if (Encoding.ASCII.GetString(receiveBuff, 0, nTotal).Contains("\r\n\r\n"))
                        {
                            break;
                        }
                    }

                    // The whole buffer is decoded, not just the nTotal bytes received, so its
                    // unused zero bytes become '\0' characters after the reply text.
                    string strAddress = Encoding.Default.GetString(receiveBuff);

                    socket.Close();

                    return new IPolisInfo(strAddress);
                }
                else
                {
                    socket.Close();
                }
            }
            catch
            {
                // Do nothing
            }

            // Reached after an empty address list is ruled out, when the connect fails or when any
            // socket call throws; IsGetDdns is true and IsSuccess false.
            return new IPolisInfo(true);
        }

        private static Socket socket;
    }
}
