/*
 * Combines a control session with a live media session and a backup media session, and passes
 * their results to the Server base. Connect starts only the control session. Its MediaInfo_OK
 * reply sets the clock fields, then configures and connects the live session for the announced
 * protocol, and connects the backup session over TCP with MediaType 4. The live session's
 * Connect_OK arms a 15-second one-shot timer; if MediaLink_OK has not arrived by then, everything
 * is disconnected. IsConnected gates every RequestXml and requires the control and live sessions
 * to be up by socket and by flag.
 */
using System;
using System.Threading;
using System.Net;
using DataMan.Structs;
using DataMan.Enumerations;
using DataMan.EventArgs;
using DataMan.Diagnostics;


namespace DataMan
{
    internal sealed class StorageServer : Server
    {
        private StorageControlSession _controlSession;
        private StorageMediaSession _mediaSession;
        private StorageMediaSession _backupSession;

        /// <summary>
        /// These flags are set from session responses, and IsConnected checks them against the
        /// sessions' socket state. Connect and Disconnect clear all three first.
        /// </summary>
        private bool IsConnectedControlSession { get; set; }
        private bool IsConnectedMediaSession { get; set; }
        private bool IsConnectedBackupSession { get; set; }

        public string Address
        {
            get
            {
                return _controlSession.Address;
            }
        }
        public int ControlPort
        {
            get
            {
                return _controlSession.Port;
            }
        }
        public int MediaPort
        {
            get
            {
                return _mediaPort;
            }
        }
        public int MulticastPort
        {
            get
            {
                return _multicastPort;
            }
        }
        /// <summary>
        /// The media port is replaced by Connect and copied to both media sessions at MediaInfo_OK.
        /// The multicast port keeps its constructor value; a value of 0 or below makes protocol 3
        /// fall back to protocol 2.
        /// </summary>
        public int _mediaPort;
        public int _multicastPort;
        /// <summary>
        /// Set only when media info announces protocol 1, 2 or 3.
        /// </summary>
        public byte _mediaProtocol;

        public byte MediaProtocol
        {
            get
            {
                return _mediaProtocol;
            }
        }

        public override string UserID
        {
            get
            {
                return _controlSession.UserID;
            }

            set
            {
                _controlSession.UserID = value;
            }
        }
        public override string Password
        {
            get
            {
                return _controlSession.Password;
            }

            set
            {
                _controlSession.Password = value;
            }
        }
        /// <summary>
        /// Logs an error line whenever a socket state and its flag disagree, and returns true only
        /// when all four values are true. A connected control session with no confirmed media link
        /// therefore reads as disconnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool controlSessionConnectState = _controlSession.IsConnected;
                bool mediaSessionConnectState = _mediaSession.IsConnected;

                bool storageControlSessionConnectState = IsConnectedControlSession;
                bool storageMediaSessionConnectState = IsConnectedMediaSession;

                if (controlSessionConnectState != storageControlSessionConnectState)
                {
                    NiwDebug.WriteLine(String.Format(
                            "[ERROR] StorageServer : Control Session Connection Status Conflict, CtrlSess[{0}] StrgSvrCtrl[{1}]",
                                controlSessionConnectState, storageControlSessionConnectState));
                }
                if (mediaSessionConnectState != storageMediaSessionConnectState)
                {
                    NiwDebug.WriteLine(String.Format(
                            "[ERROR] StorageServer : Media Session Connection Status Conflict, MedSess[{0}] StrgSvrMed[{1}]",
                                mediaSessionConnectState, storageMediaSessionConnectState));
                }

                if (controlSessionConnectState && storageControlSessionConnectState
                    && mediaSessionConnectState && storageMediaSessionConnectState)
                {
                    return true;
                }
                return false;
            }
        }

        public uint ControlSessionID
        {
            get
            {
                if (_controlSession == null) return 0;
                return _controlSession.SessionID;
            }
        }
        public byte LiveMediaProtocol
        {
            get
            {
                if (_controlSession == null) return 0;
                return _controlSession.LiveMediaProtocol;
            }
        }
        public byte SearchMediaProtocol
        {
            get
            {
                if (_controlSession == null) return 0;
                return _controlSession.SearchMediaProtocol;
            }
        }

        /// <summary>
        /// Watchdog for the live media link: it is created with no due time, armed by the live
        /// session's Connect_OK, and stopped on its failures or disconnect.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Fires once, 15 seconds after the live session connected. If MediaLink_OK has not set the
        /// flag by then, the whole server connection is torn down; after a successful link the tick
        /// does nothing.
        /// </summary>
        private void OnTimer(object sender)
        {
            if (!IsConnectedMediaSession)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// All three sessions get the same address, and both media sessions start on the media
        /// port. Both media sessions share the OnVideo and OnAudio handlers, so live and backup
        /// frames reach listeners the same way. Constructing each media session reschedules the
        /// shared statistics timer.
        /// </summary>
        public StorageServer(uint serverID, string address, int controlPort, int mediaPort, int multicastPort,
                    string userID, string password, VNPE_MODE clientMode, int allowReconnect)
            : base(serverID)
        {
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;

            _mediaPort = mediaPort;
            _multicastPort = multicastPort;

            if (_controlSession == null)
            {
                _controlSession = new StorageControlSession(address, controlPort, userID, password, clientMode);
                _controlSession.Event += OnEvent;
                _controlSession.Response += OnResponseFromControlSession;
            }

            if (_mediaSession == null)
            {
                _mediaSession = new StorageMediaSession(address, mediaPort);
                _mediaSession.Response += OnResponseFromMediaSession;
                _mediaSession.Video += OnVideo;
                _mediaSession.Audio += OnAudio;
            }

            if (_backupSession == null)
            {
                _backupSession = new StorageMediaSession(address, mediaPort);
                _backupSession.Response += OnResponseFromBackupSession;
                _backupSession.Video += OnVideo;
                _backupSession.Audio += OnAudio;
            }

            if (timer == null)
            {
                timer = new Timer(OnTimer);
            }
        }

        /// <summary>
        /// Only the control session is contacted here. The media sessions are addressed and
        /// connected later from the MediaInfo_OK reply, using the control session's address and
        /// session ID.
        /// </summary>
        public override void Connect(string address, int controlPort, int mediaPort, string userID, string password)
        {
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;
            _mediaPort = mediaPort;

            _controlSession.Address = address;
            _controlSession.Port = controlPort;
            _controlSession.UserID = userID;
            _controlSession.Password = password;

            _controlSession.RequestConnect();
        }

        /// <summary>
        /// Flags are cleared before the sessions are asked to close, so IsConnected reads false at
        /// once. Disconnecting either media session also disposes the statistics timer shared by
        /// all media sessions.
        /// </summary>
        public override void Disconnect()
        {
            IsConnectedControlSession = false;
            IsConnectedMediaSession = false;
            IsConnectedBackupSession = false;

            if (_controlSession != null) _controlSession.RequestDisconnect();
            if (_mediaSession != null) _mediaSession.Disconnect();
            if (_backupSession != null) _backupSession.Disconnect();
        }

        /// <summary>
        /// Each overload forwards to the control session only while IsConnected holds; otherwise
        /// the request is dropped without notice.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte vnpe_sub_command_id, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, vnpe_sub_command_id, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, subCmdID, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, body, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, subCmdID, body, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SEARCH_SUBCMD subCmdID, byte[] body, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, subCmdID, body, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, byte[] data, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, body, data, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq) { if (IsConnected) _controlSession.RequestXml(cmdID, subCmdID, body, data, seq); }

        public void BeginReceiveSearchBackup()
        {
            if (_backupSession != null)
            {
                _backupSession.BeginReceiveSearchBackup();
            }
        }

        /// <summary>
        /// Audio always goes out on the live session, never the backup one.
        /// </summary>
        public void SendAudioFrame(byte[] oid, byte[] frame)
        {
            _mediaSession.SendAudioFrame(oid, frame);
        }

        #region Callback

        /// <summary>
        /// Media info change events refresh Timezone and Daylight before the base class sees the
        /// event.
        /// </summary>
        public override void OnEvent(DeviceEventArgs e)
        {
            EventCode eventCode = e.EventCode;
            if (eventCode == EventCode.MediaInfoChangeEvent)
            {
                VNP_MEDIA_INFO mediaInfo = e.Data as VNP_MEDIA_INFO;
                Timezone = mediaInfo.timezone;
                Daylight = mediaInfo.is_daylight;
            }

            base.OnEvent(e);
        }

        /// <summary>
        /// Tracks the control session's state and drives media session setup; every case forwards
        /// the response to the base class.
        /// </summary>
        private void OnResponseFromControlSession(DeviceEventArgs e)
        {
            ResponseCode responseCode = e.ResponseCode;
            switch (responseCode)
            {
                case ResponseCode.Connect_OK:
                case ResponseCode.Authenticate_OK:
                    IsConnectedControlSession = true;
                    base.OnResponse(e);
                    break;
                case ResponseCode.Connect_Failed:
                case ResponseCode.Authenticate_Failed:
                case ResponseCode.Disconnect_OK:
                    IsConnectedControlSession = false;
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaInfo_OK:
                    // The clock fields are updated before any media session is touched. Protocols
                    // 1 and 2 only connect. Protocol 3 connects and then opens the multicast port,
                    // and if the port is not positive or StartMulticast fails, LiveMediaProtocol
                    // is set to 2. Any other protocol leaves the live session unconnected, but the
                    // backup session is still set up.
                    VNP_MEDIA_INFO mediaInfo = e.Data as VNP_MEDIA_INFO;
                    Timezone = mediaInfo.timezone;
                    Daylight = mediaInfo.is_daylight;

                    if (mediaInfo.protocol == 1)
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.Port = _mediaPort;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mediaInfo.protocol;
                        _mediaProtocol = mediaInfo.protocol;
                        _mediaSession.MediaType = (byte)VNP_MREQ_MTYPE.MTYPE_LIVE;

                        _mediaSession.Connect();
                    }
                    else if (mediaInfo.protocol == 2)
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.Port = _mediaPort;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mediaInfo.protocol;
                        _mediaProtocol = mediaInfo.protocol;
                        _mediaSession.MediaType = (byte)VNP_MREQ_MTYPE.MTYPE_LIVE;

                        _mediaSession.Connect();
                    }
                    else if (mediaInfo.protocol == 3)
                    {
                        _mediaSession.Address = _controlSession.Address;
                        _mediaSession.Port = _mediaPort;
                        _mediaSession.SessionID = _controlSession.SessionID;
                        _mediaSession.MediaProtocol = mediaInfo.protocol;
                        _mediaProtocol = mediaInfo.protocol;
                        _mediaSession.MediaType = (byte)VNP_MREQ_MTYPE.MTYPE_LIVE;

                        _mediaSession.Connect();
                        if (_multicastPort > 0)
                        {
                            if (!_mediaSession.StartMulticast(_multicastPort))
                            {
                                _controlSession.LiveMediaProtocol = 2;
                            }
                        }
                        else
                        {
                            _controlSession.LiveMediaProtocol = 2;
                        }
                    }
                    // The backup session is rebuilt each time: it is disconnected if connected,
                    // pointed at the same address, port and session ID, and connected over TCP
                    // with MediaType 4. That is the value StorageMediaSession.OnVideo uses for
                    // receive-search throttling.
                    if (_backupSession != null)
                    {
                        if (_backupSession.IsConnect)
                        {
                            _backupSession.Disconnect();
                        }

                        _backupSession.Address = _controlSession.Address;
                        _backupSession.Port = _mediaPort;
                        _backupSession.SessionID = _controlSession.SessionID;
                        _backupSession.MediaProtocol = 1;
                        _backupSession.MediaType = 4;
                        _backupSession.Connect();
                    }
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaOpen_OK:
                    InterfaceParams.MediaItem mediaItemOpen = e.Data as InterfaceParams.MediaItem;
                    // A nonzero _multicastMediaID marks a multicast stream, so the live session
                    // joins its group; MediaClose_OK below leaves it the same way.
                    if (mediaItemOpen._multicastMediaID != 0)
                    {
                        _mediaSession.JoinMulticastGroup(new IPAddress(mediaItemOpen._multicastAddress));
                    }
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaOpen_Failed:
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaClose_OK:
                    InterfaceParams.MediaItem mediaItemClose = e.Data as InterfaceParams.MediaItem;
                    if (mediaItemClose._multicastMediaID != 0)
                    {
                        _mediaSession.DropMulticastGroup(new IPAddress(mediaItemClose._multicastAddress));
                    }
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaClose_Failed:
                    base.OnResponse(e);
                    break;
                // Time search replies carry their own daylight flag, which replaces the stored
                // one.
                case ResponseCode.TimeSearch_OK:
                    Daylight = e.Daylight;
                    base.OnResponse(e);
                    break;
                case ResponseCode.Get_IV_Rule_OK:
                    base.OnResponse(e);
                    break;
                default:
                    base.OnResponse(e);
                    break;
            }
        }

        /// <summary>
        /// Connect_OK and Authenticate_OK are not forwarded, so listeners learn about the live
        /// session only through MediaLink_OK or a failure. Connect_OK arms the watchdog with a
        /// 15000 ms due time and no period. Failures and disconnect stop the watchdog and clear the
        /// flag; other codes are ignored.
        /// </summary>
        private void OnResponseFromMediaSession(DeviceEventArgs e)
        {
            ResponseCode responseCode = e.ResponseCode;
            switch (responseCode)
            {
                case ResponseCode.Connect_OK:
                    timer.Change(15000, -1);
                    break;
                case ResponseCode.Connect_Failed:
                case ResponseCode.Authenticate_Failed:
                case ResponseCode.Disconnect_OK:
                    timer.Change(-1, -1);
                    IsConnectedMediaSession = false;
                    base.OnResponse(e);
                    break;
                case ResponseCode.MediaLink_OK:
                    IsConnectedMediaSession = true;
                    base.OnResponse(e);
                    break;
                case ResponseCode.Authenticate_OK:
                    break;
            }
        }

        /// <summary>
        /// Only failures and disconnects of the backup session reach the base class. Other results,
        /// MediaLink_OK included, are not forwarded and set no flag.
        /// </summary>
        private void OnResponseFromBackupSession(DeviceEventArgs e)
        {
            ResponseCode responseCode = e.ResponseCode;
            switch (responseCode)
            {
                case ResponseCode.Connect_Failed:
                case ResponseCode.Authenticate_Failed:
                case ResponseCode.Disconnect_OK:
                    base.OnResponse(e);
                    break;
                case ResponseCode.Authenticate_OK:
                    break;
            }
        }
        /// <summary>
        /// Both tick values are read from the control session, not from either media session.
        /// </summary>
        public uint GetLastRecvTick()
        {
            return _controlSession.GetLastRecvTick();
        }
        public uint GetLastSentTick()
        {
            return _controlSession.GetLastSentTick();
        }

        #endregion //Callback
    }
}
