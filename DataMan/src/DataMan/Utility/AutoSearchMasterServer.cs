using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using DataMan.Enumerations;
using DataMan.InterfaceParams;
using DataMan.EventArgs;
using DataMan.Diagnostics;

namespace DataMan.Utility
{
    /// <summary>
    /// The auto search server class
    /// </summary>
    class AutoSearchMasterServer
    {
        #region Constants

        /// <summary>
        /// IP ADDRESS
        /// </summary>
        public const String IP_ADDRESS = "224.94.0.1";

        /// <summary>
        /// MASTER TO CLIENT PORT
        /// </summary>
        public const Int32 MASTER_TO_CLIENT = 9045;

        /// <summary>
        /// CLIENT TO MASTER PORT
        /// </summary>
        public const Int32 CLIENT_TO_MASTER = 9046;

        /// <summary>
        /// STORAGE TO MASTER PORT
        /// </summary>
        public const Int32 STORAGE_TO_MASTER = 9047;

        /// <summary>
        /// MASTERT TO STORAGE PORT
        /// </summary>
        public const Int32 MASTER_TO_STORAGE = 9048;

        /// <summary>
        /// THE RECEIVING SOCKET
        /// </summary>
        private Socket m_RecvSock;

        /// <summary>
        /// THE SENDING SOCKET
        /// </summary>
        private Socket m_SendSock;

        /// <summary>
        /// THE PACKET
        /// </summary>
        private const int DATA_PACKET_SIZE = 1024;

        /// <summary>
        /// SCAN
        /// </summary>
        private const Byte SCAN = 0x01;

        /// <summary>
        /// THE TIMER
        /// </summary>
        private System.Threading.Timer m_Timer;

        /// <summary>
        /// THE NUMBER OF SCAN SECONDS
        /// </summary>
        private int m_ScanSec;

        /// <summary>
        /// THE PACKET HANDLER
        /// </summary>
        private deleReceiveDataPacket DataPacketHandler;
        #endregion

        #region Data Buffers

        /// <summary>
        /// THE DATA BUFFER
        /// </summary>
        private byte[] abytDataBuffer;
        #endregion

        #region Events

        /// <summary>
        /// Fires when an event occurs on a device
        /// </summary>
        public event global::DataMan.DataMan.DeviceEventSink Event;
        #endregion

        #region Constructors

        /// <summary>
        /// DEFAULT CONSTRUCTOR
        /// </summary>
        public AutoSearchMasterServer()
        {
            // The timer is created stopped. SerchMasterServer starts it and TimeCheck stops it
            // again, so replies are reported only while a scan runs.
            m_Timer = new System.Threading.Timer(new TimerCallback(TimeCheck));
            m_Timer.Change(-1, -1);

            //Setup the recv socket
            m_RecvSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                                                ProtocolType.Udp);
            // Must be set before DoWork binds MASTER_TO_CLIENT, so that other sockets on this
            // machine can bind the same port.
            m_RecvSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

            //Setup the send socket
            m_SendSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
                                                                ProtocolType.Udp);

            // Set the socket to broadcast
            m_SendSock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, SCAN);
            DataPacketHandler = ReceiveDataPacket;
        }

        /// <summary>
        /// DESTRUCTOR
        /// </summary>
        ~AutoSearchMasterServer()
        {
            if (m_RecvSock != null)
            {
                m_RecvSock.Close();
            }

            if (m_SendSock != null)
            {
                m_SendSock.Close();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// TIMER CHECKER
        /// </summary>
        /// <param name="status">status</param>
        private void TimeCheck(object status)
        {
            // Runs once a second. With a scan of 3, ticks at about 0, 1 and 2 seconds take the
            // count to 2, 1 and 0, so replies are accepted for about 2 seconds.
            m_ScanSec--;

            // Only an exact zero stops the timer. Otherwise the count keeps falling on every
            // further tick.
            if (m_ScanSec == 0)
            {
                if (m_Timer != null)
                {
                    m_Timer.Change(-1, -1);
                }
            }
        }

        /// <summary>
        /// THE THREAD FUNCTION
        /// </summary>
        public void DoWork()
        {
            try
            {
                // Bind the socket
                IPEndPoint recvIPEndPoint = new IPEndPoint(IPAddress.Any, MASTER_TO_CLIENT);
                // Binding to IPAddress.Any receives replies on every local interface. Calling
                // DoWork again fails here because the socket is already bound.
                m_RecvSock.Bind(recvIPEndPoint);

                // Need a cast to convert from ep to recvIPEndPoint
                EndPoint ep = recvIPEndPoint;
                // Starts the receive chain. Each completion goes through OnEvent, then
                // ReceiveDataPacket, which posts the next receive.
                ReceiveNext(ref ep);
            }
            catch (SocketException e)
            {
                NiwDebug.WriteLine(string.Format("Exception : {0} - {1}", e.GetBaseException().StackTrace, e));
                // Only this error closes and drops the receive socket. Any other socket error
                // returns and leaves the socket as it is.
                if (SocketError.OperationAborted == e.SocketErrorCode &&
                        995 == e.NativeErrorCode)
                {
                    m_RecvSock.Close();
                    m_RecvSock = null;
                    return;
                }
                else
                {
                    return;
                }
            }
            catch (Exception)
            {
                // Any other failure drops the reference without closing the socket.
                m_RecvSock = null;
                return;
            }
        }

        /// <summary>
        /// RECIVE PACKET
        /// </summary>
        /// <param name="iar">iar</param>
        private void ReceiveDataPacket(IAsyncResult iar)
        {
            EndPoint ep = new IPEndPoint(IPAddress.Any, MASTER_TO_CLIENT);
            try
            {
                // Completes the receive whose buffer OnEvent has already decoded.
                m_RecvSock.EndReceiveFrom(iar, ref ep);
                string IPAddress = ((IPEndPoint)ep).Address.ToString();
                // Posting again at once keeps the socket listening for the next reply.
                ReceiveNext(ref ep);
            }
            catch (SocketException e)
            {
                NiwDebug.WriteLine(string.Format("Exception : {0} - {1}", e.GetBaseException().StackTrace, e));
                if (SocketError.OperationAborted == e.SocketErrorCode &&
                        995 == e.NativeErrorCode)
                {
                    m_RecvSock.Close();
                    m_RecvSock = null;
                }
                else
                {
                    // On any other socket error the receive is posted again, and a failure to do
                    // so is ignored. One bad datagram does not end listening.
                    try
                    {
                        ReceiveNext(ref ep);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                m_RecvSock = null;
            }
        }

        /// <summary>
        /// Posts the next receive into a fresh buffer; its completion goes to OnEvent.
        /// </summary>
        private void ReceiveNext(ref EndPoint ep)
        {
            // Each receive gets a fresh buffer sized to exactly one NIW_DATAPACKET_IPINSTALLER,
            // which is what OnEvent decodes.
            abytDataBuffer = new byte[Marshal.SizeOf(typeof(NIW_DATAPACKET_IPINSTALLER))];
            m_RecvSock.BeginReceiveFrom(abytDataBuffer, 0, abytDataBuffer.Length, SocketFlags.None, ref ep,
                                new AsyncCallback(this.OnEvent),
                                abytDataBuffer);
        }

        /// <summary>
        /// ON EVENT
        /// </summary>
        /// <param name="iar">iar</param>
        private void OnEvent(IAsyncResult iar)
        {
            // The field must be read before DataPacketHandler runs, because ReceiveDataPacket
            // calls ReceiveNext, which replaces abytDataBuffer.
            NIW_DATAPACKET_IPINSTALLER mastersvr_to_client = (NIW_DATAPACKET_IPINSTALLER)ObjectByteArrayConverter.ByteArrayToObject(abytDataBuffer, typeof(NIW_DATAPACKET_IPINSTALLER));
            // A reply is raised only while the scan count is positive and only if it carries a
            // non-empty address string.
            if (m_ScanSec > 0 && mastersvr_to_client.chIPAddress.ByteArrayToString().Length > 0)
            {
                this.Event(0, new DeviceEventArgs()
                {
                    EventCode = EventCode.MasterServerAutoScan,
                    Data = mastersvr_to_client
                });
            }

              // Hands on to ReceiveDataPacket, which completes this receive and posts the next.
              this.DataPacketHandler(iar);
        }

        /// <summary>
        /// Search for master server
        /// </summary>
        /// <param name="nScanDuration"></param>
        public void SerchMasterServer(int nScanDuration)
        {
            // Set before the timer starts, since the first tick fires at once and decrements it.
            m_ScanSec = nScanDuration;
            // The timer starts before the send, so replies that come back right away already fall
            // inside the scan window.
            m_Timer.Change(0, 1000);
            // DATAMAN_SEARCH_ADDRESS overrides the broadcast target. It must parse as an IP
            // address, or IPAddress.Parse throws.
            IPEndPoint clientip = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("DATAMAN_SEARCH_ADDRESS") ?? "255.255.255.255"), CLIENT_TO_MASTER);

            // The request is a default NIW_DATAPACKET_IPINSTALLER, so every field goes out at its
            // default value.
            NIW_DATAPACKET_IPINSTALLER client_to_mastersvr = new NIW_DATAPACKET_IPINSTALLER();
            byte[] send_buffer = new byte[Marshal.SizeOf(typeof(NIW_DATAPACKET_IPINSTALLER))];

            client_to_mastersvr.ObjectToByteArray(ref send_buffer);
            m_SendSock.SendTo(send_buffer, clientip);
        }
        #endregion

        private delegate void deleReceiveDataPacket(IAsyncResult iar);
    }
}
