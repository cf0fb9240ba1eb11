/*
 * Runs one network session over TCP, TLS over TCP, UDP or UDP multicast, using the .NET Begin/End
 * asynchronous pattern for connecting, sending and receiving. A derived class supplies the framing
 * test IsDoneRecvPacket and the event handlers OnConnected, OnDisConnected, OnReceived, OnSent and
 * OnBlockSendBuffer. Outgoing packets pass through a queue and an AutoResetEvent that acts as a
 * gate: whoever takes the gate owns the send chain, AC_BeginSend continues it packet by packet,
 * and EndSendChain releases it once the queue is empty. Incoming data loops the same way:
 * BeginReceive posts a read, AC_BeginReceive appends the bytes, and DispatchPacket cuts out
 * complete packets for OnReceived before the next read is posted into the same buffer. Failures on
 * any path go to the private OnDisConnected(int), which closes the socket, clears both queues,
 * calls OnDeleteSession and notifies the derived class at most once until Connect or ConnectSSL
 * resets the flag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using CommonLib;

namespace NetworkLib
{
    /// <summary>
    /// Abstract base for one connection. IComparable orders sessions by m_nSessID, and IDisposable
    /// closes the socket and releases the send gate.
    /// </summary>
    public abstract class BaseSession : IDisposable, IComparable<BaseSession>
    {
        /// <summary>
        /// 최대버퍼 크기
        /// </summary>
        private const int MAX_BUFFER_LENGTH = (1024 * 256);
        /// <summary>
        /// 최소버퍼 크기
        /// </summary>
        private const int MIN_BUFFER_SIZE = 1600;

        // Callbacks
        public Dele_DeleteSession OnDeleteSession = null;

        /// <summary>
        /// SumSentByteCount divides this value by 1000 to pick a one-second slot.
        /// </summary>
        public static uint GetTickCount() { return Win32API.GetTickCount(); } // kernel32 has no GetTickCount under Mono
        
        // Members
        private static uint m_nNextSessID = 0;
        /// <summary>
        /// When true, DispatchPacket hands each extracted packet to the thread pool, so OnReceived
        /// runs off the I/O callback thread and several packets may be handled at once. When false,
        /// OnReceived runs inline on the receive callback.
        /// </summary>
        protected bool m_bThreadPool = true;

        /// <summary>
        /// Neither field is assigned in this class. The Uuid and Key properties only read them.
        /// </summary>
        protected Guid m_Uuid = Guid.Empty;
        protected string m_strKey = "";

        /// <summary>
        /// Set true after a finished connect, after OnAccepted, or after a multicast join. Only
        /// Close and DropMulticastMembership set it false. Every send and receive path checks it
        /// before touching the socket.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// Ensures the derived OnDisConnected runs at most once per connection. Connect and
        /// ConnectSSL reset it, and OnDisConnected(int) sets it.
        /// </summary>
        protected bool m_bNotifiedDisConnect = false;

        protected MODEL_TYPE m_nClientType;

        protected uint m_nSessID;
        /// <summary>
        /// Only stored and returned through nParentSessID.
        /// </summary>
        protected uint m_nParentSessID;

        /// <summary>
        /// Read-only through SessType and never assigned here.
        /// </summary>
        protected uint m_nSessType;
        /// <summary>
        /// Selects the branch taken in every connect, send and receive path. It defaults to TCP.
        /// </summary>
        protected PROTOCOL_TYPE m_nPtclType = PROTOCOL_TYPE.TCP;

        /// <summary>
        /// For TLS sessions the socket stays set alongside m_SslStream. The socket is what the
        /// connected checks test, while the stream carries the data.
        /// </summary>
        protected Socket m_Sock = null;
        protected SslStream m_SslStream = null;

        protected string m_strAddress = "";
        /// <summary>
        /// Target host name passed to the TLS client handshake in AC_Connect. Only ConnectSSL and
        /// the strHostName property set it.
        /// </summary>
        protected string m_strHostName = "";
        protected ushort m_nPort = 0;
        /// <summary>
        /// GetConnectPort returns this instead of m_nPort while the protocol is TCP_SSL.
        /// </summary>
        protected ushort m_nSSLPort = 0;

        /// <summary>
        /// Endpoint of the peer. For UDP, AC_BeginReceive keeps only the datagrams whose source
        /// address and port match it.
        /// </summary>
        protected EndPoint m_RemoteEP = null;

        /// <summary>
        /// Limit on queued outgoing packets. When BeginSend finds the queue at this count, it drops
        /// the oldest packet unless OnBlockSendBuffer has shrunk the queue meanwhile.
        /// </summary>
        protected int m_nMaxQueueCount = 512;
        /// <summary>
        /// Every access locks on the queue object itself, through the Push and Pop helpers or
        /// ClearQueue.
        /// </summary>
        protected Queue<RecvPacket> m_RecvQueue = null;
        protected Queue<SendPacket> m_SendQueue = null;
        /// <summary>
        /// Send gate. Signalled means no send is running. Because it is an AutoResetEvent, a
        /// successful WaitOne consumes the signal, so only one thread holds the gate until someone
        /// calls Set.
        /// </summary>
        protected AutoResetEvent m_SendEvent = null;

        /// <summary>
        /// Five one-second buckets of sent bytes. m_nSentBytePos is the bucket for the current
        /// second, which is still filling.
        /// </summary>
        protected int[] m_arSentByteRate = new int[5];
        protected int m_nSentBytePos = 0;

        /// <summary>
        /// nParam of the packet most recently started by BeginSend(int). It is exposed as
        /// nLastSendCommand.
        /// </summary>
        protected int m_nSendParam = 0;

        /// <summary>
        /// The callbacks are built once in the constructor, and every Begin call reuses the same
        /// delegate instance.
        /// </summary>
        protected AsyncCallback _AC_BeginSend = null;
        protected AsyncCallback _AC_BeginReceive = null;

        // Method
        public BaseSession()
        {
            // 다음 세션 ID 생성
            m_nSessID = GetNextSessionID();
            // Every constructor overload chains here before its own body runs, so the queues exist
            // before ClearQueue or a lock can reach them.
            m_RecvQueue = new Queue<RecvPacket>();
            m_SendQueue = new Queue<SendPacket>();

            // Starts signalled so that the first sender can take the gate.
            m_SendEvent = new AutoResetEvent(true);
            // 비동기 메소드 등록
            _AC_BeginSend    = new AsyncCallback(AC_BeginSend);
            _AC_BeginReceive = new AsyncCallback(AC_BeginReceive);
        }

        /// <summary>
        /// Wraps an accepted socket. If the socket is null or has no remote endpoint, construction
        /// stops with only the ID, queues and gate set. m_Sock then stays null, and Send or
        /// BeginReceive go straight to OnDisConnected.
        /// </summary>
        public BaseSession(Socket sock)
            : this()
        {
            if (sock == null)
                return;

            if (sock.RemoteEndPoint == null)
                return;

            m_Sock = sock;
            m_RemoteEP = m_Sock.RemoteEndPoint;

            // The cast to IPEndPoint assumes an IP socket.
            m_strAddress = string.Format("{0}", ((IPEndPoint)sock.RemoteEndPoint).Address.ToString());

            m_nPort = (ushort)((IPEndPoint)sock.RemoteEndPoint).Port;
        }

        /// <summary>
        /// Takes the protocol and peer explicitly, for example for a UDP socket. A null RemoteEP
        /// leaves the address empty and the port 0.
        /// </summary>
        public BaseSession(Socket sock, PROTOCOL_TYPE nPtclType, EndPoint RemoteEP)
            : this()
        {
            m_Sock = sock;
            m_nPtclType = nPtclType;

            if (RemoteEP != null)
            {
                m_RemoteEP = RemoteEP;

                m_strAddress = string.Format("{0}", ((IPEndPoint)RemoteEP).Address.ToString());

                m_nPort = (ushort)((IPEndPoint)RemoteEP).Port;
            }

            // TCP gets 512. Every other protocol gets 65536, including TCP_SSL, since only TCP is
            // tested.
            m_nMaxQueueCount = (nPtclType == PROTOCOL_TYPE.TCP) ? 512 : 65536;
        }

        public BaseSession(Socket sock, SslStream sslStream, PROTOCOL_TYPE nPtclType)
            : this()
        {
            // The else below pairs with the inner if. So a TCP_SSL session either wraps the socket
            // in a new stream or takes the one given, and for any other protocol sslStream is
            // ignored and m_SslStream stays null.
            if(nPtclType == PROTOCOL_TYPE.TCP_SSL)
            if (sslStream == null)
            {
                // The NetworkStream owns the socket, and the SslStream owns the NetworkStream, so
                // closing the stream also closes the socket. No handshake is done here, so the
                // stream must be authenticated before OnAccepted reads from it.
                m_SslStream = new SslStream(new NetworkStream(sock, true), false);
            }
            else
            {
                m_SslStream = sslStream;
            }
            
            m_nPtclType = nPtclType;

            if (sock != null)
            {
                m_Sock = sock;
                m_RemoteEP = sock.RemoteEndPoint;

                // Casting to IPEndPoint assumes sock has a remote IP endpoint.
                m_strAddress = string.Format("{0}", ((IPEndPoint)m_RemoteEP).Address.ToString());

                m_nPort = (ushort)((IPEndPoint)m_RemoteEP).Port;
            }

            m_nMaxQueueCount = (nPtclType == PROTOCOL_TYPE.TCP) ? 512 : 65536;
        }

        public MODEL_TYPE nClientType
        {
            get { return m_nClientType; }
            set { m_nClientType = value; }
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~BaseSession()
        {
            Close();
            ClearQueue();
            if (m_SendEvent != null)
            {
                m_SendEvent.Dispose();
                m_SendEvent = null;
            }
        }

        /// <summary>
        /// A derived override should call this base method to get the close, the queue clearing and
        /// the finalizer suppression.
        /// </summary>
        public virtual void Dispose()
        {
            Close();
            ClearQueue();
            if (m_SendEvent != null)
            {
                m_SendEvent.Dispose();
                m_SendEvent = null;
            }
            // Prevents the finalizer from running Close and ClearQueue a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDs cycle 1, 2, …, 65534, then 0, then 1 again: when the counter is at 65534, (65534 +
        /// 1) % 65535 gives 0. IDs are therefore unique only within a window of 65,535 sessions.
        /// </summary>
        public static uint GetNextSessionID()
        {
            m_nNextSessID = (m_nNextSessID + 1) % 0xFFFF;

            return m_nNextSessID;
        }

        /// <summary>
        /// Sorts by session ID in ascending order. For example, if this ID is 5 and the other is 3,
        /// the result is 1 and this session sorts after. Equal IDs, which are possible after
        /// wraparound, compare as 0.
        /// </summary>
        public int CompareTo(BaseSession session)
        {
            // 큰 수가 뒤로 오도록 한다.
            if (session.m_nSessID < m_nSessID)
            {
                return 1;
            }
            else if (session.m_nSessID > m_nSessID)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Copies out one complete packet whose length is in PacketLength. It returns null when
        /// that length is 0 or less, or when ExtractPacketBuffer yields nothing.
        /// </summary>
        protected virtual RecvPacket ExtractRecvPacket(RecvPacket packet)
        {
            int nPacketLength = packet.PacketLength;

            if (nPacketLength > 0)
            {        
                RecvPacket buffer = packet.ExtractPacketBuffer(nPacketLength);
                if (buffer == null)
                    return null;

                // The copy carries the packet length. The source's PacketLength is zeroed so the
                // next IsDoneRecvPacket call starts measuring a new packet.
                buffer.PacketLength = nPacketLength;
                
                packet.PacketLength = 0;

                return buffer;
            }
            return null;
        }

        /// <summary>
        /// Only replaces the socket, protocol and endpoint. The address and port strings and
        /// m_bConnected are left unchanged.
        /// </summary>
        public void SetSessionInfo(Socket Sock, PROTOCOL_TYPE nPtclType, EndPoint RemoteEP)
        {
            m_Sock = Sock;
            m_nPtclType = nPtclType;
            m_RemoteEP = RemoteEP;
        }

        /// <summary>
        /// Leaves m_Sock as it is. The send and receive checks still require a non-null m_Sock,
        /// even for a stream-based session.
        /// </summary>
        public void SetSessionInfo(SslStream stream, PROTOCOL_TYPE nPtclType, EndPoint RemoteEP)
        {
            m_SslStream = stream;
            m_nPtclType = nPtclType;
            m_RemoteEP = RemoteEP;
        }

        /// <summary>
        /// Adds a sent count to the bucket for the current second. When the bucket index has moved,
        /// each bucket from the old index up to and including the new one is zeroed first. For
        /// example, old index 1 at 7,300 ms gives (7300 / 1000) % 5 = 2, so bucket 2 is cleared and
        /// then receives the count.
        /// </summary>
        public void SumSentByteCount(int nBitCount)
        {
            int nPos = m_nSentBytePos;
            m_nSentBytePos = (int)((GetTickCount() / 1000) % m_arSentByteRate.Length);

            while (nPos != m_nSentBytePos)
            {
                nPos = (nPos + 1) % m_arSentByteRate.Length;
                m_arSentByteRate[nPos] = 0;
            }

            m_arSentByteRate[m_nSentBytePos] += nBitCount;
        }

        /// <summary>
        /// Averages the four buckets other than the current, still-filling one. For example,
        /// buckets 4000, [current], 2000, 2000, 0 give 8000 / 4 = 2000 bytes per second. Buckets
        /// are only cleared inside SumSentByteCount.
        /// </summary>
        public int GetSentByteRate()
        {
            long nSentByteCount = 0;

            for (int i = 0; i < m_arSentByteRate.Length; i++)
            {
                if (m_nSentBytePos != i)
                {
                    nSentByteCount += m_arSentByteRate[i];
                }
            }

            return (int)(nSentByteCount / (m_arSentByteRate.Length - 1));
        }

        /// <summary>
        /// For example, a TCP_SSL session with m_nSSLPort 443 and m_nPort 80 returns 443. Any other
        /// protocol returns 80.
        /// </summary>
        public ushort GetConnectPort()
        {
            return m_nPtclType == PROTOCOL_TYPE.TCP_SSL ? m_nSSLPort: m_nPort;
        }

        /// <summary>
        /// Returns null when no endpoint is set. Casting null to IPEndPoint does not throw.
        /// </summary>
        public IPEndPoint GetRemoteIPEndPoint()
        {
            return (IPEndPoint)m_RemoteEP;
        }

        /// <summary>
        /// Server-side start for an accepted session. It marks the session connected and resets the
        /// rate buckets. It then calls OnConnected(0, null) before the first read is posted, so the
        /// handler can already send.
        /// </summary>
        public void OnAccepted()
        {
            RecvPacket packet = null;
            m_bConnected = true;
            
            for (int i = 0; i < m_arSentByteRate.Length; i++)
            {
                m_arSentByteRate[i] = 0;
            }

            this.OnConnected(0, null);

            if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
            {
                // TLS reads go through the stream. The first buffer is MIN_BUFFER_SIZE bytes and
                // BeginReceive enlarges it as needed.
                packet = new RecvPacket(m_SslStream, MIN_BUFFER_SIZE, m_RemoteEP);
            }
            else
            {
                packet = new RecvPacket(m_Sock, MIN_BUFFER_SIZE, m_RemoteEP);
            }
            
            BeginReceive(packet);
        }

        /// <summary>
        /// Returns 0 once the connect has been started, not when it finishes; AC_Connect reports
        /// the outcome through OnConnected. It returns -1 and calls OnConnected(-1) synchronously
        /// when setup throws, for example when strAddress is not an IP literal. Close runs first,
        /// so any earlier socket is dropped.
        /// </summary>
        public int Connect(string strAddress, int nPort, int nSSLPort, object state)
        {
            Close();
            m_bNotifiedDisConnect = false;

            try
            {
                m_nPort = (ushort)nPort;
                m_nSSLPort = (ushort)nSSLPort;
                m_strAddress = string.Format("{0}", strAddress);

                if (m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    // Multicast only records Any:port here. No socket is created;
                    // AddMulticastMembership creates and binds it.
                    m_RemoteEP = new IPEndPoint(IPAddress.Any, GetConnectPort());
                }
                else
                {
                    // Every protocol other than multicast gets a TCP stream socket on this path.
                    // For TCP_SSL the port comes from nSSLPort, and the TLS host name must already
                    // be in m_strHostName.
                    m_RemoteEP = new IPEndPoint(IPAddress.Parse(strAddress), GetConnectPort());

                    m_Sock = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // Receive buffer of 2 MiB (2,097,152 bytes), set before connecting.
                    m_Sock.ReceiveBufferSize = (int)(2048 * 1024);
                    Util.OutputDebugString(string.Format("[LOG] BaseSession::Connect[IP({0}:{1})] : Try to connect..", m_strAddress, GetConnectPort()));
                    m_Sock.BeginConnect(m_RemoteEP, new AsyncCallback(AC_Connect), state);
                }
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::Connect[IP({0}:{1}),ErrCode(-1)] : {2}", m_strAddress, GetConnectPort(), e.Message));
                Close();
                this.OnConnected(-1, state);  
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Reuses the SSL port already stored.
        /// </summary>
        public int Connect(string strAddress, int nPort, object state)
        {
            return this.Connect(strAddress, nPort, m_nSSLPort, state);
        }

        /// <summary>
        /// Returns -1 without calling OnConnected unless the protocol is already TCP_SSL. Close and
        /// the flag reset have run by then. strHostName becomes the target host for the handshake
        /// started in AC_Connect.
        /// </summary>
        public int ConnectSSL(string strAddress, int nSSLPort, string strHostName, object state)
        {
            Close();
            m_bNotifiedDisConnect = false;

            if (m_nPtclType != PROTOCOL_TYPE.TCP_SSL)
                return -1;

            try
            {
                m_nPtclType = PROTOCOL_TYPE.TCP_SSL;

                m_strAddress = string.Format("{0}", strAddress);
                m_nSSLPort = (ushort)nSSLPort;
                m_strHostName = string.Format("{0}", strHostName);

                m_RemoteEP = new IPEndPoint(IPAddress.Parse(strAddress), nSSLPort);

                m_Sock = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_Sock.ReceiveBufferSize = (int)(2048 * 1024);
                Util.OutputDebugString(string.Format("[LOG] BaseSession::ConnectSSL[IP({0}:{1})] : Try to connect..", m_strAddress, GetConnectPort()));
                m_Sock.BeginConnect(m_RemoteEP, new AsyncCallback(AC_Connect), state);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::ConnectSSL[IP({0}:{1}),ErrCode(-1)] : {2}", m_strAddress, GetConnectPort(), e.Message));
                Close();
                this.OnConnected(-1, state);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Stores the group and port, then creates a UDP socket only when none exists yet. It binds
        /// the socket to Any:port, joins the group, marks the session connected and starts
        /// receiving. If a socket already exists, only the address fields change and no further
        /// group is joined. Any failure closes the session and returns false.
        /// </summary>
        public bool AddMulticastMembership(string strAddress, int nPort)
        {
            m_strAddress = string.Format("{0}", strAddress);
            m_nPort = (ushort)nPort;

            try
            {
                EndPoint ep = new IPEndPoint(IPAddress.Any, GetConnectPort());
                if (m_Sock == null)
                {
                    // Multicast 소켓
                    m_Sock = new Socket(AddressFamily.InterNetwork,
                                        SocketType.Dgram,
                                        ProtocolType.Udp);

                    Util.OutputDebugString(string.Format("[LOG] BaseSession::AddMulticastMembership[IP(Multicast:{0}:{1})] : Try to Set Socket Option..", m_strAddress, GetConnectPort()));
                    // 1 MiB receive buffer for the datagram socket.
                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 1024 * 1024);
                    // ReuseAddress is set before Bind, because the option only affects later
                    // binds. This lets other sockets bind the same port.
                    m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                    // 소켓을 EndPoint에 바인드 한다 
                    m_Sock.Bind(ep);
                    // The group is parsed from m_strAddress. A value that is not an IP address
                    // throws and ends in the catch.
                    m_Sock.SetSocketOption(SocketOptionLevel.IP,
                                           SocketOptionName.AddMembership,
                                           new MulticastOption(IPAddress.Parse(m_strAddress)));

                    m_bConnected = true;
                    // Multicast reads always use a MIN_BUFFER_SIZE buffer, filled from offset 0.
                    RecvPacket packet = new RecvPacket(m_Sock, MIN_BUFFER_SIZE, ep);
                    BeginReceive(packet);
                }
                else
                {
                    Util.OutputDebugString(string.Format("[LOG] BaseSession::AddMulticastMembership[IP(Multicast:AnyAddress:{1})] : Socket is already binded..", m_strAddress, GetConnectPort()));
                }
                
                
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::AddMulticastMembership[ErrCode : {0}]", e.Message));
                Close();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Leaves the group only while connected, then always closes the session in the finally
        /// block. It returns true even when there was nothing to drop.
        /// </summary>
        public bool DropMulticastMembership()
        {
            try
            {
                if (m_Sock != null && m_bConnected )
                {
                    Util.OutputDebugString(string.Format("[LOG] BaseSession::SetMulticastDropMembership[IP(Multicast:{0}:{1})] : Drop Membership, Socket Option..", m_strAddress, GetConnectPort()));
                    // Clearing the flag before the option call matters: Close, run from the
                    // finally block, sees the session as disconnected and does not call back into
                    // this method.
                    m_bConnected = false;
                    m_Sock.SetSocketOption(SocketOptionLevel.IP,
                                           SocketOptionName.DropMembership,
                                           new MulticastOption(IPAddress.Parse(m_strAddress)));
                }

                return true;
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::SetMulticastDisable[ErrCode : {0}]", e.Message));
                return false;
            }
            finally
            {
                this.Close();
            }
        }
        /// <summary>
        /// DispatchPacket calls this repeatedly and extracts a packet each time it returns true. It
        /// must return false once no complete packet is buffered, or the loop never ends.
        /// </summary>
        protected abstract bool IsDoneRecvPacket(RecvPacket packet);

        /// <summary>
        /// Completion of BeginConnect, run on an I/O thread. A refused or failed connect throws
        /// from EndConnect, and OnConnected receives that socket error code. A TLS session marks
        /// itself connected only after the handshake in AC_SslConnect.
        /// </summary>
        public void AC_Connect(IAsyncResult ar)
        {
            object state = ar.AsyncState;
            try
            {
                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_Connect[IP({0}:{1}), ProtocolType({2})]", m_strAddress, GetConnectPort(), m_nPtclType));

                m_Sock.EndConnect(ar);

                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_Connect[IP({0}:{1}), ProtocolType({2})] : Connected!", m_strAddress, GetConnectPort(), m_nPtclType));

                // SSL 연결 테스트
                if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_Connect[IP({0}:{1}), SSL HostName({2})] : Begin Authenticate SSL as Client", m_strAddress, GetConnectPort(), m_strHostName));

                    // The socket is handed to an owning NetworkStream. Certificates are checked by
                    // ValidateServerCertificate.
                    m_SslStream = new SslStream(new NetworkStream(m_Sock, true),
                                                false,
                                                new RemoteCertificateValidationCallback(ValidateServerCertificate),
                                                null
                    );

                    // Authenticates against m_strHostName. The state object travels on to
                    // AC_SslConnect.
                    m_SslStream.BeginAuthenticateAsClient(m_strHostName, new AsyncCallback(AC_SslConnect), state);
                }
                else
                {
                    // Waits up to 500 ms to take the gate, then signals it whatever happened. The
                    // new connection therefore starts with the gate open.
                    m_SendEvent.WaitOne(500, false);
                    m_SendEvent.Set();

                    // The flag is set before OnConnected, so the handler may send.
                    m_bConnected = true;
                    this.OnConnected(0, state);

                    // 데이터 수신 준비~
                    BeginReceive( new RecvPacket(m_Sock, 8162, m_RemoteEP) );
                }
            }
            catch (SocketException se)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::AC_Connect[IP({0}:{1}),ErrCode({2})] : {3}", m_strAddress, GetConnectPort(), se.ErrorCode, se.Message));
                Close();
                // Close has already run, so m_Sock is null when the handler sees the error code.
                this.OnConnected((int)se.ErrorCode, state);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::AC_Connect[IP({0}:{1}),ErrCode(-1)] : {2}", m_strAddress, GetConnectPort(), e.Message));
                Close();
                this.OnConnected(-1, state);
            }
        }

        /// <summary>
        /// EndAuthenticateAsClient throws when the handshake fails or the certificate callback
        /// rejects the server. This path reports -1.
        /// </summary>
        public void AC_SslConnect(IAsyncResult ar)
        {
            object state = ar.AsyncState;

            try
            {
                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_SslConnect[IP({0}:{1})]", m_strAddress, GetConnectPort()));

                m_SslStream.EndAuthenticateAsClient(ar);

                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_SslConnect[IP({0}:{1})] : Authenticated SSL as Client", m_strAddress, GetConnectPort()));

                // Same gate reset as on the plain TCP path.
                m_SendEvent.WaitOne(500, false);
                m_SendEvent.Set();
                
                m_bConnected = true;
                this.OnConnected(0, state);

                // 데이터 수신 준비~
                BeginReceive( new RecvPacket(m_SslStream, 8162, m_RemoteEP) );

            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::AC_SslConnect[IP({0}:{1}), ErrCode(-1)] : Fail SSL Authentication\n {2}", m_strAddress, GetConnectPort(), e.Message));
                Close();
                this.OnConnected(-1, state);
            }
        }


        /// <summary>
        /// Never throws. Whatever happens, the stream, socket and connected flag are reset in the
        /// finally block. A joined multicast group is left first. A TCP send chain still running
        /// (a reply queued right before Close) is waited for, at most 5 s as Send waits for the
        /// gate, so it is written first.
        /// </summary>
        public void Close()
        {
            try
            {
                // Taking and at once releasing the gate means waiting for a running TCP send chain
                // to give it back. When the wait times out, closing goes ahead anyway. Any
                // exception here is ignored, so the second block still runs.
                if (m_bConnected && m_SendEvent != null && (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL) && m_SendEvent.WaitOne(5000, false))
                    m_SendEvent.Set();
            }
            catch (Exception e)
            {
                e.ToString();
            }

            try
            {
                if (m_bConnected && m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    // DropMulticastMembership clears m_bConnected and calls Close itself. The
                    // nested call skips both of these branches.
                    DropMulticastMembership();
                }

                if (m_SslStream != null)
                {
                    // Closing the stream also closes the socket it owns. m_Sock is closed again
                    // below.
                    m_SslStream.Close();
                }
                if (m_Sock != null)
                {
                    m_Sock.Close();
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            finally
            {
                // With these fields null, a callback that completes later fails the checks at its
                // start and goes to OnDisConnected.
                m_SslStream = null;
                m_Sock = null;

                m_bConnected = false;
            }
        }

        /// <summary>
        /// nErrCode is 0 on success, -1 for a general failure, or a SocketException error code.
        /// state is the object passed to Connect or ConnectSSL, or null from OnAccepted.
        /// </summary>
        public abstract void OnConnected(int nErrCode, object state);
        /// <summary>
        /// Common failure sink, called from every send and receive path and possibly several times
        /// for one failure. Each call closes the session, clears the queues and calls
        /// OnDeleteSession. The derived OnDisConnected runs only on the first call. For multicast,
        /// it only leaves the group and closes, with neither notification.
        /// </summary>
        private void OnDisConnected(int nErrCode)
        {
            if (m_nPtclType != PROTOCOL_TYPE.UDP_MULTICAST)
            {
                Close();
                ClearQueue();

                if (OnDeleteSession != null)
                    OnDeleteSession(m_nSessID);

                if (!m_bNotifiedDisConnect)
                {
                    m_bNotifiedDisConnect = true;

                    // nErrCode is used only in this log line.
                    Util.OutputDebugString(string.Format("[LOG] BaseSession::OnDisConnectedEx[IP({0}:{1}),ErrCode({2})]", m_strAddress, GetConnectPort(), nErrCode));
                    this.OnDisConnected();
                }

            }
            else
            {
                DropMulticastMembership();
            }
        }

        public abstract void OnDisConnected();
        /// <summary>
        /// Receives one extracted packet, by default on a thread-pool thread.
        /// </summary>
        public abstract void OnReceived(RecvPacket packet);

        /// <summary>
        /// Queued packets are discarded without OnSent being called.
        /// </summary>
        private void ClearQueue()
        {
            lock (m_SendQueue)
            {
                m_SendQueue.Clear();
            }

            lock (m_RecvQueue)
            {
                m_RecvQueue.Clear();
            }
        }

        /// <summary>
        /// Blocking send on the caller's thread. It waits up to 5 s for the gate, so it cannot
        /// interleave with a send chain; if the wait times out, it returns SentLength without
        /// writing. It writes in chunks of at most 262,144 bytes, so 600,000 bytes go out as
        /// 262,144 + 262,144 + 75,712. It returns the total sent, or -1 after disconnecting.
        /// </summary>
        public int Send(SendPacket packet)
        {
            if (!m_bConnected || m_Sock == null)
            {
                this.OnDisConnected(-1);
                return -1;
            }

            int nSent = 0;

            try
            {

                if (m_SendEvent.WaitOne(5000, false))
                {
                    while (packet.IsDone() == false)
                    {
                        int nLength = packet.RestLength < MAX_BUFFER_LENGTH ? packet.RestLength : MAX_BUFFER_LENGTH;
                        if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                        {
                            // While the stream cannot write, the loop calls OnBlockSendBuffer,
                            // sleeps 10 ms and retries. It stops only when the session is no
                            // longer connected.
                            if (m_SslStream.CanWrite)
                            {
                                m_SslStream.Write(packet.Buffer, packet.SentLength, nLength);
                                m_SslStream.Flush();

                                // A synchronous SslStream write either sends the whole chunk or
                                // throws, so the full chunk length is credited.
                                nSent = nLength;
                            }
                            else
                            {
                                OnBlockSendBuffer();

                                if (!m_bConnected)
                                { 
                                    break;
                                }
                                Thread.Sleep(10);
                                continue;
                            }
                        }
                        else
                        {
                            // Polls for up to 10 microseconds for writability. Otherwise it takes
                            // the same blocked path as TLS.
                            if (m_Sock.Poll(10, SelectMode.SelectWrite))
                            {
                                nSent = m_Sock.Send(packet.Buffer, packet.SentLength, nLength, System.Net.Sockets.SocketFlags.None);
                            }
                            else
                            {
                                OnBlockSendBuffer();

                                if (!m_bConnected)
                                {
                                    break;
                                }
                                Thread.Sleep(10);
                                continue;
                            }
                        }

                        // A zero-byte send is treated as a lost connection.
                        if (nSent > 0)
                        {
                            packet.SentLength += nSent;
                            this.SumSentByteCount(nSent);
                        }
                        else
                        {
                            m_SendEvent.Set();
                            OnDisConnected(-1);
                            return -1;
                        }
                    }
                    m_SendEvent.Set();
                }
            }
            catch (NotSupportedException ne)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::Send[IP({0}:{1}),ExpType({2})] : There is already a write operation in progress.", 
                        m_strAddress, GetConnectPort(), ne.GetType()));
                try
                {
                    // The null check is needed because Dispose sets m_SendEvent to null.
                    if (m_bConnected && m_SendEvent!=null)
                        m_SendEvent.Set();
                }
                catch (Exception ee) { }

                Thread.Sleep(5);

                return packet.SentLength;
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::Send[IP({0}:{1}),ExpType({2})] : Call OnDisConnected(-1)", 
                        m_strAddress, GetConnectPort(), e.GetType()));

                try
                {
                    if (m_bConnected && m_SendEvent != null)
                        m_SendEvent.Set();
                }
                catch (Exception ee) { }
                this.OnDisConnected(-1);

                return -1;
            }

            return packet.SentLength;
        }

        /// <summary>
        /// Queues a packet and starts the send chain if no chain is running. Returns false only
        /// when not connected, or when starting the chain returned an error code. If the chain is
        /// already running, the packet is only queued, and the running chain picks it up; a chain
        /// that ended meanwhile leaves it to be sent from here.
        /// </summary>
        public bool BeginSend(SendPacket packet, bool bRetry)
        {
            int nRet = 0;

            if (!m_bConnected || m_Sock == null)
            {
                this.OnDisConnected(-1);
                return false;
            }

            try
            {
                // A zero timeout only tests the gate. Success means no chain is running, and this
                // call starts one.
                if (m_SendEvent.WaitOne(0, false))
                {
                    int nCnt = m_SendQueue.Count;
                    // Queue full. OnBlockSendBuffer gets a chance to drain it. If the count has
                    // not changed, the oldest packet is dropped without OnSent. For example, with
                    // a limit of 512, the count goes 512 → 511, then 512 after the push.
                    if (nCnt >= m_nMaxQueueCount)
                    {
                        this.OnBlockSendBuffer();
                        if (nCnt == m_SendQueue.Count)
                        {
                            this.PopSendQueue();
                        }
                    }

                    this.PushSendQueue(packet);

                    // With a timeout of 0, BeginSend(int) skips the writability poll and starts
                    // the write at once.
                    while ((nRet = this.BeginSend(0)) == (int)SocketError.TimedOut)
                    {
                        if (!bRetry)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }

                    // A non-zero result means nothing was started: NoData or NotConnected. The
                    // gate is handed back before returning false.
                    if (nRet != 0)
                    {
                        m_SendEvent.Set();
                        return false;
                    }
                }
                else
                {
                    // The gate is held by a running chain. The packet is only queued, under the
                    // same overflow rule as above.
                    int nCnt = m_SendQueue.Count;
                    if (nCnt >= m_nMaxQueueCount)
                    {
                        this.OnBlockSendBuffer();
                        if (nCnt == m_SendQueue.Count)
                        {
                            this.PopSendQueue();
                        }
                    }

                    this.PushSendQueue(packet);

                    // A chain that ended between the gate test above and this push has left the
                    // packet behind: the gate is free again, so the packet is sent from here.
                    if (m_SendEvent.WaitOne(0, false) && this.BeginSend(0) != 0)
                    {
                        // Nothing was started, because the queue was already drained. EndSendChain
                        // releases the gate and picks up anything queued meanwhile.
                        EndSendChain();
                    }
                }
            }
            catch (SocketException se)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::BeginSend[SID({0}),IP({1}:{2}),ErrCode({3})] : {4}",
                        m_nSessID, m_strAddress, GetConnectPort(), se.ErrorCode, se.Message));

                this.OnDisConnected((int)se.ErrorCode);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::BeginSend[SID({0}),IP({1}:{2}),ErrCode(-1)] : {3}",
                        m_nSessID, m_strAddress, GetConnectPort(), e.Message));

                this.OnDisConnected(-1);
            }

            return true;
        }

        /// <summary>
        /// The caller must hold the gate. It pops one packet and starts writing its first chunk;
        /// AC_BeginSend carries on from there. It returns 0 when a write started, and also 0 after
        /// a failure that has already released the gate and disconnected, so callers do not release
        /// it again. It returns NoData for an empty queue or a finished packet, and TimedOut only
        /// when nTimeOut &gt; 0 and the poll fails.
        /// </summary>
        private int BeginSend(int nTimeOut)
        {
            SocketError err = SocketError.Success;

            if (!m_bConnected || m_Sock == null)
            {
                this.OnDisConnected(-1);
                return (int)SocketError.NotConnected;
            }

            try
            {
                if (nTimeOut > 0
                    && !m_Sock.Poll(nTimeOut, SelectMode.SelectWrite)
                    )
                {
                    OnBlockSendBuffer();

                    return (int)SocketError.TimedOut;
                }

                SendPacket packet = this.PopSendQueue();

                // A packet with nothing left to send is still dequeued, and OnSent is not called
                // for it.
                if (packet == null || packet.RestLength == 0)
                    return (int)SocketError.NoData;

                if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    int nLength = packet.RestLength < MAX_BUFFER_LENGTH ? packet.RestLength : MAX_BUFFER_LENGTH;

                    if (m_nPtclType == PROTOCOL_TYPE.TCP)
                    {
                        // With the out-SocketError overload, failures come back in err instead of
                        // being thrown. The throw below routes them to the common catch.
                        IAsyncResult ar = m_Sock.BeginSend(packet.Buffer,
                            packet.SentLength,
                            nLength,
                            System.Net.Sockets.SocketFlags.None, out err, _AC_BeginSend, packet);

                        this.m_nSendParam = packet.nParam;

                        if (ar == null || err != SocketError.Success)
                        {
                            Util.OutputDebugString(string.Format("[LOG] BaseSession::BeginSend[SID({0}),IP({1}:{2})] : BeginSend's Return is null", m_nSessID, m_strAddress, GetConnectPort()));
                            throw new Exception();
                        }
                    }
                    else if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                    {
                        // SslStream.EndWrite returns no count, so AC_BeginSend credits this
                        // recorded chunk length instead.
                        packet.nTryToSendLength = nLength;
                        IAsyncResult ar = m_SslStream.BeginWrite(packet.Buffer,
                            packet.SentLength,
                            nLength,
                            _AC_BeginSend, packet);

                        this.m_nSendParam = packet.nParam;

                        if (ar == null)
                        {
                            Util.OutputDebugString(string.Format("[LOG] BaseSession::BeginSend[SID({0}),IP({1}:{2})] : BeginWrite's Return is null", m_nSessID, m_strAddress, GetConnectPort()));
                            throw new Exception();
                        }
                    }
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP || m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    // UDP sends the whole remainder as one datagram to the packet's own
                    // destination, without the 262,144-byte cap.
                    m_Sock.BeginSendTo(packet.Buffer,
                        packet.SentLength,
                        packet.RestLength,
                        System.Net.Sockets.SocketFlags.None,
                        packet.RemoteEndPoint,
                        _AC_BeginSend, packet);
                }
            }
            catch (SocketException se)
            {
                Util.OutputDebugString(string.Format(
                        "[LOG] BaseSession::BeginSend[SID({0}),IP({1}:{2}),SocketException({3})] : {4}",
                        m_nSessID, m_strAddress, GetConnectPort(), se.ErrorCode, se.Message));

                // The caller holds the gate: it is released first, so Close does not wait on it.
                m_SendEvent.Set();
                OnDisConnected((int)se.ErrorCode);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::BeginSend[SID({0}),IP({1}:{2}), {3}] : {4}",
                    m_nSessID, m_strAddress, GetConnectPort(), e.GetType(), e.Message));

                m_SendEvent.Set();
                this.OnDisConnected(-1);
            }

            return 0;
        }

        /// <summary>
        /// Completion of one asynchronous write, run on an I/O thread while the chain holds the
        /// gate. It either writes the next chunk of the same packet or, once the packet is done,
        /// calls OnSent and starts the next queued packet. The write is ended on packet.Client,
        /// cast by protocol.
        /// </summary>
        private void AC_BeginSend(IAsyncResult ar)
        {
            SendPacket packet = null;
            int nSent = 0;
            int nRetBeginSend = 0;
                        
            if (!m_bConnected || m_Sock == null)
            {
                // A session closed while this write was under way has disposed the event.
                try
                {
                    // EndSend is not called on this path. The gate is released so no thread
                    // waiting on it stays blocked.
                    if (m_SendEvent != null)
                        m_SendEvent.Set();
                }
                catch (Exception ee) { }
                return; 
            }

            try
            {
                packet = (SendPacket)ar.AsyncState; 
                
                if (packet == null)
                {
                    m_SendEvent.Set();
                    this.OnDisConnected(-1);
                    return;
                }

                if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                    {
                        ((SslStream)packet.Client).EndWrite(ar);
                        // The length recorded in BeginSend is taken as sent.
                        nSent = packet.nTryToSendLength;
                    }
                    else
                    {
                        nSent = ((Socket)packet.Client).EndSend(ar);
                    }

                    // A zero-byte completion is treated as a lost connection. The gate is released
                    // before disconnecting.
                    if (nSent > 0)
                    {
                        packet.SentLength += nSent;
                        this.SumSentByteCount(nSent);
                    }
                    else
                    {
                        m_SendEvent.Set();
                        this.OnDisConnected(-1);
                        return;
                    }

                    if (packet.IsDone())
                    {
                        this.OnSent(packet);

                        // A timeout of 0 never polls. Any non-zero result means the queue is
                        // empty, and the chain ends.
                        while ((nRetBeginSend = this.BeginSend(0)) == (int)SocketError.TimedOut)
                        {
                            Thread.Sleep(5);
                        }

                        if (nRetBeginSend != 0)
                        {
                            EndSendChain();
                        }
                    }
                    else
                    {
                        // Partial write: the next chunk starts at the new SentLength. For example,
                        // with a 300,000-byte packet whose first 262,144-byte write reports
                        // 200,000 bytes, the next write starts at offset 200,000 for min(100,000,
                        // 262,144) = 100,000 bytes.
                        SocketError err = SocketError.Success;

                        int nLength = packet.RestLength < MAX_BUFFER_LENGTH ? packet.RestLength : MAX_BUFFER_LENGTH;

                        if (m_nPtclType == PROTOCOL_TYPE.TCP)
                        {
                            if (m_Sock.BeginSend(packet.Buffer,
                                  packet.SentLength,
                                  nLength,
                                  System.Net.Sockets.SocketFlags.None, out err, _AC_BeginSend, packet) == null
                                  || err != SocketError.Success)
                            {
                                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_BeginSend[SID({0}),IP({1}:{2}),ErrCode({3})] : BeginSend's Return is null", m_nSessID, m_strAddress, GetConnectPort(), err));
                                throw new Exception();
                            }
                        }
                        else if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                        {
                            packet.nTryToSendLength = nLength;
                            if (m_SslStream.BeginWrite(packet.Buffer,
                                packet.SentLength,
                                nLength,
                                _AC_BeginSend, packet) == null)
                            {
                                Util.OutputDebugString(string.Format("[LOG] BaseSession::AC_BeginSend[SID({0}),IP({1}:{2})] : BeginWrite's Return is null", m_nSessID, m_strAddress, GetConnectPort()));
                                throw new Exception();
                            }
                        }
                    }
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP || m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    // A datagram must go out whole. A count different from packet.Length ends the
                    // session.
                    nSent = ((Socket)packet.Client).EndSendTo(ar);
                    
                    if (nSent != packet.Length)
                    {
                        m_SendEvent.Set();
                        this.OnDisConnected(-1);
                        return;
                    }
                    
                    {
                        packet.SentLength += nSent;
                        this.SumSentByteCount(nSent);

                        this.OnSent(packet);
                    }

                    // Same continuation as the TCP path: next packet, or end of chain.
                    while ((nRetBeginSend = this.BeginSend(0)) == (int)SocketError.TimedOut)
                    {
                        Thread.Sleep(5);
                    }

                    if (nRetBeginSend != 0)
                    {
                        EndSendChain();
                    }
                }
            }
            catch (SocketException se)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::AC_BeginSend[SID({0}),IP({1}:{2}),ErrCode({3}] : {4}",
                        m_nSessID, m_strAddress, GetConnectPort(), se.ErrorCode, se.Message));
                try
                {
                    if (m_bConnected && m_SendEvent != null)
                        m_SendEvent.Set();
                }
                catch (Exception e)
                {
                }
                this.OnDisConnected((int)se.ErrorCode);
                return;
            }
            catch (NotSupportedException nse)
            {
                Util.OutputDebugString(string.Format(
                    "[LOG] BaseSession::Send[SID({0}),IP({1}:{2}),ErrCode({3})] : There is already a write operation in progress.\n{4}",
                        m_nSessID, m_strAddress, GetConnectPort(), -1, nse.Message));
                
                Thread.Sleep(5);
                try
                {
                    if (m_bConnected && m_SendEvent != null)
                        m_SendEvent.Set();
                }
                catch (Exception ee) { }

                this.OnSent(packet);

                return;
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::AC_BeginSend[SID({0}),IP({1}:{2}),ErrCode(-1)] : {3}",
                        m_nSessID, m_strAddress, GetConnectPort(), e.Message));

                try
                {
                    if (m_bConnected && m_SendEvent != null)
                        m_SendEvent.Set();
                }
                catch (Exception ee) { }
                this.OnDisConnected(-1);
                return;
            }
        }

        /// <summary>
        /// Ends a send chain: the gate is released, and taken back to send on when a packet was
        /// queued meanwhile by a BeginSend that found the gate still held.
        /// </summary>
        private void EndSendChain()
        {
            // Each pass releases the gate. If packets are waiting and the gate can be taken back,
            // the next packet is started. A result of 0 hands the chain to AC_BeginSend and ends
            // the loop, while a non-zero result loops to release again. When WaitOne fails,
            // another caller has taken the gate and owns the chain.
            do
            {
                m_SendEvent.Set();
            }
            while (m_SendQueue.Count > 0 && m_SendEvent.WaitOne(0, false) && this.BeginSend(0) != 0);
        }

        /// <summary>
        /// Posts one read into packet.Buffer at offset RecvLength. Bytes of an unfinished packet
        /// already in the buffer stay in front of the new data.
        /// </summary>
        public void BeginReceive(RecvPacket packet)
        {
            if (!m_bConnected || m_Sock == null)
            {
                this.OnDisConnected(-1);
                return;
            }
 
            try
            {
                SocketError err = SocketError.Success;

                if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    int nRestLength = packet.RestLength;
                    // The buffer is full, so Length is raised by 2048 before reading. For example,
                    // Length 8162 with 8162 bytes received becomes 10210.
                    if (nRestLength == 0)                    
                    {
                        packet.Length = packet.Length + 2048;
                        nRestLength = packet.RestLength;
                    }

                    if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                    {
                        if (m_SslStream.BeginRead(
                            packet.Buffer,
                            packet.RecvLength,
                            nRestLength < MAX_BUFFER_LENGTH ? nRestLength : MAX_BUFFER_LENGTH,
                            _AC_BeginReceive, packet
                            ) == null)
                        {
                            Util.OutputDebugString(string.Format("[LOG] BaseSession::BeginReceive[SID({0}),IP({1}:{2})] : BeginRead's Return is null", m_nSessID, m_strAddress, GetConnectPort()));
                            
                            throw new Exception();
                        }
                    }
                    else
                    {
                        if (m_Sock.BeginReceive(
                            packet.Buffer,
                            packet.RecvLength,
                            nRestLength < MAX_BUFFER_LENGTH ? nRestLength : MAX_BUFFER_LENGTH,
                            System.Net.Sockets.SocketFlags.None, out err,
                            _AC_BeginReceive, packet
                            ) == null || err != SocketError.Success)
                        {
                            Util.OutputDebugString(string.Format("[LOG] BaseSession::BeginReceive[SID({0}),IP({1}:{2}),ErrCode({3})] : BeginReceive's Return is null", m_nSessID, m_strAddress, GetConnectPort(), err));
                            
                            throw new Exception();
                        }
                    }
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP)
                {
                    // The source endpoint is written into packet.m_RemoteEP. AC_BeginReceive
                    // compares it with m_RemoteEP.
                    m_Sock.BeginReceiveFrom(
                        packet.Buffer,
                        packet.RecvLength,
                        packet.RestLength,
                        System.Net.Sockets.SocketFlags.None, ref packet.m_RemoteEP,
                        _AC_BeginReceive, packet
                    );
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    // 받기 만 함.
                    m_Sock.BeginReceiveFrom(
                        packet.Buffer,
                        0,
                        MIN_BUFFER_SIZE,
                        System.Net.Sockets.SocketFlags.None, ref packet.m_RemoteEP,
                        _AC_BeginReceive, packet
                    );
                }
            }
            catch (SocketException se)
            {
                Util.OutputDebugString(string.Format(
                        "[EXCEPTION] BaseSession::BeginReceive[SID({0}),IP({1}:{2}),ErrCode({3})] : {4}",
                        m_nSessID, m_strAddress, GetConnectPort(), se.ErrorCode, se.Message));
                this.OnDisConnected(se.ErrorCode);
            }
            catch (Exception e)
            {
                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::BeginReceive[SID({0}),IP({1}:{2}),{3}] : {4}",
                        m_nSessID, m_strAddress, GetConnectPort(), e.GetType(), e.Message));

                this.OnDisConnected(-1);
                return;
            }
        }

        /// <summary>
        /// Completion of one read. It appends the bytes, lets DispatchPacket deliver complete
        /// packets and posts the next read. A count of 0 disconnects.
        /// </summary>
        private void AC_BeginReceive(IAsyncResult ar)
        {
            RecvPacket packet;
            int nRecv = 0;

            if (!m_bConnected || m_Sock == null)
            {
                // A read completing after Close also ends up here. If Close was called directly,
                // the notify flag is still clear, so the derived OnDisConnected runs now.
                this.OnDisConnected(-1);
                return;
            }

            try
            {
                // A missing packet or source aborts a TCP session. For UDP and multicast,
                // receiving simply stops.
                if ((packet = (RecvPacket)ar.AsyncState) == null || packet.ClientSock == null)
                {
                    if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                    {
                        Util.OutputDebugString(string.Format(
                            "[EXCEPTION] BaseSession::AC_BeginReceive[SID({0}),IP({1}:{2}),PtclType({3})] : IAsyncResult.AsyncState is invalid",
                                m_nSessID, m_strAddress, GetConnectPort(), m_nPtclType));
                    
                        throw new Exception();
                    }

                    return;
                }

                if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                    {
                        nRecv = ((SslStream)(packet.ClientSock)).EndRead(ar);
                    }
                    else
                    {
                        nRecv = ((Socket)(packet.ClientSock)).EndReceive(ar);
                    }

                    if (nRecv > 0)
                    {
                        // RecvLength grows by the count. The same packet object is reposted, so a
                        // partial packet keeps its bytes for the next read.
                        packet.RecvLength += nRecv;

                        // 데이터 후처리
                        this.DispatchPacket(packet);

                        // 다음 데이터 수신 대기
                        this.BeginReceive(packet);
                    }
                    else
                    {
                        this.OnDisConnected(-1);
                    }
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP)
                {
                    if ((nRecv = ((Socket)packet.ClientSock).EndReceiveFrom(ar, ref packet.m_RemoteEP)) > 0)
                    {
                        // Datagrams from any other address or port are not counted. The next read
                        // overwrites them at the same offset.
                        if (
                            ((IPEndPoint)m_RemoteEP).Address.ToString() == ((IPEndPoint)packet.m_RemoteEP).Address.ToString() &&
                            ((IPEndPoint)m_RemoteEP).Port == ((IPEndPoint)packet.m_RemoteEP).Port
                            )
                        {
                            packet.RecvLength += nRecv;

                            this.DispatchPacket(packet);
                        }

                        this.BeginReceive(packet);
                    }
                    else
                    {
                        this.OnDisConnected(-1);
                    }
                }
                else if (m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    EndPoint ep = new IPEndPoint(IPAddress.Any, GetConnectPort());
                    if ((nRecv = ((Socket)packet.ClientSock).EndReceiveFrom(ar, ref ep)) > 0)
                    {
                        // Assigned rather than added, since every multicast datagram starts at
                        // offset 0.
                        packet.RecvLength = nRecv;
                        this.DispatchPacket(packet);

                        this.BeginReceive(packet);
                    }
                    else
                    {
                        this.OnDisConnected(-1);
                    }
                }
            }
            catch (SocketException se)
            {
                // A multicast datagram larger than the buffer keeps the session open. Reading
                // restarts with a fresh MIN_BUFFER_SIZE packet.
                if (m_bConnected && se.ErrorCode == (int)SocketError.MessageSize && m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
                {
                    Util.OutputDebugString(string.Format("[EXCEPTION] BaseSession::AC_BeginReceive[SID({0}),IP({1}:{2}),PtclType({3}),ErrCode({4})] : MessageSize Over on Multicast",
                        m_nSessID, m_strAddress, GetConnectPort(), m_nPtclType, se.ErrorCode));
                    EndPoint ep = new IPEndPoint(IPAddress.Any, GetConnectPort());
                    RecvPacket packet2 = new RecvPacket(m_Sock, MIN_BUFFER_SIZE, ep);
                    BeginReceive(packet2);
                    return;
                }
                Util.OutputDebugString(string.Format(
                        "[EXCEPTION] BaseSession::AC_BeginReceive[SID({0}),IP({1}:{2}),PtclType({3}),ErrCode({4})] : {5}",
                        m_nSessID, m_strAddress, GetConnectPort(), m_nPtclType, se.ErrorCode, se.Message));

                this.OnDisConnected(se.ErrorCode);
            }
            catch (Exception e)
            {
                // An exception whose Message is exactly this text returns without disconnecting.
                if (e.Message == "SocketError.OperationAborted")
                    return;

                Util.OutputDebugString(string.Format(
                    "[EXCEPTION] BaseSession::AC_BeginReceive[SID({0}),IP({1}:{2}),PtclType({3}),ErrCode(-1)] : {4}\n{5}",
                        m_nSessID, m_strAddress, GetConnectPort(), m_nPtclType, e.Message, e.StackTrace));

                this.OnDisConnected(-1);
            }
        }

        /// <summary>
        /// Called when sending cannot proceed: a full send queue in BeginSend, a failed writability
        /// poll, or a TLS stream that cannot write. BeginSend checks the queue count again after it
        /// returns.
        /// </summary>
        public abstract void OnBlockSendBuffer();

        /// <summary>
        /// Runs on the I/O callback thread once a packet's bytes have gone out, and also on the
        /// NotSupportedException path of AC_BeginSend.
        /// </summary>
        public abstract void OnSent(SendPacket packet);

        /// <summary>
        /// Thread-pool entry point. A packet whose session closed before the pool ran it is
        /// skipped.
        /// </summary>
        private void WC_OnRecevied(object state)
        {
            if (m_bConnected)
            {
                this.OnReceived((RecvPacket)state);
            }
        }

        /// <summary>
        /// Multicast delivers each datagram as one packet, inline and not through the thread pool.
        /// Other protocols extract packets while IsDoneRecvPacket reports one complete.
        /// </summary>
        public void DispatchPacket(RecvPacket packet)
        {
            if (m_nPtclType == PROTOCOL_TYPE.UDP_MULTICAST)
            {
                packet.PacketLength = packet.RecvLength;
                RecvPacket buffer = this.ExtractRecvPacket(packet);
                if (buffer != null)
                {
                    this.OnReceived(buffer);
                }
                return;
            }
 
            while (this.IsDoneRecvPacket(packet))
            {
                if (m_nPtclType == PROTOCOL_TYPE.TCP || m_nPtclType == PROTOCOL_TYPE.TCP_SSL || m_nPtclType == PROTOCOL_TYPE.UDP)
                {
                    RecvPacket buffer = this.ExtractRecvPacket(packet);
                    if (buffer != null)
                    {
                        if (m_bThreadPool)
                        {
                            ThreadPool.QueueUserWorkItem( new WaitCallback( WC_OnRecevied ), buffer );
                        }
                        else
                        {
                            this.OnReceived(buffer);
                        }
                    }

                    // Once the buffer has grown past 262,144 bytes, it is cut back to that length
                    // whenever more than 65,536 bytes of room are unused. For example, a
                    // 300,000-byte buffer with 290,000 bytes of room goes back to 262,144.
                    if (packet.Length > MAX_BUFFER_LENGTH)
                    {
                        if (packet.RestLength > (64 * 1024))
                        {
                            packet.Length = MAX_BUFFER_LENGTH;
                        }
                    }
                }
            }
        }

        private void PushSendQueue(SendPacket packet)
        {
            lock (m_SendQueue)
            {
                m_SendQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// Returns null on an empty queue, which BeginSend(int) turns into NoData.
        /// </summary>
        private SendPacket PopSendQueue()
        {
            SendPacket packet = null;
            lock (m_SendQueue)
            {
                if (m_SendQueue.Count > 0)
                {
                    packet = m_SendQueue.Dequeue();
                }
            }
            return packet;
        }

        private void PushRecvQueue(RecvPacket packet)
        {
            lock (m_RecvQueue)
            {
                m_RecvQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// Returns null when the queue is empty.
        /// </summary>
        public RecvPacket PopRecvQueue()
        {
            RecvPacket packet = null;
            lock (m_RecvQueue)
            {
                if (m_RecvQueue.Count > 0)
                {
                    packet = m_RecvQueue.Dequeue();
                }
            }
            return packet;
        }

        // Property

        public static bool ValidateServerCertificate(
              object sender,
              X509Certificate certificate,
              X509Chain chain,
              SslPolicyErrors sslPolicyErrors)
        {
            SslPolicyErrors errors = sslPolicyErrors;

            // Any policy error, such as a name mismatch, an untrusted chain or a missing
            // certificate, is logged and then rejects the server. The handshake then fails in
            // AC_SslConnect.
            if (errors != SslPolicyErrors.None)
                Util.OutputDebugString(string.Format("ValidateServerCertificate error: {0} ", errors));

            // Do not allow this client to communicate with unauthenticated servers.
            if (errors == SslPolicyErrors.None)
                return true;

            return false;
        }

        /// <summary>
        /// The setter replaces the generated ID. OnDeleteSession and log lines use whatever value
        /// is current.
        /// </summary>
        public uint nSessID
        {
            get { return m_nSessID; }
            set { m_nSessID = value; }
        }

        public uint nParentSessID
        {
            get { return m_nParentSessID; }
            set { m_nParentSessID = value; }
        }

        public uint SessType
        {
            get { return m_nSessType; } 
        }

        public Guid Uuid
        {
            get { return m_Uuid; }

        }

        public virtual string Key
        {
            get { return m_strKey; }
        }

        public bool IsConnected
        {
            get { return m_bConnected; }
        }

        public PROTOCOL_TYPE nProtocolType
        {
            get { return m_nPtclType; }
            set { m_nPtclType = value; }
        }

        public string strAddress
        {
            get { return m_strAddress; }
            set { m_strAddress = value; }
        }

        public int nPort
        {
            get { return (int)m_nPort; }
            set { m_nPort = (ushort)value; }
        }

        public int nSSLPort
        {
            get { return (int)m_nSSLPort; }
            set { m_nSSLPort = (ushort)value; }
        }

        public string strHostName
        {
            get { return m_strHostName; }
            set { m_strHostName = string.Format("{0}", value); }
        }

        /// <summary>
        /// The stream for TLS, otherwise the socket. Both are null after Close.
        /// </summary>
        public object Client
        {
            get 
            {
                if (m_nPtclType == PROTOCOL_TYPE.TCP_SSL)
                {
                    return m_SslStream;
                }
                return m_Sock; 
            }
        }

        /// <summary>
        /// True only while connected over a stream whose handshake has completed.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                if (m_bConnected && m_SslStream != null && m_SslStream.IsAuthenticated)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reads and writes m_Sock directly, so it throws NullReferenceException after Close. The
        /// timeout applies to the blocking socket sends in Send.
        /// </summary>
        public int nSendSockTimeOut
        {
            get { return m_Sock.SendTimeout; }
            set { m_Sock.SendTimeout = value; }
        }

        /// <summary>
        /// Returns 0 when there is no socket or the option read fails. Values below 8192 are raised
        /// to 8192; for example, 4096 sets 8192.
        /// </summary>
        public int nSendSockBufferSize
        {
            get
            {
                int nSockBufSize = 0;

                try
                {
                    if (m_Sock != null)
                    {
                        nSockBufSize = (int)m_Sock.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EXCEPTION] BaseSession.nSendSockBufferSize (GetSocketOption): " + e.Message);
                }
                return nSockBufSize;
            }
            set
            {
                try
                {
                    int nSetBufSize = value > 8192 ? value : 8192;
                    if (m_Sock != null)
                    {
                        m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, nSetBufSize);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EXCEPTION] BaseSession.nSendSockBufferSize (SetSocketOption): " + e.Message);
                }
            }
        }

        /// <summary>
        /// Same rules as nSendSockBufferSize, applied to the receive buffer.
        /// </summary>
        public int nRecvSockBufferSize
        {
            get
            {
                int nSockBufSize = 0;
                try
                {
                    if (m_Sock != null)
                    {
                        nSockBufSize = (int)m_Sock.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EXCEPTION] BaseSession.nRecvSocBufferSize (GetSocketOption): " + e.Message);
                }
                return nSockBufSize;
            }
            set
            {
                try
                {
                    int nSetBufSize = value > 8192 ? value : 8192;
                    if (m_Sock != null)
                    {
                        m_Sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, nSetBufSize);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[EXCEPTION] BaseSession.nRecvSocBufferSize (SetSocketOption): " + e.Message);
                }
            }
        }

        /// <summary>
        /// Overrides the constructor default. BeginSend checks the new limit on its next call.
        /// </summary>
        public int nMaxQueueCount
        {
            get { return m_nMaxQueueCount; }
            set { m_nMaxQueueCount = value; }
        }

        /// <summary>
        /// Read without taking the queue lock.
        /// </summary>
        public int nRecvQueueCount
        {
            get { return m_RecvQueue.Count; }
        }

        public int nSendQueueCount
        {
            get { return m_SendQueue.Count; }
        }

        /// <summary>
        /// The setter overwrites the value that BeginSend(int) records for each started packet.
        /// </summary>
        public int nLastSendCommand
        {
            set { this.m_nSendParam = value; }
            get { return this.m_nSendParam;  }
        }
    }
}
