/*
 * Maintains one TCP client link, with optional TLS, that sends framed packets and splits received
 * bytes into frames. Connect or ConnectSSL starts an asynchronous connect; OnConnect, and for TLS
 * also OnSslConnect, reports the result through the connect callback. BeginSend queues outgoing
 * bytes under sendListLock and signals sendWait; OnThreadSend drains that queue onto the socket or
 * SslStream. OnThreadReceive reads into _buf, accumulates the bytes in _packet and passes them by
 * header type to OnResponse, OnEvent or OnMedia. Those raise callbacks directly or, for media,
 * queue frames in _stateList for OnThread. EndReceiveSearch and StartReceiveSearch pause and
 * resume the receive path through _pendingBeginReceiveSearch and backupWaiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS.Network
{
	class TCPConnection : SocketConnection
	{
		/// <summary>
		/// Only the two-argument constructor sets this. MREQ_BACKUP queues media without a limit
		/// and makes OnThread gate the receive path. MREQ_BASIC makes an invalid packet end in a
		/// disconnect callback rather than a reconnect.
		/// </summary>
		private VNP_MREQ_MTYPE MediaType { get; set; }
		private string m_strAddress { get; set; }
		private int m_nPort { get; set; }
		private int m_nSSLPort { get; set; }
		private string m_strHostName { get; set; }
		private IPEndPoint m_RemoteEP { get; set; }
		/// <summary>
		/// Set by the framing methods when _packet held more than one frame. It keeps the dispatch
		/// loop in OnThreadReceive running over the leftover bytes.
		/// </summary>
		private bool _packetRemains = false;
		/// <summary>
		/// Both constructors overwrite this. It is the size of _buf and the upper limit of every
		/// receive call.
		/// </summary>
		private int _packetBufferLength = (1024 * 256);
		/// <summary>
		/// Holds complete media frames between OnMedia on the receive path and OnThread, which
		/// delivers them. Every access locks the list itself.
		/// </summary>
		private List<StateObject> _stateList = new List<StateObject>();
		/// <summary>
		/// Set by EndReceiveSearch and cleared by StartReceiveSearch from another thread. While it
		/// is true, OnThreadReceive waits on backupWaiter before it reads.
		/// </summary>
		private volatile bool _pendingBeginReceiveSearch = false;
		/// <summary>
		/// Connect and ConnectSSL replace this with a fresh worker once the current one is no
		/// longer alive.
		/// </summary>
		private Worker worker = new Worker();
		private AutoResetEvent backupWaiter = new AutoResetEvent(false);
		/// <summary>
		/// Serialized packets in the order BeginSend queued them. It is read and written only while
		/// sendListLock is held.
		/// </summary>
		private Queue<byte[]> queSendList = new Queue<byte[]>();
		object sendListLock = new object();
		/// <summary>
		/// BeginSend sets this so that OnThreadSend stops waiting early. Otherwise OnThreadSend
		/// stops waiting after 1000 ms.
		/// </summary>
		AutoResetEvent sendWait = new AutoResetEvent(false);
		AutoResetEvent sendCompleteWait = new AutoResetEvent(false);
		/// <summary>
		/// Created in OnConnect over a NetworkStream that owns _socket, so closing the stream also
		/// closes the socket.
		/// </summary>
		private SslStream m_SslStream;

		/// <summary>
		/// The worker is started before the three thread-pool items are queued, each with this
		/// connection as its state.
		/// </summary>
		public TCPConnection(int bufferSize)
		{
			_packetBufferLength = bufferSize;
		
			worker.RequestStart();
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoWork), this);
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoSend), this);
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoReceive), this);
		}

		/// <summary>
		/// Same start-up as the other constructor, and it also records the media type that OnMedia,
		/// OnThread and the invalid-packet path check.
		/// </summary>
		public TCPConnection(VNP_MREQ_MTYPE type, int bufferSize)
		{
			_packetBufferLength = bufferSize;

			worker.RequestStart();
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoWork), this);
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoSend), this);
			ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoReceive), this);

			MediaType = type;
		}

		/// <summary>
		/// Resets the receive state, records the target and starts a non-blocking connect. Every
		/// failure, including a FormatException from IPAddress.Parse on a host name, is caught and
		/// reported as Connect_Failed through the connect callback rather than thrown.
		/// </summary>
		public override void Connect(string address, int port)
		{
			// Must come before GetConnectPort is used below, so that the plain port m_nPort is
			// chosen.
			m_bUseSSL = false;
			_buf = new byte[_packetBufferLength];
			_packet = null;

			m_strAddress = address;
			m_nPort		= port;

			// Sends queued for the previous link are dropped; loops of a stopped worker end on its own flag.
			lock (sendListLock)
				queSendList.Clear();
			// After Disconnect or the invalid-packet path has stopped the worker, a new worker
			// with new thread-pool items takes over.
			if (!worker.IsAlive)
			{
				worker = new Worker();
				worker.RequestStart();
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoWork), this);
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoSend), this);
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoReceive), this);

			}

			try
			{
				// The old socket is closed first. A receive pass still reading it sees that
				// _socket changed and does not report that end.
				if (_socket != null)
				{
					_socket.Close();
				}

				m_RemoteEP = new IPEndPoint(IPAddress.Parse(address), GetConnectPort());
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp);
			
				// Turns off Nagle batching, so small command packets are sent without delay.
				_socket.NoDelay = true;
				SetFastLoopbackOption(_socket);
				// Fixed at 65536 bytes here, whereas ConnectSSL uses _packetBufferLength.
				_socket.ReceiveBufferSize = (1024 * 64);

				SocketAsyncEventArgs e = new SocketAsyncEventArgs();
				e.Completed += new EventHandler<SocketAsyncEventArgs>(OnConnect);
				e.UserToken = _socket;
				e.RemoteEndPoint = m_RemoteEP;
				// ConnectAsync returns false when it completed synchronously. In that case
				// Completed is not raised, so OnConnect must be called directly.
				if (_socket.ConnectAsync(e) == false)
				{
					OnConnect(_socket, e);
				}
		
			}
			catch (SocketException Se)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::Connect [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), Se));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.Exception
				};


				FireConnect_Callback(stateObject);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::Connect [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.ConnectionNotEstablished
				};

				FireConnect_Callback(stateObject);
			}
		}

		/// <summary>
		/// Same sequence as Connect, but m_bUseSSL is set first, so GetConnectPort returns
		/// m_nSSLPort. hostName is kept for TLS authentication in OnConnect.
		/// </summary>
		public override void ConnectSSL(string address, int port, string hostName)
		{
			m_bUseSSL = true;

			_buf = new byte[_packetBufferLength];
			_packet = null;

			m_strAddress = address;
			m_nSSLPort = port;
			m_strHostName = hostName;
	
			// Sends queued for the previous link are dropped; loops of a stopped worker end on its own flag.
			lock (sendListLock)
				queSendList.Clear();
			if (!worker.IsAlive)
			{
				worker = new Worker();
				worker.RequestStart();
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoWork), this);
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoSend), this);
				ThreadPool.QueueUserWorkItem(new WaitCallback(worker.DoReceive), this);
			}

			try
			{
				if (_socket != null)
				{
					_socket.Close();
				}

				m_RemoteEP = new IPEndPoint(IPAddress.Parse(address), GetConnectPort());
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// Unlike Connect, the kernel receive buffer here equals _packetBufferLength.
				_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, _packetBufferLength);
				_socket.NoDelay = true;
				SetFastLoopbackOption(_socket);

				SocketAsyncEventArgs e = new SocketAsyncEventArgs();
				e.Completed += new EventHandler<SocketAsyncEventArgs>(OnConnect);
				e.UserToken = _socket;
				e.RemoteEndPoint = m_RemoteEP;

				if (_socket.ConnectAsync(e) == false)
				{
					OnConnect(_socket, e);
				}

			}
			catch (SocketException Se)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::ConnectSSL [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), Se));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.Exception
				};


				FireConnect_Callback(stateObject);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::ConnectSSL [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.ConnectionNotEstablished
				};

				FireConnect_Callback(stateObject);
			}
		}

		/// <summary>
		/// Acts only on the Windows NT platform at version 6.2 or later. For example, 6.1 is
		/// skipped, while 6.2 and 10.0 get the option. An IOControl failure propagates into the
		/// caller's catch and becomes Connect_Failed.
		/// </summary>
		internal void SetFastLoopbackOption(Socket socket)
		{
			if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				Version winVer = System.Environment.OSVersion.Version;
				// The SIO_LOOPBACK_FAST_PATH (http://msdn.microsoft.com/en-us/library/system.net.sockets.iocontrolcode.aspx) is supported on Windows 8 and Windows Server 2012
				if (((winVer.Major > 6) || (winVer.Major == 6 && winVer.Minor >= 2)))
				{
					// The option value is the four bytes of the int 1.
					byte[] optionValue = BitConverter.GetBytes(1);
					
					int SIO_LOOPBACK_FAST_PATH = unchecked((int)0x98000010);

					socket.IOControl(SIO_LOOPBACK_FAST_PATH, optionValue, null);
				}
			}
		}

		/// <summary>
		/// Closes the socket and stops the worker. It raises no callback and leaves the send queue
		/// as it is; the overload below adds the callback.
		/// </summary>
		public override void Disconnect()
		{
			if (_socket != null)
			{
				_socket.Close();
			}
			
			worker.RequestStop();
		}

		/// <summary>
		/// Reports Disconnect_OK with the given reason after the link is closed. BeginSend,
		/// OnThreadSend and the receive paths use it for failures.
		/// </summary>
		public override void Disconnect(Description description)
		{
			Disconnect();

			StateObject stateObject = new StateObject();
			stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
			{
				ResponseCode = Enumerations.ResponseCode.Disconnect_OK,
				Description = description
			};

			FireDisconnect_Callback(stateObject);
		}

		/// <summary>
		/// Builds the byte stream on the caller's thread, then enqueues it and signals sendWait
		/// under the same lock that OnThreadSend holds while writing. A failure while the packet is
		/// being built closes the link and raises Disconnect_OK with Description.Exception.
		/// </summary>
		public override void BeginSend<T>(T packetHeader)
		{
			try
			{
				Packet<T> packet = new Packet<T>(packetHeader);
				byte[] sendbyte = packet.PacketStream;
			
				Monitor.Enter(sendListLock);
				queSendList.Enqueue(sendbyte);
				sendWait.Set();
				Monitor.Exit(sendListLock);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::BeginSend [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));
				Disconnect(Description.Exception);
			}
		}

		/// <summary>
		/// Same queueing as the header-only overload, with a body after the header.
		/// </summary>
		public override void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody)
		{
			try
			{
				Packet<T1, T2> packet = new Packet<T1, T2>(packetHeader, packetBody);
				byte[] sendbyte = packet.PacketStream;
			
				Monitor.Enter(sendListLock);
				queSendList.Enqueue(sendbyte);
				sendWait.Set();
				Monitor.Exit(sendListLock);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::BeginSend [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));
				Disconnect(Description.Exception);
			}
		}

		/// <summary>
		/// Same queueing as the other overloads, with extendedData passed to the packet along with
		/// the header and body.
		/// </summary>
		public override void BeginSend<T1, T2>(T1 packetHeader, T2 packetBody, byte[] extendedData)
		{
			try
			{
				Packet<T1, T2> packet = new Packet<T1, T2>(packetHeader, packetBody, extendedData);
				byte[] sendbyte = packet.PacketStream;
			
				Monitor.Enter(sendListLock);
				queSendList.Enqueue(sendbyte);
				sendWait.Set();
				Monitor.Exit(sendListLock);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::BeginSend [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));
				Disconnect(Description.Exception);
			}
		}

		protected override void BeginReceive(int size)
		{
		}

		/// <summary>
		/// Reads SocketError before the event args are disposed. Plain TCP reports Connect_OK here
		/// with Data 0. TLS reports nothing yet and leaves the result to OnSslConnect.
		/// </summary>
		private void OnConnect(Object sender, SocketAsyncEventArgs s)
		{
			try
			{
				SocketError errorCode = s.SocketError;
				s.Dispose();
				if (errorCode != SocketError.Success)
				{
					SolralixDebug.WriteLine(string.Format("[EXCEPTION] TCPConnection::OnConnect [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), errorCode));
					if (_socket != null)
					{
						_socket.Close();
					}

					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						Seq = 0,
						ResponseCode = Enumerations.ResponseCode.Connect_Failed,
						Description = Enumerations.Description.ConnectionNotEstablished
					};


					FireConnect_Callback(stateObject);
					return;
				}

				if (m_bUseSSL)
				{
					SolralixDebug.WriteLine(string.Format("TCPConnection::OnConnect[IP({0}:{1}), SSL HostName({2})] : Begin Authenticate SSL as Client", m_strAddress, GetConnectPort(), m_strHostName));
					// leaveInnerStreamOpen is false and the NetworkStream owns the socket, so
					// closing the SslStream closes the whole link. Server certificates are
					// accepted or rejected by ValidateServerCertificate.
					m_SslStream = new SslStream(new NetworkStream(_socket, true), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
					m_SslStream.BeginAuthenticateAsClient(m_strHostName, new AsyncCallback(OnSslConnect), sender);
				}
				else
				{
					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						ResponseCode = Enumerations.ResponseCode.Connect_OK,
						Description = Enumerations.Description.Default,
						Data = m_bUseSSL ? 1 : 0
					};

					FireConnect_Callback(stateObject);

					//do receive with buffer size
					BeginReceive(_buf.Length);
				}
			}
			catch (SocketException Se)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::OnConnect [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), Se));

				if (_socket != null)
				{
					_socket.Close();
				}

				// The completion thread is held for 3 seconds before the failure is reported, so a
				// caller that reconnects from the callback waits at least that long.
				Thread.Sleep(3000);

				//Open failed so wait 3 second.
				if (Se.SocketErrorCode == SocketError.AddressAlreadyInUse)
				{
					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						Seq = 0,
						ResponseCode = Enumerations.ResponseCode.Connect_Failed,
						Description = Enumerations.Description.SocketFull
					};


					FireConnect_Callback(stateObject);
				}
				else
				{
					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						Seq = 0,
						ResponseCode = Enumerations.ResponseCode.Connect_Failed,
						Description = Enumerations.Description.ConnectionNotEstablished
					};


					FireConnect_Callback(stateObject);
				}

			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::OnConnect [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.ConnectionNotEstablished
				};


				FireConnect_Callback(stateObject);
			}
		}

		/// <summary>
		/// EndAuthenticateAsClient throws when the handshake or certificate validation fails. Such
		/// a failure reaches the general catch and is reported as ConnectionNotEstablished. On
		/// success, Connect_OK carries Data 1.
		/// </summary>
		public void OnSslConnect(IAsyncResult ar)
		{
			try
			{
				m_SslStream.EndAuthenticateAsClient(ar);
				SolralixDebug.WriteLine(String.Format("[LOG] TCPConnection::OnSslConnect[IP({0}:{1})] : Authenticated SSL as Client", m_strAddress, GetConnectPort()));

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					ResponseCode = Enumerations.ResponseCode.Connect_OK,
					Description = Enumerations.Description.Default,
					Data = m_bUseSSL ? 1 : 0
				};

				FireConnect_Callback(stateObject);

				//do receive with buffer size
				BeginReceive(_buf.Length);
			}
			catch (SocketException Se)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::OnSslConnect [IP({0}:{1})] : {2}", m_strAddress, GetConnectPort(), Se));

				if (_socket != null)
				{
					_socket.Close();
				}

				Thread.Sleep(3000);

				//Open failed so wait 3 second.
				if (Se.SocketErrorCode == SocketError.AddressAlreadyInUse)
				{
					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						Seq = 0,
						ResponseCode = Enumerations.ResponseCode.Connect_Failed,
						Description = Enumerations.Description.SocketFull
					};

					FireConnect_Callback(stateObject);
				}
				else
				{
					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						Seq = 0,
						ResponseCode = Enumerations.ResponseCode.Connect_Failed,
						Description = Enumerations.Description.ConnectionNotEstablished
					};

					FireConnect_Callback(stateObject);
				}
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::OnSslConnect[IP({0}:{1})] : {2}", m_strAddress, GetConnectPort(), e));

				if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					Seq = 0,
					ResponseCode = Enumerations.ResponseCode.Connect_Failed,
					Description = Enumerations.Description.ConnectionNotEstablished
				};

				FireConnect_Callback(stateObject);
			}
		}

		private void OnDisconnect(Object sender, SocketAsyncEventArgs s)
		{
			s.Dispose();
		}

		private void OnSend(Object sender, SocketAsyncEventArgs s)
		{

		}

		private void OnReceive(Object sender, SocketAsyncEventArgs s)
		{
		}

		/// <summary>
		/// Frames a command response as the marshalled header size plus header.length. For example,
		/// with length 20 and 30 body bytes buffered, one frame of header+20 bytes is raised. The
		/// 10 leftover bytes become the new _packet, and _packetRemains is set so they are
		/// dispatched again.
		/// </summary>
		private void OnResponse()
		{
			// With less than a header buffered, the length cannot be read yet. Clearing
			// _packetComplete makes the next receive append to _packet.
			if (_packet.PacketStreamLength < Marshal.SizeOf(typeof(VNP_CMD_HEADER)))
			{
				_packetComplete = false;
				_packetRemains = false;
				return;
			}
		
			VNP_CMD_HEADER packetHeader = (VNP_CMD_HEADER)ObjectByteArrayConverter.ByteArrayToObject(_packet.PacketStream, typeof(VNP_CMD_HEADER));
			int fullPacketSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER)) + (int)packetHeader.length;

			if (_packet.PacketStreamLength < fullPacketSize)
			{
				//NOTE Packet is not Completed
				_packetComplete = false;
				_packetRemains = false;
			}
			else if (_packet.PacketStreamLength == fullPacketSize)
			{
				_packetComplete = true;
				_packetRemains = false;

				StateObject stateObject = new StateObject();
				stateObject.Packet = new Packet<VNP_CMD_HEADER>(_packet.PacketStream, fullPacketSize);
				FireResponse_Callback(stateObject);
			}
			else
			{
				//NOTE multi packet is received, separate exact packet.
				_packetComplete = false;
				_packetRemains = true;

				StateObject stateObject = new StateObject();
				stateObject.Packet = new Packet<VNP_CMD_HEADER>(_packet.PacketStream, fullPacketSize);
				FireResponse_Callback(stateObject);
				
				int remainPacketLen = _packet.PacketStreamLength - fullPacketSize;
				byte[] remainPacketStream = new byte[remainPacketLen];
				Array.Copy(_packet.PacketStream, fullPacketSize, remainPacketStream, 0, remainPacketLen);
				_packet = new Packet<VNP_HEADER>(remainPacketStream, remainPacketLen);
			}
		}

		/// <summary>
		/// Uses the same framing rules as OnResponse, with the event header, and raises the event
		/// callback.
		/// </summary>
		private void OnEvent()
		{
			if (_packet == null)
			{
				return;
			}
			
			if (_packet.PacketStreamLength < Marshal.SizeOf(typeof(VNP_EVT_HEADER)))
			{
				_packetComplete = false;
				_packetRemains = false;
				return;
			}
			
			VNP_EVT_HEADER packetHeader = (VNP_EVT_HEADER)ObjectByteArrayConverter.ByteArrayToObject(_packet.PacketStream, typeof(VNP_EVT_HEADER));
			int fullPacketSize = Marshal.SizeOf(typeof(VNP_EVT_HEADER)) + (int)packetHeader.length;

			if (_packet.PacketStreamLength < fullPacketSize)
			{
				//NOTE Packet is not Completed
				_packetComplete = false;
				_packetRemains = false;
			}
			else if (_packet.PacketStreamLength == fullPacketSize)
			{
				_packetComplete = true;
				_packetRemains = false;

				StateObject stateObject = new StateObject();
				stateObject.Packet = new Packet<VNP_EVT_HEADER>(_packet.PacketStream, fullPacketSize);
				FireEvent_Callback(stateObject);
			}
			else
			{
				//NOTE multi packet is received, separate exact packet.
				_packetComplete = false;
				_packetRemains = true;

				StateObject stateObject = new StateObject();
				stateObject.Packet = new Packet<VNP_EVT_HEADER>(_packet.PacketStream, fullPacketSize);
				FireEvent_Callback(stateObject);
				
				// _packet is checked again after the callback before the remainder is cut from it.
				if (_packet != null)
				{
					int remainPacketLen = _packet.PacketStreamLength - fullPacketSize;
					byte[] remainPacketStream = new byte[remainPacketLen];
					Array.Copy(_packet.PacketStream, fullPacketSize, remainPacketStream, 0, remainPacketLen);
					_packet = new Packet<VNP_HEADER>(remainPacketStream, remainPacketLen);
				}
			}
		}

		/// <summary>
		/// Frames media the same way, but complete frames are queued in _stateList for OnThread
		/// rather than raised on the receive thread.
		/// </summary>
		private void OnMedia()
		{
			if (_packet.PacketStreamLength < Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)))
			{
				_packetComplete = false;
				_packetRemains = false;
				return;
			}
		
			VNP_MEDIA_HEADER packetHeader = (VNP_MEDIA_HEADER)ObjectByteArrayConverter.ByteArrayToObject(_packet.PacketStream, typeof(VNP_MEDIA_HEADER));
			int fullPacketSize = Marshal.SizeOf(typeof(VNP_MEDIA_HEADER)) + (int)packetHeader.length;
		
			if (_packet.PacketStreamLength < fullPacketSize)
			{
				//NOTE Packet is not Completed
				_packetComplete = false;
				_packetRemains = false;
			}
			else if (_packet.PacketStreamLength == fullPacketSize)
			{
				_packetComplete = true;
				_packetRemains = false;
				
				StateObject state = new StateObject();
				state.Packet = new Packet<VNP_MEDIA_HEADER>(_packet.PacketStream, fullPacketSize);

				bool doSleep = false;

				lock (_stateList)
				{
					// Backup media is queued without a limit; OnThread limits it by pausing the
					// receive path.
					if (MediaType == VNP_MREQ_MTYPE.MREQ_BACKUP)
					{
						_stateList.Add(state);
					}
					else
					{
						// At the limit, the whole queue is cleared and the current frame is not
						// added either. The next frame starts an empty queue.
						if (_stateList.Count < MAX_VALUE.STATEOBECT_BUFFER)
						{
							_stateList.Add(state);
							if (_stateList.Count > 10)
							{
								doSleep = true;
							}
						}
						else
						{
							_stateList.Clear();
							SolralixDebug.WriteLine(1, string.Format("[ERROR] Media buffer FULL, Clear Buffer"));
						}
					}
				}
				
				// With more than 10 frames waiting, the receive thread yields its time slice after
				// it releases the lock.
				if (doSleep)
				{
					Thread.Sleep(0);
				}
			}
			else
			{
				//NOTE multi packet is received, separate exact packet.
				_packetComplete = false;
				_packetRemains = true;
			
				StateObject state = new StateObject();
				state.Packet = new Packet<VNP_MEDIA_HEADER>(_packet.PacketStream, fullPacketSize);
	
				lock (_stateList)
				{
					if (MediaType == VNP_MREQ_MTYPE.MREQ_BACKUP)
					{
						_stateList.Add(state);
					}
					else
					{
						if (_stateList.Count < MAX_VALUE.STATEOBECT_BUFFER)
						{
							_stateList.Add(state);
						}
						else
						{
							_stateList.Clear();
							SolralixDebug.WriteLine(1, string.Format("[ERROR] Media buffer FULL, Clear Buffer"));
						}
					}
				}
	
				int remainPacketLen = _packet.PacketStreamLength - fullPacketSize;
				byte[] remainPacketStream = new byte[remainPacketLen];
				Array.Copy(_packet.PacketStream, fullPacketSize, remainPacketStream, 0, remainPacketLen);
				_packet = new Packet<VNP_HEADER>(remainPacketStream, remainPacketLen);
			}
		}

		/// <summary>
		/// Swaps the queued frames into a local list under the lock, so media callbacks run without
		/// holding it and OnMedia can keep queueing. An empty queue costs a 10 ms sleep.
		/// </summary>
		public override void OnThread()
		{
			List<StateObject> tempList = new List<StateObject>();
			bool doSleep = false;
			lock (_stateList)
			{
				if (_stateList.Count > 0)
				{
					tempList.AddRange(_stateList);
					_stateList.Clear();
				}
				else
				{
					doSleep = true;
				}
			}
		
			if (doSleep)
			{
				Thread.Sleep(10);
			}
			else
			{
				if (tempList.Count > 0)
				{
					// A backup batch larger than MAX_VALUE.BACKUP_BUFFER raises the pause flag
					// before delivery starts. The flag is cleared again right after delivery,
					// because StartReceiveSearch follows every non-empty backup batch.
					if (MediaType == VNP_MREQ_MTYPE.MREQ_BACKUP && tempList.Count > MAX_VALUE.BACKUP_BUFFER)
					{
						EndReceiveSearch();
					}
				
					foreach (StateObject temp in tempList)
					{
						FireMedia_Callback(temp);
					}
				}
		
				if (MediaType == VNP_MREQ_MTYPE.MREQ_BACKUP)
				{
					StartReceiveSearch();
				}
			}
		}

		/// <summary>
		/// Waits up to 1000 ms for a signal, then holds sendListLock while it writes every queued
		/// packet, so BeginSend callers block until those writes finish. Each return path releases
		/// the lock itself.
		/// </summary>
		public void OnThreadSend()
		{
			sendWait.WaitOne(1000);
			Monitor.Enter(sendListLock);

			while (queSendList.Count > 0)
			{
				try
				{
					// The link is checked before every packet. If it is gone, the link is closed
					// and reported, and all queued packets are discarded.
					if (m_bUseSSL && m_SslStream == null)
					{
						Disconnect(Description.Exception);
						queSendList.Clear();
						Monitor.Exit(sendListLock);
						return;
					}
					else if (!m_bUseSSL && !_socket.Connected)
					{
						Disconnect(Description.Exception);
						queSendList.Clear();
						Monitor.Exit(sendListLock);
						return;
					}

					byte[] sendbyte = null;
					sendbyte = queSendList.Dequeue();

					if (m_bUseSSL)
					{
						if (m_SslStream.CanWrite)
						{
							m_SslStream.Write(sendbyte);
							m_SslStream.Flush();
						}
					}
					else
					{
						_socket.Send(sendbyte);
					}
				}
				catch (Exception e)
				{
					SolralixDebug.WriteLine(e);
					Disconnect(Description.Exception);
					queSendList.Clear();
					Monitor.Exit(sendListLock);
					return;
				}
			}

			Monitor.Exit(sendListLock);
		}

		/// <summary>
		/// Runs one receive pass. If the link is not ready, it sleeps 100 ms and returns. Otherwise
		/// it may wait for the pause to end, reads until 12 bytes or more are at hand or the stream
		/// ends, and then dispatches frames.
		/// </summary>
		public void OnThreadReceive()
		{
			if (m_bUseSSL)
			{
				if (m_SslStream == null || !m_SslStream.CanRead)
				{
					Thread.Sleep(100);
					return;
				}
			}
			else if (_socket == null || _socket.Connected == false)
			{ 
				Thread.Sleep(100);
				return;
			}

			if (_pendingBeginReceiveSearch)
			{
				backupWaiter.WaitOne();
			}

			// The link this receive reads; once a reconnect has replaced it, its end is not reported
			// (nor the new link closed).
			Socket socket = _socket;
			SslStream sslStream = m_SslStream;
			try
			{
				int bytesRecv = 0;
				int temp = 0;
				// Short reads are kept in _buf at offset temp. For example, 5 bytes make temp 5,
				// and a following read of 9 yields bytesRecv 14 with temp back at 0. A 0-byte read
				// ends the loop.
				do
				{
					if (m_bUseSSL)
					{
						if (m_SslStream.CanRead)
						{
							bytesRecv = m_SslStream.Read(_buf, temp, _packetBufferLength - temp);
						}
					}
					else
					{
						bytesRecv = _socket.Receive(_buf, temp, _packetBufferLength - temp, SocketFlags.None);
					}
					
					if (bytesRecv + temp < 12)
					{
						//multi packet received condition - less than packet header
						//operate  by temp padding.
						temp += bytesRecv;
						SolralixDebug.WriteLine(string.Format("[TEST] PKT SIZE({0}) < HEADER SIZE, offset({1})", bytesRecv, temp));
					}
					else
					{
						//single packet received  or  nomal multipet received condition
						bytesRecv += temp;
						temp = 0;
					}
				} while (bytesRecv != 0 && bytesRecv < 12);

				// A 0-byte read means the peer closed the stream. This is reported as
				// GracefulShutdown only if the link read is still the current one.
				if (bytesRecv == 0)
				{
					SolralixDebug.WriteLine("bytesRecv == 0");
					if (socket != _socket || sslStream != m_SslStream)
						return;
					if (m_bUseSSL)
					{
						if (m_SslStream != null)
						{
							m_SslStream.Close();
						}
					}
					else if (_socket != null)
					{	
						_socket.Close();
					}

					StateObject stateObject = new StateObject();
					stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
					{
						ResponseCode = Enumerations.ResponseCode.Disconnect_OK,
						Description = Enumerations.Description.GracefulShutdown
					};

					FireDisconnect_Callback(stateObject);
					return;
				}
			
				// _packetComplete means the last dispatch used up exactly one frame, so the new
				// bytes start a fresh packet. Otherwise they are appended to the frame still being
				// built.
				if (_packetComplete)
				{
					_packet = new Packet<VNP_HEADER>(_buf, bytesRecv);
				}
				else
				{
					if (_packet == null)
					{
						_packet = new Packet<VNP_HEADER>(_buf, bytesRecv);
					}
					else
					{
						_packet.Append(_buf, bytesRecv);
					}
				}
		
				do
				{
					// In a do-while, continue jumps to the _packetRemains test, so a null _packet
					// ends the loop unless leftovers are pending.
					if (_packet == null)
					{
						continue;
					}

					VNP_HEADER packetHeader = _packet.PacketHeader;

					if (packetHeader.type == 2) 
					{
						OnResponse();
					}
					else if (packetHeader.type == 3) 
					{
						OnEvent();
					}
					else if (packetHeader.type == 4)
					{
						OnMedia();
					}
					else
					{
						//Invalid packet.

						if (_packet.PacketStreamLength < 3)
						{
							//not increase buffer size, normal receive...
							break;
						}

						if (_packet.PacketStream[0] == 'V' &&
							_packet.PacketStream[1] == 'N' &&
							_packet.PacketStream[2] == 'P')
						{
							// VNP~
							break;
						}
						SolralixDebug.WriteLine(string.Format("[{0}:{1}] Invalid packet : delimeter({2}, {3}, {4}), type({5})", m_strAddress, GetConnectPort(), _buf[0], _buf[1], _buf[2], _buf[3]));
	
						_packetRemains = false;
						_packet = null;
						Array.Clear(_buf, 0, (int)_buf.Length);
						bytesRecv = 0;
						temp = 0;

						worker.RequestStop();
						if (m_bUseSSL)
						{
							if (m_SslStream != null)
							{
								m_SslStream.Close();
							}
						}
						else if (_socket != null)
						{
							_socket.Close();
						}

						// A basic link reports InvalidPacket to its owner. Every other media type
						// reconnects to the same address and port in the same TLS mode.
						if (MediaType == VNP_MREQ_MTYPE.MREQ_BASIC)
						{
							StateObject stateObject = new StateObject();
							stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
							{
								ResponseCode = Enumerations.ResponseCode.Disconnect_OK,
								Description = Enumerations.Description.InvalidPacket
							};

							FireDisconnect_Callback(stateObject);
						}
						else
						{
							if (m_bUseSSL)
							{
								ConnectSSL(m_strAddress, GetConnectPort(), m_strHostName);
							}
							else
							{
								Connect(m_strAddress, GetConnectPort());
							}
						}
						break;
					}

				} while (_packetRemains);

				BeginReceive(_buf.Length);
			}
			catch (Exception e)
			{
				SolralixDebug.WriteLine(String.Format("[EXCEPTION] TCPConnection::OnThreadReceive [{0}:{1}] : {2}", m_strAddress, GetConnectPort(), e));
				// A link closed here (Disconnect, a reconnect) is not reported lost: its end was asked for.
				if (socket != _socket || sslStream != m_SslStream || e is ObjectDisposedException)
					return;

				// The worker stops and the link closes, so the loss is reported once; a reconnect
				// starts a new worker.
				worker.RequestStop();
				// The partial frame is discarded, so a later connection does not append to it.
				_packet = null;
				if (m_bUseSSL)
				{
					if (m_SslStream != null)
					{
						m_SslStream.Close();
					}
				}
				else if (_socket != null)
				{
					_socket.Close();
				}

				StateObject stateObject = new StateObject();
				stateObject.EventArgs = new DataManMS.EventArgs.DeviceEventArgs()
				{
					ResponseCode = Enumerations.ResponseCode.Disconnect_OK,
					Description = Enumerations.Description.Exception
				};

				FireDisconnect_Callback(stateObject);
			}
		}

		/// <summary>
		/// The flag is cleared before the event is set. A pass that checks after this does not
		/// wait, and one already waiting is released. If nothing is waiting, the auto-reset event
		/// stays set and the next WaitOne returns at once.
		/// </summary>
		public override void StartReceiveSearch()
		{
			_pendingBeginReceiveSearch = false;
			backupWaiter.Set();
		}

		/// <summary>
		/// Only raises the flag. A read already in progress finishes, and the wait happens at the
		/// start of the next receive pass.
		/// </summary>
		public override void EndReceiveSearch()
		{
			_pendingBeginReceiveSearch = true;
		}

		public override bool IsUseSSL()
		{
			return m_bUseSSL;
		}

		/// <summary>
		/// The result follows m_bUseSSL, so it changes as soon as Connect or ConnectSSL sets that
		/// flag.
		/// </summary>
		public int GetConnectPort()
		{
			return m_bUseSSL ? m_nSSLPort : m_nPort;
		}

		/// <summary>
		/// Accepts a certificate with no policy errors. Otherwise it accepts one only when the host
		/// name matches, the chain reports exactly one status, chain errors are flagged or the
		/// certificate is self-issued, and that status is UntrustedRoot or PartialChain. For
		/// example, a self-signed certificate for the right host gives [UntrustedRoot] and is
		/// accepted. The same certificate with a name mismatch is rejected.
		/// </summary>
		public static bool ValidateServerCertificate(
	object sender,
	X509Certificate certificate,
	X509Chain chain,
	SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
				return true;

			SolralixDebug.WriteLine(String.Format("Certificate error: {0}", sslPolicyErrors));

			// Allow Untrusted Root, for the host name the server names only
			if (chain.ChainStatus.Length == 1 && (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0)
			{
				SolralixDebug.WriteLine(String.Format("chain.ChainStatus.Length == 1"));
				if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors ||
					 (certificate.Subject == certificate.Issuer))
				{
					SolralixDebug.WriteLine(String.Format("certificate.Subject == certificate.Issuer"));
					if (chain.ChainStatus[0].Status == X509ChainStatusFlags.UntrustedRoot ||
						chain.ChainStatus[0].Status == X509ChainStatusFlags.PartialChain)
					{
						SolralixDebug.WriteLine(String.Format("chain.ChainStatus[0].Status == {0}", chain.ChainStatus[0].Status));
						return true;
					}
				}
			}

			return false;
		}
	}
}
