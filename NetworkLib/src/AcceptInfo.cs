using System.Net.Sockets;
using System.Net.Security;

namespace NetworkLib
{
    /// <summary>
    /// What an acceptor hands to OnAccepted: the accepted (TCP) or bound (UDP) socket, and for
    /// TCP_SSL the stream already authenticated as server.
    /// </summary>
    public class AcceptInfo
    {
        public Socket m_Client = null;
        public SslStream m_SslClient = null;
        public PROTOCOL_TYPE m_nPtclType = PROTOCOL_TYPE.NONE;

        public AcceptInfo(Socket Client, SslStream SslClient, PROTOCOL_TYPE nPtclType)
        {
            m_Client = Client;
            m_SslClient = SslClient;
            m_nPtclType = nPtclType;
        }
    }
}
