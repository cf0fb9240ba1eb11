/*
 * Combines one control session and two media sessions, a primary one and a backup one, into a
 * single server connection. Connect passes the address, ports, SSL settings and credentials to the
 * control session only. The media sessions are set up and connected later, when the control
 * session reports MediaInfo_OK, using the protocol the server returned, the control session's
 * address and session ID, and the ports and SSL settings saved here. Responses from all three
 * sessions are forwarded to the base OnResponse, and two flags track the control and media links
 * for IsConnected. A one-shot timer armed on media Connect_OK tears everything down if the media
 * link is not confirmed within 15 seconds.
 */
using System;

namespace DataManMS
{
    /// <summary>
    /// The three session objects are created once in the constructor and reused across reconnects;
    /// Connect and MediaInfo_OK only change their address, ports and flags.
    /// </summary>
    sealed class StorageServer : Server
    {
        private StorageControlSession _controlSession;
        private StorageMediaSession _mediaSession;
        private StorageMediaSession _backupSession;
        /// <summary>
        /// Set true only by success responses in OnResponseFromControlSession and
        /// OnResponseFromMediaSession, and cleared by Connect, Disconnect and failure responses;
        /// IsConnected compares them with each session's own state.
        /// </summary>
        private bool IsConnectedControlSession { get; set; }
        private bool IsConnectedMediaSession { get; set; }
        private bool IsConnectedBackupSession { get; set; }
        /// <summary>
        /// The constructor creates this with no due time, so it stays idle until a media Connect_OK
        /// calls Change, and then it fires once rather than periodically.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// Saved so that MediaInfo_OK can configure the media and backup sessions with the ports
        /// from the latest Connect or from the constructor.
        /// </summary>
        private int _mediaPort = 0;
        private int _mediaSSLPort = 0;
        /// <summary>
        /// Only the constructor sets this, and Connect leaves it unchanged; a value of zero or less
        /// makes multicast mode fall back to unicast.
        /// </summary>
        private int _multicastPort = 0;
        private byte _mediaProtocol = 0;
        /// <summary>
        /// Replaced by each Connect; its use_ssl field, where 1 means SSL, sets UseSSL for TCP
        /// media and backup sessions and is also passed into their Connect calls.
        /// </summary>
        private DataManMS.Structs.VNP_SSL_CONFIG _sslInfo = new DataManMS.Structs.VNP_SSL_CONFIG();

        public string Address
        {
            get { return _controlSession.Address; }
        }

        public int ControlPort
        {
            get { return _controlSession.GetConnectPort(); }
        }

        /// <summary>
        /// Picks the port by the control session's SSL flag; for example, with UseSSL false and
        /// ports 5000 and 5443, this returns 5000.
        /// </summary>
        public int MediaPort
        {
			get
			{
				if( !_controlSession.UseSSL )
					return _mediaPort;
				return _mediaSSLPort;
			}
        }
		
		public int MulticastPort
		{
			get { return _multicastPort; }
		}

		// 멀티캐스트 신청시 수신이 되지 않을 경우 유니캐스트로 자동 전환 하기 위해 필요
		public byte MediaProtocol
		{
			// Holds the protocol from the last MediaInfo_OK and is 0 before that; after a
			// multicast fallback it still reads 3 while the control session's live protocol
			// becomes 2.
			get { return _mediaProtocol; }
		}

        // ServerItem 의 IServerItem 구현. Control Session 의 ID와 PW 만 사용함. 2010-08-23
        public override String UserID
        {
            get { return _controlSession.UserID; }
            set { _controlSession.UserID = value; }
        }

        public override String Password
        {
            get { return _controlSession.Password; }
            set { _controlSession.Password = value; }
        }

        /// <summary>
        /// True only when the control and media sessions both report connected and both flags here
        /// agree; the backup session is not counted. A mismatch between a session's state and its
        /// flag is logged, and the result is still false.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // 모두 TRUE 인 경우에만, TRUE 리턴
                // 아니면, FALSE 리턴
                bool _mi_ctrl = _controlSession.IsConnected;
                bool _mi_mds = _mediaSession.IsConnected;

                bool _si_ctrl = IsConnectedControlSession;
                bool _si_mds = IsConnectedMediaSession;
                // These checks only write a log line; the nested test below decides the result.
                if (_mi_ctrl != _si_ctrl)
                {
                    Diagnostics.SolralixDebug.WriteLine(String.Format("[ERROR] StorageServer : Control Session Connection Status Conflict, CtrlSess[{0}] StrgSvrCtrl[{1}]", _mi_ctrl, _si_ctrl));
                }
                if (_mi_mds != _si_mds)
                {
                    Diagnostics.SolralixDebug.WriteLine(String.Format("[ERROR] StorageServer : Media Session Connection Status Conflict, MedSess[{0}] StrgSvrMed[{1}]", _mi_mds, _si_mds));
                }

                if (_mi_ctrl == true)
                {
                    if (_si_ctrl == true)
                    {
                        if (_mi_mds == true)
                        {
                            if (_si_mds == true)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when there is no control session; on MediaInfo_OK this ID is copied into the
        /// media and backup sessions.
        /// </summary>
        public UInt32 ControlSessionID
        {
            get
            {
                if (_controlSession == null)
                {
                    return 0;
                }
                else
                {
                    return _controlSession.SessionID;
                }
            }
        }

        /// <summary>
        /// The multicast fallback in OnResponseFromControlSession can lower this value to 2.
        /// </summary>
        public Byte LiveMediaProtocol
        {
            get
            {
                if (_controlSession == null)
                {
                    return 0;
                }
                else
                {
                    return _controlSession.LiveMediaProtocol;
                }
            }
        }

        public Byte SearchMediaProtocol
        {
            get
            {
                if (_controlSession == null)
                {
                    return 0;
                }
                else
                {
                    return _controlSession.SearchMediaProtocol;
                }
            }
        }

        /// <summary>
        /// Runs once, 15 seconds after the media session's Connect_OK. If MediaLink_OK has not set
        /// the media flag by then, the whole server is disconnected; once the link is up, the
        /// callback does nothing.
        /// </summary>
        private void OnTimer(object sender)
        {
            if(IsConnectedMediaSession == false)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Both media sessions start with the same address and media ports. The primary session's
        /// responses go to OnResponseFromMediaSession and the backup's go to
        /// OnResponseFromBackupSession, while video, audio and metadata from both share the same
        /// handlers.
        /// </summary>
        public StorageServer(UInt32 serverID, String address, int controlPort, int controlSSLPort, int mediaPort, int mediaSSLPort, int multicastPort, String userID, String password, DataManMS.Enumerations.VNPE_MODE clientMode, int allowReconnect, bool useSsl)
        : base(serverID)
        {
            // All flags start false, so IsConnected reads false until the sessions report success.
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;
            _mediaPort = mediaPort;		// 에러 처리를 위해 추가 미디어포트선언.
            _mediaSSLPort = mediaSSLPort;
            _multicastPort = multicastPort;

            if (_controlSession == null)
            {
                _controlSession = new StorageControlSession(address, controlPort, controlSSLPort, userID, password, clientMode, useSsl);
                _controlSession.Event += new ControlSession.DeviceEventSink(OnEvent);
                _controlSession.Response += new ControlSession.DeviceEventSink(OnResponseFromControlSession);
            }

            if (_mediaSession == null)
            {
                _mediaSession = new StorageMediaSession(address, mediaPort, mediaSSLPort, useSsl);
                _mediaSession.Response += new MediaSession.DeviceEventSink(OnResponseFromMediaSession);
                _mediaSession.Video += new MediaSession.MediaEventSink(OnVideo);
                _mediaSession.Audio += new MediaSession.MediaEventSink(OnAudio);
                _mediaSession.Metadata += new MediaSession.MediaEventSink(OnMetadata);
            }
            // The backup session has its own response handler, so its connection results never
            // touch the media flag or the timer.
            if (_backupSession == null)
            {//백업전용 미디어 세션 생성
                _backupSession = new StorageMediaSession(address, mediaPort, mediaSSLPort, useSsl);
                _backupSession.Response += new MediaSession.DeviceEventSink(OnResponseFromBackupSession);
                _backupSession.Video += new MediaSession.MediaEventSink(OnVideo);
                _backupSession.Audio += new MediaSession.MediaEventSink(OnAudio);
                _backupSession.Metadata += new MediaSession.MediaEventSink(OnMetadata);
            }

            if (timer == null)
            {
                timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer));
            }
        }

        /// <summary>
        /// Starts only the control-session handshake; the media sessions connect later from the
        /// MediaInfo_OK response. A caller should therefore wait for responses instead of reading
        /// IsConnected right after this returns. The flags are cleared first so that the previous
        /// connection's state does not count.
        /// </summary>
        public  override void Connect(String address, int controlPort, int controlSSLPort, int mediaPort, int mediaSSLPort, DataManMS.Structs.VNP_SSL_CONFIG sslInfo, String userID, String password)
        {
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;
            _mediaPort = mediaPort;
            _mediaSSLPort = mediaSSLPort;
            _sslInfo = sslInfo;

            _controlSession.Address = address;
            _controlSession.SetPort(controlPort);
            _controlSession.SetSSLPort(controlSSLPort);
            // Any use_ssl value other than 1 means a plain connection.
            _controlSession.UseSSL = sslInfo.use_ssl==1?true:false;
            _controlSession.UserID = userID;
            _controlSession.Password = password;
            _controlSession.RequestConnect(sslInfo);
        }

        /// <summary>
        /// The flags are cleared before the sessions are asked to close, so IsConnected turns false
        /// at once, before any Disconnect_OK arrives. OnTimer also calls this.
        /// </summary>
        public  override void Disconnect()
        {
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;

            if (_controlSession != null)
                _controlSession.RequestDisconnect();

            if (_mediaSession != null)
                _mediaSession.Disconnect();

            if (_backupSession != null)
                _backupSession.Disconnect();
        }

        /// <summary>
        /// True means the request was handed to the control session while connected, not that the
        /// server answered; false means nothing was sent. The other Boolean overloads follow the
        /// same rule, and the void overloads drop the request silently when not connected.
        /// </summary>
        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, seq);
                return true;
            }
            else
                return false;
        }

        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, Byte vnpe_sub_command_id, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, vnpe_sub_command_id, seq);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// This overload returns nothing, so a caller cannot tell whether the request was sent.
        /// </summary>
        public void RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, DataManMS.Enumerations.VNPE_SUB_COMMAND_ID subCmdID, UInt16 seq)
        {
            if (IsConnected)
                _controlSession.RequestXml(cmdID, subCmdID, seq);
        }

        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, Byte[] body, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, body, seq);
                return true;
            }
            else
                return false;
        }

        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, DataManMS.Enumerations.VNPE_SUB_COMMAND_ID subCmdID, Byte[] body, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, subCmdID, body, seq);
                return true;
            }
            else
                return false;
        }

        public void RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, DataManMS.Enumerations.VNPE_SEARCH_SUBCMD subCmdID, Byte[] body, UInt16 seq)
        {
            if (IsConnected)
                _controlSession.RequestXml(cmdID, subCmdID, body, seq);
        }

        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, Byte[] body, Byte[] data, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, body, data, seq);
                return true;
            }
            else
                return false;
        }

        public Boolean RequestXml(DataManMS.Enumerations.VNPE_COMMAND_ID cmdID, DataManMS.Enumerations.VNPE_SUB_COMMAND_ID subCmdID, Byte[] body, Byte[] data, UInt16 seq)
        {
            if (IsConnected)
            {
                _controlSession.RequestXml(cmdID, subCmdID, body, data, seq);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A media-info change event updates Timezone and Daylight before the event reaches the
        /// base handler, so listeners already see the new values.
        /// </summary>
        public override void OnEvent(DataManMS.EventArgs.DeviceEventArgs e)
        {
            if (e.EventCode == Enumerations.EventCode.MediaInfoChangeEvent)
            {
                DataManMS.Structs.VNP_MEDIA_INFO mi = e.Data as DataManMS.Structs.VNP_MEDIA_INFO;
                Timezone = mi.timezone;
                Daylight = mi.is_daylight;
            }

            base.OnEvent(e);
        }

        /// <summary>
        /// Every case ends by forwarding the event to OnResponse; some cases first update a flag or
        /// start the media sessions.
        /// </summary>
        private void OnResponseFromControlSession(DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case DataManMS.Enumerations.ResponseCode.Connect_OK:
                case DataManMS.Enumerations.ResponseCode.Authenticate_OK:
                    IsConnectedControlSession = true;
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.Connect_Failed:
                case DataManMS.Enumerations.ResponseCode.Authenticate_Failed:
                case DataManMS.Enumerations.ResponseCode.Disconnect_OK:
                    IsConnectedControlSession = false;
                    OnResponse(e);
                    break;

                // The server's media info decides how the primary media session connects. Protocol
                // 1 uses TCP with the saved SSL setting, while 2 and 3 use the plain media port
                // without SSL. Any other value leaves the primary session unconnected.
                case DataManMS.Enumerations.ResponseCode.MediaInfo_OK:
                    DataManMS.Structs.VNP_MEDIA_INFO mi = e.Data as DataManMS.Structs.VNP_MEDIA_INFO;
                    Timezone = mi.timezone;
                    Daylight = mi.is_daylight;
                    if (mi.protocol == 1)	// TCP 모드. _mediaProtocol 은 사용자가 선호하는 도메인 설정값이 아님. 서버에 요청할 프로토콜 값.
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.SetPort(_mediaPort);
                        _mediaSession.SetSSLPort(_mediaSSLPort);
                        _mediaSession.UseSSL = _sslInfo.use_ssl == 1?true:false;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mi.protocol;
                        _mediaProtocol = mi.protocol;
                        _mediaSession.MediaType = (Byte)DataManMS.Enumerations.MediaType.PRIMARY;
                        _mediaSession.Connect(_sslInfo);
                    }
                    else if (mi.protocol == 2)		// UDP 모드
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.SetPort(_mediaPort);
                        _mediaSession.UseSSL = false;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mi.protocol;	//logical = 2
                        _mediaProtocol = mi.protocol;		//logical = 2
                        _mediaSession.MediaType = (Byte)DataManMS.Enumerations.MediaType.PRIMARY;
                        _mediaSession.Connect(_sslInfo);
                    }
                    else if (mi.protocol == 3)		// 멀티캐스트 모드. 일단 UDP와 동일하게 처리
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.SetPort(_mediaPort);
                        _mediaSession.UseSSL = false;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mi.protocol;
                        _mediaProtocol = mi.protocol;
                        _mediaSession.MediaType = (Byte)DataManMS.Enumerations.MediaType.PRIMARY;
                        _mediaSession.Connect(_sslInfo);

						// 멀티캐스트 신청시 수신이 되지 않을 경우 유니캐스트로 자동 전환
						if (_multicastPort > 0)
						{
							// If StartMulticast returns false, the control session's live protocol
							// is switched to 2, the same as when no multicast port is configured.
							if (!_mediaSession.StartMulticast(_multicastPort))
							{
								_controlSession.LiveMediaProtocol = 2;	// 유니캐스트로 전환
							}
						}
						else
						{
							_controlSession.LiveMediaProtocol = 2;	// 유니캐스트로 전환
						}
                    }

                    // The backup session is always reconnected over TCP, as protocol 1 with the
                    // BACKUP media type, whatever the primary session uses; any earlier backup
                    // connection is closed first.
                    if (_backupSession != null)
                    {
                        if (_backupSession.IsConnect)
                            _backupSession.Disconnect();

                        _mediaSession.SetPort(_mediaPort);
                        _mediaSession.SetSSLPort(_mediaSSLPort);
                        _mediaSession.UseSSL = _sslInfo.use_ssl == 1?true:false;
                        _backupSession.SetPort(_mediaPort);
                        _backupSession.SetSSLPort(_mediaSSLPort);
                        _backupSession.UseSSL = _sslInfo.use_ssl == 1?true:false;
                        _backupSession.Address = _controlSession.Address;
                        _backupSession.SessionID = _controlSession.SessionID;
                        _backupSession.MediaProtocol = 1;
                        _backupSession.MediaType = (Byte)DataManMS.Enumerations.MediaType.BACKUP;
                        _backupSession.Connect(_sslInfo);
                    }

                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.MediaOpen_OK:
                    {
                        DataManMS.InterfaceParams.MediaItem item = e.Data as DataManMS.InterfaceParams.MediaItem;
                        // A nonzero multicast media ID means the stream arrives by multicast, so
                        // the primary session joins the group here on open and leaves it in
                        // MediaClose_OK on close.
                        if (item._multicastMediaID != 0)
                        {
                            _mediaSession.JoinMulticastGroup(new System.Net.IPAddress(item._multicastAddress));
                        }
                        OnResponse(e);
                        break;
                    }

                case DataManMS.Enumerations.ResponseCode.MediaOpen_Failed:
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.MediaClose_OK:
                    {
                        DataManMS.InterfaceParams.MediaItem item = e.Data as DataManMS.InterfaceParams.MediaItem;
                        if (item._multicastMediaID != 0)
                        {
                            _mediaSession.DropMulticastGroup(new System.Net.IPAddress(item._multicastAddress));
                        }
                        OnResponse(e);
                        break;
                    }

                case DataManMS.Enumerations.ResponseCode.MediaClose_Failed:
                    OnResponse(e);
                    break;

                // The daylight flag is taken from the search response itself.
                case DataManMS.Enumerations.ResponseCode.TimeSearch_OK:
                    Daylight = e.Daylight;
                    OnResponse(e);
                    break;
				case DataManMS.Enumerations.ResponseCode.Get_IV_Rule_OK:
					OnResponse(e);
					break;

				default:
                    OnResponse(e);
                    break;
            }
        }

        /// <summary>
        /// Only the listed codes are handled here; Authenticate_OK and any unlisted code are not
        /// forwarded to OnResponse.
        /// </summary>
        private void OnResponseFromMediaSession(DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case DataManMS.Enumerations.ResponseCode.Connect_OK:
                    // Arms a single 15-second check; MediaLink_OK must arrive before it fires, or
                    // OnTimer disconnects the server.
                    timer.Change(15000,System.Threading.Timeout.Infinite);
                    break;

                case DataManMS.Enumerations.ResponseCode.Connect_Failed:
                case DataManMS.Enumerations.ResponseCode.Authenticate_Failed:
                case DataManMS.Enumerations.ResponseCode.Disconnect_OK:
                    // Cancels the pending check so that a failed or closed link does not trigger a
                    // second Disconnect.
                    timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    IsConnectedMediaSession = false;
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.MediaLink_OK:
                    IsConnectedMediaSession = true;
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.Authenticate_OK:
                    break;
            }
        }

        /// <summary>
        /// Only failures and Disconnect_OK are forwarded; a successful backup connection changes no
        /// flag and does not affect IsConnected.
        /// </summary>
        private void OnResponseFromBackupSession(DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case DataManMS.Enumerations.ResponseCode.Connect_Failed:
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.Authenticate_OK:
                    break;

                case DataManMS.Enumerations.ResponseCode.Authenticate_Failed:
                    OnResponse(e);
                    break;

                case DataManMS.Enumerations.ResponseCode.Disconnect_OK:
                    OnResponse(e);
                    break;
            }
        }

        public void BeginReceiveSearchBackup()
        {
            if (_backupSession != null)
                _backupSession.BeginReceiveSearchBackup();
        }

        /// <summary>
        /// Frames go out on the primary media session, and IsConnected is not checked first.
        /// </summary>
        public void SendAudioFrame(Byte[] oid, Byte[] frame)
        {
            _mediaSession.SendAudioFrame(oid, frame);
        }

        public void SendAudioFrameBroadcast(UInt32[] micIdx, Byte[] frame)
        {
            _mediaSession.SendAudioFrameBroadcast(micIdx, frame);
        }

        public void SendMetaFrame(Byte[] oid, Byte[] frame)
        {
            _mediaSession.SendMetaFrame(oid, frame);
        }


		/// <summary>
		/// The tick values come from the control session only, so media traffic does not refresh
		/// them.
		/// </summary>
		public UInt32 GetLastRecvTick()
		{
			UInt32 dwTick = _controlSession.GetLastRecvTick();

			return dwTick;
		}

		public UInt32 GetLastSentTick()
		{
			UInt32 dwTick = _controlSession.GetLastSentTick();

			return dwTick;
		}
    }
}
