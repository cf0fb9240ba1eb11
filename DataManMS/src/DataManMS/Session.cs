/*
 * Holds a remote endpoint as an address, plain and SSL ports and an SSL flag. GetConnectPort picks
 * the port that matches UseSSL, and derived sessions own the socket connection.
 */
using DataManMS.Network;

namespace DataManMS
{
    abstract class Session
    {
        #region Variables
        public string Address { get; set; }
        int Port { get; set; }
        int SSLPort { get; set; }
        public bool UseSSL { get; set; }
        public ushort SessionID { get; set; }
        protected SocketConnection _socketConnection;
        #endregion

        public Session(string address, int port, int sslport, bool useSsl)
        {
            Address = address;
            SetPort(port);
            SetSSLPort(sslport);
            UseSSL = useSsl;
        }

        public void SetPort(int port)
        {
            Port = port;
        }

        public void SetSSLPort(int sslport)
        {
            SSLPort = sslport;
        }

        public int GetConnectPort()
        {
            // E.g. port 80 and sslport 443 with UseSSL true returns 443; with UseSSL false it
            // returns 80.
            return UseSSL == false ? Port : SSLPort;
        }
    }
}
