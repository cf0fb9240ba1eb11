// Network support of the DataMan client: the UDP link of a live media session (each datagram holds
// whole VNP packets), and the multicast link, which sends like UDP and also receives a multicast group.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DataMan.Diagnostics;
using DataMan.Enumerations;

namespace DataMan.Network
{
    internal class UDPConnection : SocketConnection
    {
        public override void Connect(string address, int port)
        {
            Disconnect();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ReceiveBufferSize = 1024 * 1024 };
            try
            {
                socket.Connect(IPAddress.Parse(address), port);
            }
            catch (Exception e)
            {
                NiwDebug.WriteLine(string.Format("[EXCEPTION] UDPConnection::Connect [{0}:{1}] : {2}", address, port, e.Message));
                socket.Close();
                FireConnect(ResponseCode.Connect_Failed, Description.Exception);
                return;
            }

            _socket = socket;
            FireConnect(ResponseCode.Connect_OK, Description.Default);
            StartReceive(socket);
        }

        protected void StartReceive(Socket socket)
        {
            new Thread(() =>
            {
                byte[] buffer = new byte[65536];
                try
                {
                    while (true)
                    {
                        int count = socket.Receive(buffer);
                        if (!Dispatch(ref buffer, ref count))
                            NiwDebug.WriteLine("[ERROR] UDPConnection : invalid datagram");
                    }
                }
                catch (Exception)
                {
                    // The socket was closed.
                }
            }) { IsBackground = true, Name = "DataMan UDP" }.Start();
        }

        public override void Disconnect()
        {
            Socket socket = _socket;
            _socket = null;
            if (socket != null)
                socket.Close();
        }
    }

    internal class MulticastConnection : UDPConnection
    {
        private Socket _multicastSocket;

        public override bool StartMulticast(int multicastPort)
        {
            try
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Any, multicastPort));
                _multicastSocket = socket;
                StartReceive(socket);
                return true;
            }
            catch (SocketException e)
            {
                NiwDebug.WriteLine(string.Format("[EXCEPTION] MulticastConnection::StartMulticast({0}) : {1}", multicastPort, e.Message));
                return false;
            }
        }

        public override void JoinMulticastGroup(IPAddress multicastAddress)
        {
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
            base.Disconnect();
            if (_multicastSocket != null)
                _multicastSocket.Close();
            _multicastSocket = null;
        }
    }
}
