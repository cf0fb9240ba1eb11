// Network support of the DataMan client: the base of the TCP, UDP and multicast links. It turns the
// received bytes into VNP packets (type byte 2 response, 3 event, 4 media) and reports them, and the
// link's connect and disconnect, through the callbacks the sessions subscribe to.
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DataMan.Enumerations;
using DataMan.Structs;

namespace DataMan.Network
{
    internal abstract class SocketConnection
    {
        protected const int MAX_PACKET_SIZE = 16 * 1024 * 1024;
        protected Socket _socket;
        protected readonly object _sendLock = new object();

        public delegate void SocketEventSink(StateObject state);

        public event SocketEventSink Connect_Callback;
        public event SocketEventSink Disconnect_Callback;
        public event SocketEventSink Send_Callback;
        public event SocketEventSink Response_Callback;
        public event SocketEventSink Event_Callback;
        public event SocketEventSink Media_Callback;

        public virtual bool IsConnection
        {
            get { return _socket != null && _socket.Connected; }
        }

        public abstract void Connect(string address, int port);

        public abstract void Disconnect();

        /// <summary>
        /// Closes the link and reports the disconnect with its reason.
        /// </summary>
        public void Disconnect(Description description)
        {
            Disconnect();
            Fire(Disconnect_Callback, new StateObject { EventArgs = new EventArgs.DeviceEventArgs { ResponseCode = ResponseCode.Disconnect_OK, Description = description } });
        }

        public void BeginSend<T>(T packetHeader) { Send(Packet<T>.Build(packetHeader, null, null)); }

        public void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody) { Send(Packet<T1>.Build(packetHeader, packetBody, null)); }

        public void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody, byte[] extendedData) { Send(Packet<T1>.Build(packetHeader, packetBody, extendedData)); }

        protected virtual void Send(byte[] data)
        {
            try
            {
                lock (_sendLock)
                {
                    _socket.Send(data);
                }
                Fire(Send_Callback, new StateObject());
            }
            catch (Exception e)
            {
                Diagnostics.NiwDebug.WriteLine(string.Format("[EXCEPTION] SocketConnection::Send : {0}", e.Message));
                Disconnect(Description.Exception);
            }
        }

        public virtual void ChangeNetworkEndPoint() { }
        public virtual void StartReceiveSearch() { }
        public virtual void EndReceiveSearch() { }
        public virtual bool StartMulticast(int multicastPort) { return false; }
        public virtual void JoinMulticastGroup(IPAddress multicastAddress) { }
        public virtual void DropMulticastGroup(IPAddress multicastAddress) { }

        protected void FireConnect(ResponseCode code, Description description)
        {
            Fire(Connect_Callback, new StateObject { EventArgs = new EventArgs.DeviceEventArgs { ResponseCode = code, Description = description } });
        }

        protected void FireDisconnect(Description description)
        {
            Fire(Disconnect_Callback, new StateObject { EventArgs = new EventArgs.DeviceEventArgs { ResponseCode = ResponseCode.Disconnect_OK, Description = description } });
        }

        private static void Fire(SocketEventSink sink, StateObject state)
        {
            if (sink != null)
                sink(state);
        }

        /// <summary>
        /// Reports every whole packet at the front of buffer[0..count) and moves the rest to the front
        /// (growing the buffer for a packet larger than it).
        /// Returns false when the bytes are not a VNP packet.
        /// </summary>
        protected bool Dispatch(ref byte[] buffer, ref int count)
        {
            int offset = 0;
            while (count - offset >= 4)
            {
                if (buffer[offset] != 'V' || buffer[offset + 1] != 'N' || buffer[offset + 2] != 'P')
                    return false;

                Type headerType;
                switch ((PACKET_TYPE)buffer[offset + 3])
                {
                    case PACKET_TYPE.RESPONSE: headerType = typeof(VNP_CMD_HEADER); break;
                    case PACKET_TYPE.EVENT: headerType = typeof(VNP_EVT_HEADER); break;
                    case PACKET_TYPE.MEDIA: headerType = typeof(VNP_MEDIA_HEADER); break;
                    default: return false;
                }

                int headerSize = Marshal.SizeOf(headerType);
                if (count - offset < headerSize)
                    break;
                long full = headerSize + (long)BitConverter.ToUInt32(buffer, offset + (int)Marshal.OffsetOf(headerType, "length"));
                if (full > MAX_PACKET_SIZE)
                    return false;
                if (count - offset < full)
                {
                    // A packet larger than the buffer makes the buffer grow to hold it.
                    if (full > buffer.Length)
                        Array.Resize(ref buffer, (int)full);
                    break;
                }

                byte[] bytes = new byte[full];
                Array.Copy(buffer, offset, bytes, 0, (int)full);
                offset += (int)full;

                StateObject state = new StateObject();
                if (headerType == typeof(VNP_CMD_HEADER))
                {
                    state.Packet = new Packet<VNP_CMD_HEADER>(bytes, bytes.Length);
                    Fire(Response_Callback, state);
                }
                else if (headerType == typeof(VNP_EVT_HEADER))
                {
                    state.Packet = new Packet<VNP_EVT_HEADER>(bytes, bytes.Length);
                    Fire(Event_Callback, state);
                }
                else
                {
                    state.Packet = new Packet<VNP_MEDIA_HEADER>(bytes, bytes.Length);
                    Fire(Media_Callback, state);
                }
            }

            Array.Copy(buffer, offset, buffer, 0, count - offset);
            count -= offset;
            return true;
        }
    }
}
