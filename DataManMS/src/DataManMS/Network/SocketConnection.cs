/*
 * Abstract base for a socket connection that exchanges packets with a VNP_HEADER header and
 * reports connect, disconnect, send, response, event and media activity to subscribers through
 * events. Subclasses must supply connecting, disconnecting, sending, receiving and the thread
 * loop. The base holds the socket, a packet, its completion flag and an 8192-byte buffer for them
 * to share. Each Fire method raises its event when it has a subscriber and otherwise calls
 * Disconnect, so a missing listener ends the connection.
 */
using System;
using System.Net;
using System.Net.Sockets;


using DataManMS.Enumerations;

namespace DataManMS.Network
{
    internal abstract class SocketConnection
    {
        #region Variables
        protected Socket _socket = null;
        protected Packet<Structs.VNP_HEADER> _packet = default(Packet<Structs.VNP_HEADER>);
        protected bool m_bUseSSL;
        protected bool _packetComplete = true;
        protected byte[] _buf = new byte[8192];
        #endregion

        #region Delegate
        public delegate void SocketEventSink(StateObject state);

        public event SocketEventSink Connect_Callback;
        public event SocketEventSink Disconnect_Callback;
        public event SocketEventSink Send_Callback;

        public event SocketEventSink Response_Callback;
        public event SocketEventSink Event_Callback;
        public event SocketEventSink Media_Callback;

        protected void FireConnect_Callback(StateObject state) {
            // Without a subscriber the connection is dropped rather than the notification being
            // ignored; every Fire method below follows the same rule.
            if (Connect_Callback != null)
                Connect_Callback(state);
            else
                Disconnect();
        }

        protected void FireDisconnect_Callback(StateObject state) {
            if (Disconnect_Callback != null)
                Disconnect_Callback(state);
            else
                Disconnect();
        }

        protected void FireSend_Callback(StateObject state) {
            if (Send_Callback != null)
                Send_Callback(state);
            else
                Disconnect();
        }

        protected void FireResponse_Callback(StateObject state) {
            if (Response_Callback != null)
                Response_Callback(state);
            else
                Disconnect();
        }

        protected void FireEvent_Callback(StateObject state) {
            if (Event_Callback != null)
                Event_Callback(state);
            else
                Disconnect();
        }

        protected void FireMedia_Callback(StateObject state) {
            if (Media_Callback != null)
                Media_Callback(state);
            else
                Disconnect();
        }
        #endregion

        #region Property
        public bool IsConnection {
            get {
                // Both checks are needed: _socket stays null until a subclass creates it, and
                // Connected only reflects the state as of the socket's last operation.
                return (_socket != null && _socket.Connected == true);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Base connections report no SSL; only an override can return true.
        /// </summary>
        public virtual bool IsUseSSL() {
            return false;
        }

        public abstract void Connect(string address, int port);

        public abstract void ConnectSSL(string address, int port, string hostName);

        public abstract void Disconnect();
        
        public abstract void Disconnect(Description description);
        
        public virtual void ChangeNetworkEndPoint() { }

        public abstract void BeginSend<T>(T packetHeader);

        public abstract void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody);

        public abstract void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody, byte[] extendedData);

        /// <summary>
        /// By default multicast fails to start, and the group join, group drop and search methods
        /// below do nothing unless overridden.
        /// </summary>
        public virtual bool StartMulticast(int multicastPort) {
            return false;
        }

        public virtual void JoinMulticastGroup(IPAddress multicastAddress) { }

        public virtual void DropMulticastGroup(IPAddress multicastAddress) { }
        
        public virtual void StartReceiveSearch() { }
        
        public virtual void EndReceiveSearch() { }
        
        protected abstract void BeginReceive(int size);
        
        public abstract void OnThread();
        #endregion
    }
}
