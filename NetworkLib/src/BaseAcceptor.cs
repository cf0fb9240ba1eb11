using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace NetworkLib
{
    /// <summary>
    /// Listener of one (session type, protocol, port). TCP and TCP_SSL accept in a loop; a TCP_SSL
    /// connection is handed on only after the TLS server handshake with the certificate given to
    /// Init. UDP has no connection: StartListen binds the port and hands the socket on once.
    /// The subclass builds the session in OnAccepted and registers it with AddSession.
    /// </summary>
    public abstract class BaseAcceptor
    {
        // Callbacks
        public Dele_AddSession OnAddSessionEx = null;

        // Members
        protected Type m_SessionType = null;
        protected PROTOCOL_TYPE m_nPtclType = PROTOCOL_TYPE.TCP;
        protected string m_strAddress = null;
        protected int m_nPort = 0;
        protected X509Certificate2 m_Certificate = null;

        protected Socket m_Listener = null;

        /// <summary>
        /// strAddress is the local address to bind; null binds every address.
        /// </summary>
        public void Init(Type SessionType, PROTOCOL_TYPE nPtclType, string strAddress, int nPort)
        {
            m_SessionType = SessionType;
            m_nPtclType = nPtclType;
            m_strAddress = strAddress;
            m_nPort = nPort;
        }

        /// <summary>
        /// For TCP_SSL: the certificate file (PKCS#12) and its password. A certificate that cannot
        /// be loaded is logged, and StartListen then refuses to listen.
        /// </summary>
        public void Init(Type SessionType, PROTOCOL_TYPE nPtclType, string strAddress, int nPort, string strSslCerti, string strSslCertiPassword)
        {
            Init(SessionType, nPtclType, strAddress, nPort);

            try
            {
                m_Certificate = new X509Certificate2(strSslCerti, strSslCertiPassword);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseAcceptor::Init[Port({0}),Cert({1})] : {2}", m_nPort, strSslCerti, e.Message));
            }
        }

        /// <summary>
        /// Does nothing while already listening.
        /// </summary>
        public void StartListen()
        {
            if (m_Listener != null)
                return;

            try
            {
                if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL && m_Certificate == null)
                {
                    Util.OutputDebugString(string.Format("[LOG] BaseAcceptor::StartListen[Port({0})] : No certificate for SSL", m_nPort));
                    return;
                }

                IPEndPoint ep = new IPEndPoint(m_strAddress == null ? IPAddress.Any : IPAddress.Parse(m_strAddress), m_nPort);

                if (m_nPtclType == PROTOCOL_TYPE.UDP)
                {
                    m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    m_Listener.Bind(ep);
                    this.OnAccepted(new AcceptInfo(m_Listener, null, m_nPtclType));
                    return;
                }

                m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_Listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_Listener.Bind(ep);
                m_Listener.Listen(100);

                Util.OutputDebugString(string.Format("[LOG] BaseAcceptor::StartListen[Port({0}),PtclType({1})] : Listening", m_nPort, m_nPtclType));
                m_Listener.BeginAccept(new AsyncCallback(AC_Accept), m_Listener);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseAcceptor::StartListen[Port({0}),PtclType({1})] : {2}", m_nPort, m_nPtclType, e.Message));
                StopListen();
            }
        }

        /// <summary>
        /// Closes the listening socket (for UDP, the socket handed to the session). Sessions
        /// already accepted keep running.
        /// </summary>
        public void StopListen()
        {
            Socket listener = m_Listener;
            m_Listener = null;

            if (listener != null)
            {
                listener.Close();
            }
        }

        public void Release()
        {
            StopListen();
        }

        /// <summary>
        /// Registers a new session through OnAddSessionEx (NetServerMan sets it to its register).
        /// </summary>
        public void AddSession(BaseSession session)
        {
            if (OnAddSessionEx != null)
            {
                OnAddSessionEx(session);
            }
        }

        protected abstract void OnAccepted(AcceptInfo Info);

        /// <summary>
        /// Completion of one accept. The next accept starts before the new connection is handed
        /// on; a closed listener ends the loop.
        /// </summary>
        private void AC_Accept(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;
            Socket client = null;

            try
            {
                client = listener.EndAccept(ar);
                listener.BeginAccept(new AsyncCallback(AC_Accept), listener);
            }
            catch (Exception e)
            {
                // 리스너 종료
                if (client == null)
                    return;
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseAcceptor::AC_Accept[Port({0})] : {1}", m_nPort, e.Message));
            }

            try
            {
                if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    SslStream stream = new SslStream(new NetworkStream(client, true), false);
                    stream.BeginAuthenticateAsServer(m_Certificate, new AsyncCallback(AC_SslAccept), new AcceptInfo(client, stream, m_nPtclType));
                }
                else
                {
                    this.OnAccepted(new AcceptInfo(client, null, m_nPtclType));
                }
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseAcceptor::AC_Accept[Port({0})] : {1}", m_nPort, e.Message));
                client.Close();
            }
        }

        /// <summary>
        /// Completion of the TLS server handshake. A client that fails it is closed.
        /// </summary>
        private void AC_SslAccept(IAsyncResult ar)
        {
            AcceptInfo Info = (AcceptInfo)ar.AsyncState;

            try
            {
                Info.m_SslClient.EndAuthenticateAsServer(ar);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseAcceptor::AC_SslAccept[Port({0})] : Fail SSL Authentication {1}", m_nPort, e.Message));
                Info.m_SslClient.Close();
                return;
            }

            this.OnAccepted(Info);
        }

        // Property

        public Type SessionType
        {
            get { return m_SessionType; }
        }

        public PROTOCOL_TYPE nProtocolType
        {
            get { return m_nPtclType; }
        }

        public int nPort
        {
            get { return m_nPort; }
        }
    }
}
