/*
 * Runs one server-side media connection. It frames inbound control packets behind a fixed binary
 * header tagged "TSM\0" and turns live start and stop commands into requests for the host through
 * the D_Request delegate. It also writes responses and media frames back to the client.
 * IsDoneRecvPacket decides when a full packet has arrived, OnReceived parses it, and the host
 * answers through OnResponse. Media reaches the session through the delegate from GetDeleOnMedia,
 * and OnMedia packs each frame in a layout picked by the protocol version the client sent at
 * login. The body format chosen at start (legacy binary or JSON) is kept in m_nCsPacketType and
 * shapes the later registration responses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Net.Security;
using NetworkLib;
using CommonLib;
using CommonLib.IManager;
using LogLib;
using CommonLib.Network;
using CommonLib.Json;
using CommonLib.Control;
using Newtonsoft.Json;
using Json = Newtonsoft.Json.Linq;


namespace DllCsServerMan
{
	/// <summary>
	/// Adds the media protocol on top of BaseSession, which supplies the socket, send queue, send
	/// event and Send/BeginSend used below.
	/// </summary>
	internal class MediaSession : BaseSession
    {
        /// <summary>
        /// These counters are static, so they sum over every MediaSession in the process: g_dwSkip
        /// counts dropped frames, g_dwTotalSent counts completed sends, and OnMedia adds to
        /// g_dwTotalV for video and g_dwTotalA for everything else.
        /// </summary>
        public static uint g_dwSkip = 0;
        public static uint g_dwInvalidSession = 0;
        public static uint g_dwTotalV = 0;
        public static uint g_dwTotalA = 0;
        public static uint g_dwTotalSent = 0;
        public static uint g_dwCnt = 0;

        private DeleRequest D_Request;
        private DeleOnMedia D_OnMedia;
        /// <summary>
        /// Per-stream send statistics keyed by the stream's Guid; OnMedia updates it under a lock
        /// on the dictionary itself, so other readers need to lock on it too.
        /// </summary>
        public Dictionary<Guid, MonitorLog> m_dicMonitorLog = new Dictionary<Guid, MonitorLog>();
        /// <summary>
        /// Lifecycle: OnConnected sets CONNECTING, a start command sets CONNECTED, stop sets INIT,
        /// and OnDisConnected sets DISCONNECTED unless the status is STAT_UNKNOWN.
        /// </summary>
        private SESSION_STAT m_nSessionStatus;
        /// <summary>
        /// Stays LEGACY_BINARY until the client sends a start command with a JSON body; after that
        /// OnResponse answers in that format.
        /// </summary>
        private CS_PACKET_TYPE m_nCsPacketType = CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY;
        private List<uint> m_lstDropMID = new List<uint>();
        /// <summary>
        /// Tick of the last completed send, set by OnSent and compared in OnBlockSendBuffer to
        /// detect a stalled connection.
        /// </summary>
        private uint m_nLastSentTick;
		/// <summary>
		/// Empty until a legacy login arrives; OnMedia compares it with fixed version strings to
		/// choose the media header layout.
		/// </summary>
		private string m_strProtocolVersion = "";


		/// <summary>
		/// Plain TCP connection; the socket goes to the base class and is also stored in m_Sock
		/// here.
		/// </summary>
		public MediaSession(DeleRequest _Request, Socket sock)
       	    : base(sock)
        {
			m_Sock = sock;
			this.D_Request = _Request;
		}

		/// <summary>
		/// TLS connection over an established SslStream; TYPE_TCP_SSL makes OnMedia send
		/// synchronous streams by waiting on the send event rather than calling Send directly.
		/// </summary>
		public MediaSession(DeleRequest _Request, Socket sock, SslStream stream)
			: base(sock, stream, PROTOCOL_TYPE.TYPE_TCP_SSL)
		{
			this.D_Request = _Request;
		}

		/// <summary>
		/// Framing check called as bytes accumulate: returns true only once the buffer holds a full
		/// header plus nBodySize bytes, with PacketLength set to that total. Example: with a header
		/// of H bytes announcing a 100-byte body and H+40 bytes received, Length is raised to H+100
		/// so the rest fits, and false is returned to wait for more.
		/// </summary>
		protected override bool IsDoneRecvPacket(RecvPacket packet)
		{
			int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
			if (packet.RecvLength < byteOfCSHeaderPacket)
			{
				return false;
			}
			try
			{
				CS_HEADER_PACKET packetheader = CS_HEADER_PACKET.Read_BytesToHeader(packet.Buffer);
				// A wrong delimiter means the stream can't be realigned, so the connection is
				// closed instead of waiting for more data.
				if (packetheader.delimeter[0] != 'T' || packetheader.delimeter[1] != 'S' || packetheader.delimeter[2] != 'M' || packetheader.delimeter[3] != '\0')
				{
					LogManager.OutputDebugString(1, this, string.Format("[LOG] MediaSession::IsDoneRecvPacket() [IP:Port({0}:{1}), MgUID({2})] : Close by Error delimeter", strAddress, nPort, m_Uuid));
					Close();
					return false;
				}
				// The upper bound keeps byteOfCSHeaderPacket + nBodySize from overflowing int in
				// the lines below; negative sizes are rejected the same way.
				if (packetheader.nBodySize < 0 || packetheader.nBodySize > int.MaxValue - byteOfCSHeaderPacket)
				{
					LogManager.OutputDebugString(1, this, string.Format("[LOG] MediaSession::IsDoneRecvPacket() [IP:Port({0}:{1}), MgUID({2})] : Close by Error body size({3})", strAddress, nPort, m_Uuid, packetheader.nBodySize));
					Close();
					return false;
				}
				if (packet.RecvLength < byteOfCSHeaderPacket + packetheader.nBodySize)
				{
					// Only grows the buffer length, never shrinks it.
					if (packet.Length < (byteOfCSHeaderPacket + packetheader.nBodySize))
						packet.Length = byteOfCSHeaderPacket + packetheader.nBodySize;
					return false;
				}
				packet.PacketLength = byteOfCSHeaderPacket + packetheader.nBodySize;
			}
			catch (Exception e)
			{
				// A parse exception is treated as "not complete yet" and leaves the connection
				// open.
				LogManager.OutputDebugString("[EXCEPTION] RemoteSession.IsDoneRecvPacket() : " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exposes the base field m_nSessType as a STREAM_TYPE by way of ushort, so only the low 16
        /// bits survive: a stored 0x00010002 reads back as 2.
        /// </summary>
        public STREAM_TYPE nSessType
        {
			get { return (STREAM_TYPE)(ushort)m_nSessType; }
			set { m_nSessType = (uint)value; }
        }

		/// <summary>
		/// Sets socket buffer sizes and the send queue limit of 3840 entries that OnBlockSendBuffer
		/// checks, then marks the session as connecting until a start command arrives.
		/// </summary>
		public override void OnConnected(int nErrCode, object state)
        {
			nSendSockBufferSize = 65536;
			nRecvSockBufferSize = 65536;
			nMaxQueueCount = 3840;
			m_nSessionStatus = SESSION_STAT.STAT_CONNECTING;
        }

        /// <summary>
        /// Tells the host the connection dropped, keyed by the parent session ID, but only when the
        /// status isn't STAT_UNKNOWN; the status becomes DISCONNECTED before the call.
        /// </summary>
        public override void OnDisConnected()
        {
            RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_SERV_LISTENER_DISCONNECTED);
			ReqObj.m_nSessID = nParentSessID;
            if (m_nSessionStatus != SESSION_STAT.STAT_UNKNOWN)
            {
                m_nSessionStatus = SESSION_STAT.STAT_DISCONNECTED;
                D_Request(ref ReqObj);
            }
        }

        /// <summary>
        /// Called with one complete packet framed by IsDoneRecvPacket. The header is copied into
        /// unmanaged memory to unmarshal it, then nBodyType selects the legacy binary or the JSON
        /// branch; within each only start and stop commands are handled and other commands are
        /// ignored.
        /// </summary>
        public override void OnReceived(RecvPacket packet)
        {
            byte[] buffer = packet.Buffer;
            int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            IntPtr headbuffer = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
            Marshal.Copy(buffer, 0, headbuffer, byteOfCSHeaderPacket);

            CS_HEADER_PACKET packetheader = (CS_HEADER_PACKET)Marshal.PtrToStructure(headbuffer, typeof(CS_HEADER_PACKET));
            Marshal.FreeHGlobal(headbuffer);
            if (packetheader.nBodyType == CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY)
            {
				if (packetheader.nCommand == (ushort)REQ_TYPE.REQ_SERV_LIVE_START)
				{
					int bytesOfLoginPacket = Marshal.SizeOf(typeof(CS_LOGIN_PACKET));
					// The legacy login body must be exactly one CS_LOGIN_PACKET; any other size
					// drops the packet with no reply.
					if (bytesOfLoginPacket != packetheader.nBodySize)
					{
						return;
					}
					IntPtr bodybuffer = Marshal.AllocHGlobal(bytesOfLoginPacket);
					Marshal.Copy(buffer, byteOfCSHeaderPacket, bodybuffer, bytesOfLoginPacket);
					CS_LOGIN_PACKET packetbody = (CS_LOGIN_PACKET)Marshal.PtrToStructure(bodybuffer, typeof(CS_LOGIN_PACKET));
					Marshal.FreeHGlobal(bodybuffer);
					LogInMedia logIn = new LogInMedia();
					// Saved for OnMedia, which picks its header layout from this version string.
					m_strProtocolVersion = packetbody.strProtocolVersion;
					logIn.m_strID = packetbody.strID;
					logIn.m_strPassword = packetbody.strPassword;
					logIn.m_nSessType = packetbody.nSessType;
					logIn.m_nParentSessID = packetbody.nParentSessID;
					// The login fields go to the host as a registration request carrying the
					// client's sequence ID so the reply can be matched; the host replies through
					// OnResponse.
					RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_SERV_REGIST_MEDIA_SRC);
					ReqObj.m_nSeqID = packetheader.nSeqID;
					ReqObj.m_nSessID = m_nSessID;
					ReqObj.m_lstData.Add(logIn);
					m_nSessionStatus = SESSION_STAT.STAT_CONNECTED;
					if (D_Request != null)
						D_Request(ref ReqObj);
				}
				else if (packetheader.nCommand == (ushort)REQ_TYPE.REQ_SERV_LIVE_STOP)
                {
                    // Stop is answered here at once with an UNREGIST response and isn't passed to
                    // the host.
                    m_nSessionStatus = SESSION_STAT.STAT_INIT;
					RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_SERV_UNREGIST_MEDIA_SRC);
					ReqObj.m_nSeqID = packetheader.nSeqID;
					ReqObj.m_nSessID = m_nSessID;
					OnResponse(ReqObj);
                }
            }
            else if (packetheader.nBodyType == CS_PACKET_TYPE.CS_PACKET_MESSAGE_PACK)
            {
				if (packetheader.nCommand == (ushort)REQ_TYPE.REQ_SERV_LIVE_START)
				{
					m_nSessionStatus = SESSION_STAT.STAT_CONNECTED;
					// From here on OnResponse answers registration requests in JSON body format
					// for this session.
					m_nCsPacketType = CS_PACKET_TYPE.CS_PACKET_MESSAGE_PACK;
					// Despite the type name, the body is decoded as UTF-8 JSON text.
					string strBody = System.Text.Encoding.UTF8.GetString(packet.Buffer, byteOfCSHeaderPacket, packetheader.nBodySize);
					// Command and subcommand come from the header, so the host sees the client's
					// own command codes.
					RequestObj ReqObj = MakeRequestObject(packetheader, strBody);
					if(D_Request != null)
						D_Request(ref ReqObj);
				}
				else if (packetheader.nCommand == (ushort)REQ_TYPE.REQ_SERV_LIVE_STOP)
				{
					m_nSessionStatus = SESSION_STAT.STAT_INIT;
					RequestObj ReqObj = new RequestObj(REQ_TYPE.REQ_SERV_UNREGIST_MEDIA_SRC);
					ReqObj.m_nSeqID = packetheader.nSeqID;
					ReqObj.m_nSessID = m_nSessID;
					OnResponse(ReqObj);
				}            
			}
        }

		/// <summary>
		/// Builds a request from the header's command, subcommand and sequence ID, and fills
		/// m_lstData with the objects JsonObjectConverter produces from a JSON array. Returns null
		/// when the JSON is the literal null, and a request with an empty data list when parsing
		/// throws.
		/// </summary>
		private RequestObj MakeRequestObject(CS_HEADER_PACKET header, string strJson)
		{
			RequestObj ReqObj = new RequestObj((REQ_TYPE)header.nCommand, (SUB_REQ_TYPE)header.nSubCommand);
			ReqObj.m_nSessID = m_nSessID;
			ReqObj.m_nSeqID = header.nSeqID;

			try
			{
				var obj = JsonConvert.DeserializeObject<List<BaseObj>>(strJson, new JsonObjectConverter());
				if (obj == null)
				{
					return null;
				}
				ReqObj.m_lstData.AddRange(obj);
			}
			catch (Exception ex)
			{
				LogManager.OutputDebugString(1, this, string.Format("[EXCEPTION] MediaeSession.MakeRequestObject() [[CMD({0}/{1}), IP:Port({2}:{3}), MgUUID({4})] : Error JsonConvert.DeserializeObject\n{5}", ReqObj.m_nCommand, ReqObj.m_nSubCommand, strAddress, nPort, m_Uuid, ex.Message));
				return ReqObj;
			}
			return ReqObj;
		}

		/// <summary>
		/// Synchronous send followed directly by OnSent, used by OnMedia for sync streams on plain
		/// TCP.
		/// </summary>
		private int SendEx(SendPacket packet)
		{     
			int result = Send(packet);
			OnSent(packet);
			return result;
		}

		/// <summary>
		/// Bookkeeping after a send: packets shorter than a header are left untouched; otherwise it
		/// counts the send, disposes the packet and records the tick that OnBlockSendBuffer uses
		/// for stall detection.
		/// </summary>
		public override void OnSent(SendPacket packet)
		{         
			int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
			if (packet.Length < byteOfCSHeaderPacket)
			{
				return;
			}
			g_dwTotalSent++;
			packet.Dispose();
			m_nLastSentTick = Win32API.GetTickCount();
		}

		/// <summary>
		/// Handles a full send queue. Below nMaxQueueCount it does nothing. If nothing has been
		/// sent for over a minute it throws, and the log marks this as a socket close. Otherwise
		/// the whole queue is discarded and the size before clearing is logged.
		/// </summary>
		public override void OnBlockSendBuffer()
		{
			int nDropQCnt = m_SendQueue.Count;
			if (nDropQCnt < nMaxQueueCount)
				return;

			// 60 * 1000 ms is one minute, measured from m_nLastSentTick set in OnSent.
			if (Win32API.GetTickDiff(m_nLastSentTick, Win32API.GetTickCount()) > 60 * 1000)
			{
				LogManager.OutputDebugString(1, this, string.Format("MediaSession::OnBlockSendBuffer : SessID{0}, SendQueueCount{1}, throw Exeption", m_nSessID, m_SendQueue.Count), SUB_LOG_TYPE.SUB_LOG_SOCK_CLOSE);
				throw new Exception();
			}


			g_dwSkip += (uint)(nDropQCnt - m_SendQueue.Count);
			m_SendQueue.Clear();
			LogManager.OutputDebugString(string.Format("[LOG] MediaSession.OnBlockSendBuffer() : IP({0}), SessID({1}), Queue({2}->{3})", m_strAddress, m_nParentSessID, nDropQCnt, 0));
			return;
		}

		/// <summary>
		/// Appends one line to Log.txt in the folder read from the registry value
		/// MediaGateway\Path; OnMedia uses it to record backup-end messages. Failures, such as the
		/// file being locked, go to trace output only.
		/// </summary>
		public void WriteLog(string msg)
		{
			try
			{
				string szPath = "";
				CommUtil.GetRegValue("MediaGateway\\Path", ref szPath);
				szPath += @"\Log.txt";
				StreamWriter sw = new StreamWriter(szPath, true);
				sw.WriteLine(msg);
				sw.Flush();
				sw.Close();
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("[EXCEPTION] Log file is already used by another process. :\n" + e.Message);
			}
		}
            
        /// <summary>
        /// Sends the host's reply to a request. The header carries this session's ID and the
        /// request's sequence ID, command, subcommand and result code. In JSON mode only
        /// registration replies are built; in legacy mode registration replies carry a
        /// CS_LOGIN_PACKET body and unregistration replies are header only. Any other command
        /// builds no bytes, so nothing is sent. Errors are logged and the return value is always 0.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            try
            {
                CS_HEADER_PACKET PacketHeader = new CS_HEADER_PACKET();
                int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
				byte[] bSendData = null;
                PacketHeader.delimeter = new byte[4];
                PacketHeader.delimeter[0] = (byte)'T';
                PacketHeader.delimeter[1] = (byte)'S';
                PacketHeader.delimeter[2] = (byte)'M';
                PacketHeader.delimeter[3] = (byte)'\0';
                PacketHeader.nBodyType = CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY;
                PacketHeader.nSessID = m_nSessID;
                PacketHeader.nSeqID = ResObj.m_nSeqID;
                PacketHeader.nCommand = (ushort)ResObj.m_nCommand;
                PacketHeader.nSubCommand = (ushort)ResObj.m_nSubCommand;
                PacketHeader.nResCode = (ushort)ResObj.m_nResCode;
				if (m_nCsPacketType == CS_PACKET_TYPE.CS_PACKET_MESSAGE_PACK)
				{
					if (ResObj.m_nCommand == REQ_TYPE.REQ_SERV_REGIST_MEDIA_SRC)
					{
						// An invalid-state result closes the session, and the reply is still built
						// and queued afterwards.
						if (ResObj.m_nResCode == ResCode.RSLT_SERVICE_IS_INVALID_STATE)
						{
							this.Close();
						}
						bSendData = MakeResponsePacket(ResObj, MessageType.EXTERNAL_TYPE);
					}
				}
				else
				{
					if (ResObj.m_nCommand == REQ_TYPE.REQ_SERV_REGIST_MEDIA_SRC)
					{
						PacketHeader.nBodySize = Marshal.SizeOf(typeof(CS_LOGIN_PACKET));
						// The first data item must be a LogInMedia; the reply echoes its ID,
						// password, session type and parent session ID.
						LogInMedia logIn = (LogInMedia)ResObj.m_lstData[0];
						CS_LOGIN_PACKET LoginPacket = new CS_LOGIN_PACKET();
						LoginPacket.strID = logIn.m_strID;
						LoginPacket.strPassword = logIn.m_strPassword;
						LoginPacket.nSessType = logIn.m_nSessType;
						LoginPacket.nParentSessID = logIn.m_nParentSessID;
						// Header and body are marshaled separately into one buffer: the header at
						// offset 0, the login body right after it.
						bSendData = new byte[byteOfCSHeaderPacket + PacketHeader.nBodySize];
						IntPtr headBuffer = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
						Marshal.StructureToPtr(PacketHeader, headBuffer, false);
						Marshal.Copy(headBuffer, bSendData, 0, byteOfCSHeaderPacket);
						Marshal.FreeHGlobal(headBuffer);

						IntPtr bodyBuffer = Marshal.AllocHGlobal(PacketHeader.nBodySize);
						Marshal.StructureToPtr(LoginPacket, bodyBuffer, false);
						Marshal.Copy(bodyBuffer, bSendData, byteOfCSHeaderPacket, PacketHeader.nBodySize);
						Marshal.FreeHGlobal(bodyBuffer);
					}

					else if (ResObj.m_nCommand == REQ_TYPE.REQ_SERV_UNREGIST_MEDIA_SRC)
					{
						PacketHeader.nBodySize = 0;
						bSendData = new byte[byteOfCSHeaderPacket];
						IntPtr headBuffer = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
						Marshal.StructureToPtr(PacketHeader, headBuffer, false);
						Marshal.Copy(headBuffer, bSendData, 0, byteOfCSHeaderPacket);
						Marshal.FreeHGlobal(headBuffer);
					}
				}

				if (bSendData != null)
				{      
					// Replies pass true to BeginSend, whereas OnMedia passes false for media.
					SendPacket packet = new SendPacket(Client, bSendData);
					base.BeginSend(packet, true);
				}             
			}
            catch (Exception e)
            {
                LogManager.OutputDebugString("[EXCEPTION] RemoteSession.OnResponse : " + e.Message + e.StackTrace);
            }
            return 0;
        }

		/// <summary>
		/// Serializes m_lstData as the JSON body and prefixes a MESSAGE_PACK header sized to its
		/// UTF-8 byte length. MAX_TYPE uses default serialization; any other type uses indented
		/// output with a JsonContractResolver for that type, and OnResponse passes EXTERNAL_TYPE.
		/// </summary>
		private byte[] MakeResponsePacket(RequestObj ResObj, MessageType msgtype)
		{
			CS_HEADER_PACKET PacketHeader = new CS_HEADER_PACKET();
			int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
			string strBody = "";
			if (msgtype == MessageType.MAX_TYPE)
			{
				strBody = JsonConvert.SerializeObject(ResObj.m_lstData);
			}
			else
			{
				strBody = JsonConvert.SerializeObject(ResObj.m_lstData, Newtonsoft.Json.Formatting.Indented,
				new JsonSerializerSettings() { ContractResolver = new JsonContractResolver(msgtype) });	
			}

			byte[] dataBody = System.Text.Encoding.UTF8.GetBytes(strBody);
			PacketHeader.SetHeader(ResObj.m_nSessID, CS_PACKET_TYPE.CS_PACKET_MESSAGE_PACK, ResObj, dataBody.Length);
			return CS_HEADER_PACKET.Binary_StructuresToBytes(
				PacketHeader,
				dataBody);
		}
			

        /// <summary>
        /// Packs one MediaObj for this client and sends it; only the first entry of m_lstFrame is
        /// used. It filters subtitles and dropped frames and builds the packet for the login
        /// protocol version. It then sends the packet in a way set by stream type and transport and
        /// updates the monitor log. Exceptions are logged and 0 is returned in every case.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
			try
			{
				BaseFrame Frame = MedObj.m_lstFrame.Count > 0 ? MedObj.m_lstFrame[0] : null;
				// Clients of MODEL_GENERAL don't receive subtitle frames.
				if (Frame != null && Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_SUBTITLE &&
					m_nClientType == MODEL_TYPE.MODEL_GENERAL)
				{
					return 0;
				}

				if (IsNeedFrameDrop(MedObj.m_nMediaID) && Frame != null && Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_VIDEO)
				{
					if (((VideoFrame)Frame).m_nFrameType != FRAME_TYPE.FRAME_TYPE_I)
					{
						g_dwSkip++;
						return 0;
					}
					else
					{
						lock (m_lstDropMID)
						{
							m_lstDropMID.Remove(MedObj.m_nMediaID);
						}
					}
				}

				if (MedObj.m_nStreamType == STREAM_TYPE.STREAM_BACKUP_END && MedObj.m_lstFrame.Count > 0 && MedObj.m_lstFrame[0].nMediaType == MEDIA_TYPE.MEDIATYPE_END)
				{
					WriteLog(string.Format("Send Backup_End Message: {0}", MedObj.m_Uuid.ToString()));
				}

				CS_HEADER_PACKET PacketHeader = new CS_HEADER_PACKET();
				int byteOfCSHeaderPacket = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
				PacketHeader.delimeter = new byte[4];
				PacketHeader.delimeter[0] = (byte)'T';
				PacketHeader.delimeter[1] = (byte)'S';
				PacketHeader.delimeter[2] = (byte)'M';
				PacketHeader.delimeter[3] = (byte)'\0';
				PacketHeader.nBodyType = CS_PACKET_TYPE.CS_PACKET_LEGACY_BINARY_NON_BLOCKED;
				// Media packets carry the parent session ID and the non-blocked body type, unlike
				// replies, which use this session's own ID.
				PacketHeader.nSessID = m_nParentSessID;
				byte[] send_buffer = null;

				// "1.60.00" uses the extended media header, which adds the Guid, view mode,
				// control sequence, error code and optional metadata.
				if (m_strProtocolVersion == "1.60.00")
				{
					CS_MEDIA_HEADER_PACKET_EX MediaPacket = new CS_MEDIA_HEADER_PACKET_EX();
					int byteOfCSMediaHeaderPacketEx = Marshal.SizeOf(typeof(CS_MEDIA_HEADER_PACKET_EX));
					int nLenOfFrame = 0;
					MediaPacket.nMediaID = MedObj.m_nMediaID;
					MediaPacket.uuid = MedObj.m_Uuid;
					MediaPacket.nStreamType = MedObj.m_nStreamType;
					MediaPacket.nMediaCtrlSeqID = (byte)MedObj.m_nMediaControlID;
					MediaPacket.nViewMode = MedObj.m_nViewMode;

					if (Frame != null)
					{
						// A frame with no data still sends its media header, with zero frame
						// bytes.
						nLenOfFrame = Frame.m_btFrame == null ? 0 : Frame.m_btFrame.Length;
						MediaPacket.nMediaType = Frame.nMediaType;
						MediaPacket.nSequence = Frame.m_nSequence;
						MediaPacket.tRecTime = Frame.m_tRecTime;
						MediaPacket.nTimeStamp = Frame.m_nTimeStamp;
						MediaPacket.nCodecType = Frame.m_nCodecType;

						if (Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_VIDEO)
						{
							MediaPacket.nFrameType = ((VideoFrame)Frame).m_nFrameType;
							MediaPacket.nIGroupCount = (byte)((VideoFrame)Frame).m_nIGroupCount;
							MediaPacket.nPGroupCount = (byte)((VideoFrame)Frame).m_nPGroupCount;
							MediaPacket.nATCEnable = ((ushort)(((VideoFrame)Frame).m_bATCEnable ? (byte)1 : (byte)0));
							MediaPacket.nFrameRate = ((VideoFrame)Frame).m_nFrameRate;
							MediaPacket.nWidth = ((VideoFrame)Frame).m_nWidth;
							MediaPacket.nHeight = ((VideoFrame)Frame).m_nHeight;
							MediaPacket.nErrorCode = ((VideoFrame)Frame).m_MediaError;
						}
						if (Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_AUDIO)
						{
							MediaPacket.nChannel = ((AudioFrame)Frame).m_nChannel;
							MediaPacket.nSampling = ((AudioFrame)Frame).m_nSampling;
							MediaPacket.nBits = ((AudioFrame)Frame).m_nBits;
						}
                        
					}

					// nXmlExtPktLen is only a flag, 1 when metadata follows; the real metadata
					// length is the 4-byte prefix written below.
					MediaPacket.nXmlExtPktLen = 0;
					if (MedObj.m_MetaInfo != null)
					{
						MediaPacket.nXmlExtPktLen = 1;     /// for backward compatibility
						byte[] xmldata = MedObj.m_MetaInfo.m_btMetaData;
						byte[] bXMLlen = GetPacketLength(xmldata.Length);
						// nTimeStamp is set only from a frame, so this holds exactly when there is
						// no frame, producing a metadata-only packet stamped with the metadata's
						// time.
						if (Frame == null && MediaPacket.nTimeStamp == 0)
						{
							MediaPacket.nTimeStamp = MedObj.m_MetaInfo.m_nTimeStamp;
							MediaPacket.nMediaType = MEDIA_TYPE.MEDIATYPE_METADATA;
						}
						// Layout with metadata: CS header, extended media header, 4-byte
						// little-endian metadata length, metadata, then frame bytes. Example: a
						// 1000-byte frame with 200 bytes of metadata gives nBodySize = media
						// header size + 1000 + 4 + 200.
						PacketHeader.nBodySize = byteOfCSMediaHeaderPacketEx + nLenOfFrame + bXMLlen.Length + xmldata.Length;
						send_buffer = new byte[byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx + nLenOfFrame + bXMLlen.Length + xmldata.Length];
						IntPtr pHeaderData = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
						Marshal.StructureToPtr(PacketHeader, pHeaderData, false);
						Marshal.Copy(pHeaderData, send_buffer, 0, byteOfCSHeaderPacket);
						Marshal.FreeHGlobal(pHeaderData);
						IntPtr pMediaHeaderData = Marshal.AllocHGlobal(byteOfCSMediaHeaderPacketEx);
						Marshal.StructureToPtr(MediaPacket, pMediaHeaderData, false);
						Marshal.Copy(pMediaHeaderData, send_buffer, byteOfCSHeaderPacket, byteOfCSMediaHeaderPacketEx);
						Marshal.FreeHGlobal(pMediaHeaderData);
						Buffer.BlockCopy(bXMLlen, 0, send_buffer, byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx, bXMLlen.Length);
						Buffer.BlockCopy(xmldata, 0, send_buffer, byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx + bXMLlen.Length, xmldata.Length);
						if (nLenOfFrame > 0)
						{
							Buffer.BlockCopy(Frame.m_btFrame, 0, send_buffer, byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx + bXMLlen.Length + xmldata.Length, nLenOfFrame);
						}
					}
					else
					{
						// Without metadata the frame bytes follow the media header directly.
						PacketHeader.nBodySize = byteOfCSMediaHeaderPacketEx + nLenOfFrame;
						send_buffer = new byte[byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx + nLenOfFrame];
						IntPtr pHeaderData = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
						Marshal.StructureToPtr(PacketHeader, pHeaderData, false);
						Marshal.Copy(pHeaderData, send_buffer, 0, byteOfCSHeaderPacket);
						Marshal.FreeHGlobal(pHeaderData);
						IntPtr pMediaHeaderData = Marshal.AllocHGlobal(byteOfCSMediaHeaderPacketEx);
						Marshal.StructureToPtr(MediaPacket, pMediaHeaderData, false);
						Marshal.Copy(pMediaHeaderData, send_buffer, byteOfCSHeaderPacket, byteOfCSMediaHeaderPacketEx);
						Marshal.FreeHGlobal(pMediaHeaderData);
						if (nLenOfFrame > 0)
						{
							Buffer.BlockCopy(Frame.m_btFrame, 0, send_buffer, byteOfCSHeaderPacket + byteOfCSMediaHeaderPacketEx, nLenOfFrame);
						}
					}
				}         
				else if (m_strProtocolVersion != "1.40.00")
				{
					// Versions other than "1.60.00" and "1.40.00" get the shorter
					// CS_MEDIA_HEADER_PACKET with no Guid or metadata; this branch reads Frame
					// without a null check, so it expects at least one frame.
					CS_MEDIA_HEADER_PACKET MediaPacket = new CS_MEDIA_HEADER_PACKET();
					int byteOfCSMediaHeaderPacket = Marshal.SizeOf(typeof(CS_MEDIA_HEADER_PACKET));
					int nLenOfFrame = Frame.m_btFrame == null ? 0 : Frame.m_btFrame.Length;
					MediaPacket.nMediaID = MedObj.m_nMediaID;
					MediaPacket.nStreamType = MedObj.m_nStreamType;
					MediaPacket.nMediaType = Frame.nMediaType;
					MediaPacket.nSequence = Frame.m_nSequence;
					MediaPacket.tRecTime = Frame.m_tRecTime;
					MediaPacket.nTimeStamp = Frame.m_nTimeStamp;
					MediaPacket.nCodecType = Frame.m_nCodecType;
					if (Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_VIDEO)
					{
						MediaPacket.nFrameType = ((VideoFrame)Frame).m_nFrameType;
						MediaPacket.nIGroupCount = (byte)((VideoFrame)Frame).m_nIGroupCount;
						MediaPacket.nPGroupCount = (byte)((VideoFrame)Frame).m_nPGroupCount;
						MediaPacket.nATCEnable = ((ushort)(((VideoFrame)Frame).m_bATCEnable ? (byte)1 : (byte)0));
						MediaPacket.nFrameRate = ((VideoFrame)Frame).m_nFrameRate;
						MediaPacket.nWidth = ((VideoFrame)Frame).m_nWidth;
						MediaPacket.nHeight = ((VideoFrame)Frame).m_nHeight;
					}
					if (Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_AUDIO)
					{
						MediaPacket.nChannel = ((AudioFrame)Frame).m_nChannel;
						MediaPacket.nSampling = ((AudioFrame)Frame).m_nSampling;
						MediaPacket.nBits = ((AudioFrame)Frame).m_nBits;
					}
					PacketHeader.nBodySize = byteOfCSMediaHeaderPacket + nLenOfFrame;
					send_buffer = new byte[byteOfCSHeaderPacket + byteOfCSMediaHeaderPacket + nLenOfFrame];
					IntPtr pHeaderData = Marshal.AllocHGlobal(byteOfCSHeaderPacket);
					Marshal.StructureToPtr(PacketHeader, pHeaderData, false);
					Marshal.Copy(pHeaderData, send_buffer, 0, byteOfCSHeaderPacket);
					Marshal.FreeHGlobal(pHeaderData);
					IntPtr pMediaHeaderData = Marshal.AllocHGlobal(byteOfCSMediaHeaderPacket);
					Marshal.StructureToPtr(MediaPacket, pMediaHeaderData, false);
					Marshal.Copy(pMediaHeaderData, send_buffer, byteOfCSHeaderPacket, byteOfCSMediaHeaderPacket);
					Marshal.FreeHGlobal(pMediaHeaderData);
					if (nLenOfFrame > 0)
					{
						Buffer.BlockCopy(Frame.m_btFrame, 0, send_buffer, byteOfCSHeaderPacket + byteOfCSMediaHeaderPacket, nLenOfFrame);
					}
				}       
				SendPacket packet = new SendPacket(Client, send_buffer);
                // Sync stream types are sent at once. Over TLS the loop waits up to one second at
                // a time on m_SendEvent while connected, sets the event again, then calls
                // BeginSend. Over plain TCP, SendEx sends and runs OnSent directly. Other stream
                // types just go through BeginSend.
                if ((MedObj.m_nStreamType == STREAM_TYPE.STREAM_SYNC_SYNC) || (MedObj.m_nStreamType == STREAM_TYPE.STREAM_SYNC_ASYNC))
                {
                    if (m_nPtclType == PROTOCOL_TYPE.TYPE_TCP_SSL)
                    {
						while (IsConnected)
						{
							if (m_SendEvent.WaitOne(1000, false))
							{
								m_SendEvent.Set();
								base.BeginSend(packet, false);
								break;
							}
							Thread.Sleep(1);
						}
						
                    }
                    else
                    {
                        SendEx(packet);
                    }
                }
                else
                {
					base.BeginSend(packet, false);
                }

				// The first video frame for a Guid creates its MonitorLog with name and media ID,
				// and later video frames raise m_nVideoCnt. Everything that isn't video, including
				// frameless objects, counts toward g_dwTotalA and raises m_nAudioCnt only if the
				// stream already has an entry.
				lock (m_dicMonitorLog)
				{
					if (Frame != null && Frame.nMediaType == MEDIA_TYPE.MEDIATYPE_VIDEO)
					{
						g_dwTotalV++;
						if (!this.m_dicMonitorLog.ContainsKey(MedObj.m_Uuid))
						{
							this.m_dicMonitorLog[MedObj.m_Uuid] = new MonitorLog(MedObj.m_strName);
							this.m_dicMonitorLog[MedObj.m_Uuid].m_nMID = MedObj.m_nMediaID;
						}
						else
						{
							this.m_dicMonitorLog[MedObj.m_Uuid].m_nVideoCnt++;
						}
					}
					else
					{
						g_dwTotalA++;
						if (this.m_dicMonitorLog.ContainsKey(MedObj.m_Uuid))
						{
							this.m_dicMonitorLog[MedObj.m_Uuid].m_nAudioCnt++;
						}
					}
				}
            }
            catch (Exception e)
            {
                LogManager.OutputDebugString("[EXCEPTION] MediaSession.OnMedia : " + e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Linear search of the drop list under its lock.
        /// </summary>
        private bool IsNeedFrameDrop(uint nUID)
        {

			lock (m_lstDropMID)
			{
                {
                    foreach(uint id in m_lstDropMID)
                    {
                        if (nUID == id)
                        {
                            return true;
                        }
                    }
                }
			}
			return false;
		}

        /// <summary>
        /// Encodes the metadata length as 4 bytes, little-endian on any platform: 200 becomes C8 00
        /// 00 00.
        /// </summary>
        private static byte[] GetPacketLength(int nXMLByteLength)
        {
            byte[] bXmlLength = BitConverter.GetBytes(nXMLByteLength);

            if (BitConverter.IsLittleEndian == false)
            {
                Array.Reverse(bXmlLength);
            }

            return bXmlLength;
        }

        /// <summary>
        /// Inverse of the encoder; on a big-endian machine it reverses the caller's array in place
        /// before reading it.
        /// </summary>
        private static int GetPacketLength(byte[] bXmlLength)
        {
            if (BitConverter.IsLittleEndian == false)
            {
                Array.Reverse(bXmlLength);
            }

            return BitConverter.ToInt32(bXmlLength, 0);
        }

        /// <summary>
        /// Creates the OnMedia delegate once and returns the same instance on later calls, so a
        /// caller can remove it from an event using the same object it added.
        /// </summary>
        public DeleOnMedia GetDeleOnMedia()
        {
            if (this.D_OnMedia == null)
            {
                this.D_OnMedia = new DeleOnMedia(OnMedia);
            }
            return D_OnMedia;
        }
    }
}
