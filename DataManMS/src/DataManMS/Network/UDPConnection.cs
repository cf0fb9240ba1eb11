// Network support of the DataManMS client: the UDP link of a live media session, connected to the
// server's media port (each datagram holds whole VNP packets: the media-link reply and media), and the multicast link, which sends like UDP and
// also receives a multicast group on the port the server names. UDP carries no TLS: ConnectSSL opens
// the same plain link.
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.EventArgs;
using DataManMS.Structs;

namespace DataManMS.Network
{
    internal class UDPConnection : SocketConnection
    {
        public override void Connect(string address, int port)
        {
            // Closing any earlier socket first means a repeated Connect replaces the old link, and
            // the old receive thread ends when its socket closes.
            Disconnect();
            // The 1 MB receive buffer lets the operating system queue a burst of media datagrams
            // while the receive thread is still dispatching earlier ones.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ReceiveBufferSize = 1024 * 1024 };
            try
            {
                // A bad address string fails in IPAddress.Parse inside this try, so it is reported
                // as Connect_Failed like a socket error.
                socket.Connect(new IPEndPoint(IPAddress.Parse(address), port));
            }
            catch (Exception e)
            {
                NiwDebug.WriteLine(string.Format("[EXCEPTION] UDPConnection::Connect [{0}:{1}] : {2}", address, port, e.Message));
                socket.Close();
                FireConnect_Callback(new StateObject { EventArgs = new DeviceEventArgs { ResponseCode = ResponseCode.Connect_Failed, Description = Description.Exception } });
                return;
            }
            // _socket is set only after a successful connect, so Send and Disconnect never see a
            // socket that failed to open.
            _socket = socket;
            StartReceive(socket);
            FireConnect_Callback(new StateObject { EventArgs = new DeviceEventArgs { ResponseCode = ResponseCode.Connect_OK, Description = Description.Default, Data = 0 } });
        }

        /// <summary>
        /// The hostName is ignored because UDP has no TLS handshake to check a certificate against.
        /// </summary>
        public override void ConnectSSL(string address, int port, string hostName)
        {
            Connect(address, port);
        }

        protected void StartReceive(Socket socket)
        {
            // Receiving runs on its own background thread, so every response and media callback
            // comes on this thread and not on the caller's.
            new Thread(() =>
            {
                // 65536 bytes is more than any UDP datagram can carry, so Receive never cuts a
                // datagram short.
                byte[] buffer = new byte[65536];
                try
                {
                    while (true)
                    {
                        // Receive blocks until a datagram arrives, and closing the socket makes it
                        // throw, which ends the loop.
                        int count = socket.Receive(buffer);
                        Dispatch(buffer, count);
                    }
                }
                catch (Exception)
                {
                    // The socket was closed.
                }
            }) { IsBackground = true, Name = "DataManMS UDP" }.Start();
        }

        /// <summary>
        /// Hands each whole packet of the datagram to the session; other bytes end the datagram.
        /// </summary>
        private void Dispatch(byte[] buffer, int count)
        {
            int offset = 0;
            // At least four bytes are needed to check the three signature bytes and read the
            // header-type byte after them.
            while (count - offset >= 4 && buffer[offset] == 'V' && buffer[offset + 1] == 'N' && buffer[offset + 2] == 'P')
            {
                Type headerType = buffer[offset + 3] == 2 ? typeof(VNP_CMD_HEADER) : buffer[offset + 3] == 4 ? typeof(VNP_MEDIA_HEADER) : null;
                if (headerType == null || count - offset < Marshal.SizeOf(headerType))
                    break;
                // The sum is computed as a long so a large length field cannot overflow int. For
                // example, with a 20-byte header whose length field says 100, the packet spans 120
                // bytes and offset moves on by 120.
                long full = Marshal.SizeOf(headerType) + (long)BitConverter.ToUInt32(buffer, offset + (int)Marshal.OffsetOf(headerType, "length"));
                // A packet that runs past the end of the datagram is dropped, together with
                // whatever follows it.
                if (count - offset < full)
                    break;
                byte[] bytes = new byte[full];
                Array.Copy(buffer, offset, bytes, 0, (int)full);
                offset += (int)full;
                if (headerType == typeof(VNP_CMD_HEADER))
                    FireResponse_Callback(new StateObject { Packet = new Packet<VNP_CMD_HEADER>(bytes, bytes.Length) });
                else
                    FireMedia_Callback(new StateObject { Packet = new Packet<VNP_MEDIA_HEADER>(bytes, bytes.Length) });
            }
        }

        /// <summary>
        /// The field is cleared before the close, so a second call finds null and does nothing.
        /// </summary>
        public override void Disconnect()
        {
            Socket socket = _socket;
            _socket = null;
            if (socket != null)
                socket.Close();
        }

        /// <summary>
        /// Disconnect_OK is reported with the given description even when the close follows a send
        /// failure.
        /// </summary>
        public override void Disconnect(Description description)
        {
            Disconnect();
            FireDisconnect_Callback(new StateObject { EventArgs = new DeviceEventArgs { ResponseCode = ResponseCode.Disconnect_OK, Description = description } });
        }

        /// <summary>
        /// Every BeginSend overload builds the bytes and sends them at once, one datagram per
        /// packet, on the caller's thread.
        /// </summary>
        public override void BeginSend<T>(T packetHeader) { Send(Packet<T>.Build(packetHeader, null, null)); }

        public override void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody) { Send(Packet<T1>.Build(packetHeader, packetBody, null)); }

        public override void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody, byte[] extendedData) { Send(Packet<T1>.Build(packetHeader, packetBody, extendedData)); }

        private void Send(byte[] data)
        {
            try
            {
                _socket.Send(data);
            }
            catch (Exception e)
            {
                NiwDebug.WriteLine(string.Format("[EXCEPTION] UDPConnection::Send : {0}", e.Message));
                // A failed send closes the link and reports it through Disconnect_Callback with
                // Description.Exception.
                Disconnect(Description.Exception);
            }
        }

        /// <summary>
        /// BeginReceive and OnThread do nothing, because the thread started in StartReceive does
        /// all the reading.
        /// </summary>
        protected override void BeginReceive(int size) { }

        public override void OnThread() { }
    }

    internal class MulticastConnection : UDPConnection
    {
        /// <summary>
        /// This is a second socket that only receives; sending still goes through the connected
        /// socket of the base class.
        /// </summary>
        private Socket _multicastSocket;

        public override bool StartMulticast(int multicastPort)
        {
            try
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // ReuseAddress lets more than one socket on this host bind the same multicast
                // port.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Any, multicastPort));
                _multicastSocket = socket;
                // Datagrams from the group go through the same Dispatch as the unicast link.
                StartReceive(socket);
                return true;
            }
            catch (SocketException e)
            {
                NiwDebug.WriteLine(string.Format("[EXCEPTION] MulticastConnection::StartMulticast({0}) : {1}", multicastPort, e.Message));
                // On failure nothing is kept, and the later join and drop calls find
                // _multicastSocket null and do nothing.
                return false;
            }
        }

        public override void JoinMulticastGroup(IPAddress multicastAddress)
        {
            // Joining only works after a successful StartMulticast, because before that the socket
            // is null and the call is skipped.
            if (_multicastSocket != null)
                _multicastSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicastAddress));
        }

        public override void DropMulticastGroup(IPAddress multicastAddress)
        {
            if (_multicastSocket != null)
                _multicastSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, new MulticastOption(multicastAddress));
        }

        public override void Disconnect()
        {
            // The base close runs first, then the multicast socket is closed, which ends its
            // receive thread too.
            base.Disconnect();
            if (_multicastSocket != null)
                _multicastSocket.Close();
            _multicastSocket = null;
        }
    }
}
