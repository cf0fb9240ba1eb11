/*
 * Runs one client session with a server over a TCP connection, sending binary command headers with
 * optional XML or raw payloads and turning the server's replies into response events. Connect
 * resolves a host name to an IPv4 address if needed and opens the socket. The connection callbacks
 * drive the rest: a successful connect triggers Authenticate, and each reply goes to OnResponse,
 * which dispatches on the command byte and, for some commands, on the sub-command byte. Every
 * request carries the caller's sequence number and the current SessionID, and each send or receive
 * updates the base class's last-sent or last-received tick.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DataMan.EventArgs;
using DataMan.Diagnostics;
using DataMan.Enumerations;
using DataMan.Information;
using DataMan.Network;
using DataMan.Structs;
using DataMan.Utility;

namespace DataMan
{
    sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// Fixed at construction; its low byte is sent as the "mode" attribute of the login
        /// request.
        /// </summary>
        public VNPE_MODE ClientMode { get; private set; }
        /// <summary>
        /// Returns the live _objList instance rather than a copy, so callers see every later merge
        /// made through UpdateObjectList.
        /// </summary>
        public List<VNP_BASE_UNIT> ObjectList { get { return _objList; } }

        #region [Fields]
        object _thisLock = new object();
        /// <summary>
        /// Cache of server objects; the NTP update branch in OnResponse reads the current NTP entry
        /// from here before merging a new one.
        /// </summary>
        List<VNP_BASE_UNIT> _objList = new List<VNP_BASE_UNIT>();
        List<VideoInfo> _videoInfoList = new List<VideoInfo>();
        Dictionary<uint, List<uint>> authCamera = new Dictionary<uint, List<uint>>();
        #endregion

        #region [Methods] Initialize
        /// <summary>
        /// The socket and its five callbacks are set up only if the base constructor left
        /// _socketConnection null. If a connection already exists, its handlers are not rewired
        /// here.
        /// </summary>
        public MasterControlSession(string address, int port, string userID, string password, VNPE_MODE clientMode)
                : base(address, port, userID, password)
        {
            ClientMode = clientMode;

            if (_socketConnection == null)
            {
                _socketConnection = new TCPConnection();
                // OnConnect starts the login, so it must be hooked before Connect is called, or
                // Authenticate never runs.
                _socketConnection.Connect_Callback += new SocketConnection.SocketEventSink(OnConnect);
                _socketConnection.Disconnect_Callback += new SocketConnection.SocketEventSink(OnDisconnect);
                _socketConnection.Send_Callback += new SocketConnection.SocketEventSink(OnSend);
                _socketConnection.Response_Callback += new SocketConnection.SocketEventSink(OnResponse);
                _socketConnection.Event_Callback += new SocketConnection.SocketEventSink(OnEvent);
            }
        }

        /// <summary>
        /// Must be called after construction so the callbacks are in place; the rest of the session
        /// follows from the Connect_Callback.
        /// </summary>
        public void Connect()
        {
            var sAddress = Address;
            if ((sAddress[0] >= 'A' && sAddress[0] <= 'Z') || (sAddress[0] >= 'a' && sAddress[0] <= 'z'))
            {
                // Dns.GetHostEntry blocks the caller and throws SocketException if the name cannot
                // be resolved.
                var host = Dns.GetHostEntry(sAddress);
                // Takes the first IPv4 entry in resolver order and skips IPv6 results. If no IPv4
                // address is found, sAddress keeps the original name.
                for (int i = 0; i < host.AddressList.Length; ++i)
                {
                    if (host.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        sAddress = host.AddressList[i].ToString();
                        break;
                    }
                }
            }

            _socketConnection.Connect(sAddress, Port);
        }

        /// <summary>
        /// Called from OnConnect once the connection reports Connect_OK. The reply comes back as
        /// CMD_LOGIN and is handled by OnResultToAuthenticate.
        /// </summary>
        public void Authenticate()
        {
            XMLHelper xmlHelper = new XMLHelper("REQ_LOGIN");
            xmlHelper.SetAttribute("id", UserID);
            xmlHelper.SetAttribute("password", Password);
            // Sends the configured Address, which can be a host name, not the IPv4 address Connect
            // resolved.
            xmlHelper.SetAttribute("ip_addr", Address);
            // The double cast keeps only the low byte of the enum value and then widens it, so a
            // mode value of 2 is sent as 2, while any value above 255 would wrap.
            xmlHelper.SetAttribute("mode", (short)(byte)ClientMode);
            xmlHelper.SetAttribute("com_majorversion", (short)(byte)DataManInfo.com_majorversion);
            xmlHelper.SetAttribute("com_minorversion", (short)(byte)DataManInfo.com_minorversion);

            byte[] body = xmlHelper.XmlToArray();

            // Unlike the RequestXml overloads, this header sets no session and leaves sequence at
            // its default, since no session exists before login. It also sets headerCRC to 1,
            // which the other requests leave unset.
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)VNPE_COMMAND_ID.CMD_LOGIN,
                length = (uint)body.Length,
                reserved2 = 1,
                headerCRC = 1,
            };
            // The "==1==" and "==2==" lines bracket BeginSend, so a log with only "==1==" shows
            // the send call itself did not return.
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, (VNPE_COMMAND_ID)datagram.command, datagram.sequence));
            _socketConnection.BeginSend(datagram, body);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, (VNPE_COMMAND_ID)datagram.command, datagram.sequence));
        }

        public void Reconnect()
        {
            // Only drops the socket and passes Description.Exception as the reason. Unlike
            // Disconnect, no logout is sent and the timer is not stopped here.
            _socketConnection.Disconnect(Description.Exception);
        }

        public void Disconnect()
        {
            // The logout names the current SessionID so the server can end that session. No
            // payload is attached.
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)VNPE_COMMAND_ID.CMD_LOGOUT,
                session = SessionID,
                reserved2 = 1,
            };
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, (VNPE_COMMAND_ID)datagram.command, datagram.sequence));
            _socketConnection.BeginSend(datagram);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, (VNPE_COMMAND_ID)datagram.command, datagram.sequence));
            // The socket is closed right after the asynchronous logout send is issued, and
            // KillTimer runs last.
            _socketConnection.Disconnect();
            KillTimer();
        }

        /// <summary>
        /// The header-only request. The caller picks seq; the server echoes it in the reply header,
        /// and handlers such as the NTP and restart branches pass it on as the event's Seq so
        /// callers can match replies to requests.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                session = SessionID,
                sequence = seq,
                reserved2 = 1,
            };

            // The tick is recorded before BeginSend, so it marks when the send was attempted
            // rather than when it finished.
            UpdateLastSentTick();
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
            _socketConnection.BeginSend(datagram);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
        }

        /// <summary>
        /// Same as the header-only form, but also fills command_sub so the server and OnResponse
        /// can route on the sub-command.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                command_sub = (byte)subCmdID,
                session = SessionID,
                sequence = seq,
                reserved2 = 1,
            };

            UpdateLastSentTick();
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
            _socketConnection.BeginSend(datagram);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
        }

        /// <summary>
        /// length counts only the payload, not the header. For example, a 250-byte XML body gives
        /// length 250.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                session = SessionID,
                sequence = seq,
                length = (uint)body.Length,
                reserved2 = 1,
            };

            UpdateLastSentTick();
            // This is the only overload that skips logging for heartbeats, so periodic heartbeats
            // sent through it do not flood the debug output.
            if (cmdID != VNPE_COMMAND_ID.CMD_HEARTBEAT)
                NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
            _socketConnection.BeginSend(datagram, body);
            if (cmdID != VNPE_COMMAND_ID.CMD_HEARTBEAT)
                NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
        }

        /// <summary>
        /// Combines a sub-command with a single payload; length is body.Length.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                command_sub = (byte)subCmdID,
                session = SessionID,
                sequence = seq,
                length = (uint)body.Length,
                reserved2 = 1,
            };

            UpdateLastSentTick();
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
            _socketConnection.BeginSend(datagram, body);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
        }

        /// <summary>
        /// Two payloads are sent back to back after one header. length is their total, so a
        /// 200-byte body plus 4096 bytes of data declares 4296.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                command_sub = (byte)subCmdID,
                session = SessionID,
                sequence = seq,
                length = (uint)(body.Length + data.Length),
                reserved2 = 1,
            };

            UpdateLastSentTick();
            NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
            _socketConnection.BeginSend(datagram, body, data);
            NiwDebug.WriteLine(string.Format("==2== [{0}:{1}]   Req.MCS : cmd = {2}, seq = {3}", Address, Port, cmdID, seq));
        }

        #endregion

        #region [Methods] SocketEventSink
        /// <summary>
        /// The receive tick is refreshed on connect as well as on replies, so the session starts
        /// counting from the moment the socket opens.
        /// </summary>
        void OnConnect(StateObject state)
        {
            UpdateLastRecvTick();

            // Listeners get the connect result before the login is sent. The login goes out only
            // on Connect_OK, so a failed connect produces just this one event.
            FireResponse(state.EventArgs);

            if (state.EventArgs.ResponseCode == ResponseCode.Connect_OK)
                Authenticate();
        }

        void OnDisconnect(StateObject state)
        {
            // The timer is stopped before listeners are notified, so handlers that reconnect from
            // the event start from a stopped timer.
            KillTimer();
            FireResponse(state.EventArgs);
        }

        void OnSend(StateObject state)
        {
            Packet<VNP_CMD_HEADER> response = state.Packet as Packet<VNP_CMD_HEADER>;
            if (response != null)
            {
                VNP_CMD_HEADER commandHeader = response.PacketHeader;
            }
        }

        /// <summary>
        /// Dispatches every packet the connection reports as a reply. Results reach callers through
        /// FireResponse, either here or in the OnResultTo handlers.
        /// </summary>
        void OnResponse(StateObject state)
        {
            Packet<VNP_CMD_HEADER> response = state.Packet as Packet<VNP_CMD_HEADER>;
            // The receive tick is refreshed for every callback, including heartbeats and packets
            // that are not command packets, before the type check.
            UpdateLastRecvTick();

            if (response != null)
            {
                VNP_CMD_HEADER commandHeader = response.PacketHeader;

                // Heartbeat replies end here, so they are neither logged nor dispatched.
                if (commandHeader.command == (byte)VNPE_COMMAND_ID.CMD_HEARTBEAT)
                {
                    return;
                }

                NiwDebug.WriteLine(string.Format("==3== [{0}:{1}] OnRes.MCS : cmd = {2}, sub_cmd = {3}, res = {4}, len = {5}, seq = {6}",
                        Address, Port, (VNPE_COMMAND_ID)commandHeader.command,
                        (VNPE_SUB_COMMAND_ID)commandHeader.command_sub, (VNPE_RESPONSE_CODE)commandHeader.rescode,
                        commandHeader.length, commandHeader.sequence));

                // Commands that are not listed match no case and are dropped without any event.
                // The same happens for unlisted sub-commands inside the nested switches.
                switch ((VNPE_COMMAND_ID)commandHeader.command)
                {
                    // No response value
                    case VNPE_COMMAND_ID.CMD_GET_CAPACITY:  
                    case VNPE_COMMAND_ID.CMD_OBJECT_LIST:
                    case VNPE_COMMAND_ID.CMD_SW_UPGRADE:
                    case VNPE_COMMAND_ID.CMD_SYSTEM_SHUT_DOWN:
                    case VNPE_COMMAND_ID.CMD_SERVICE_RESTART:
                    case VNPE_COMMAND_ID.CMD_HEARTBEAT:
                    case VNPE_COMMAND_ID.CMD_GET_IV_RULE:
                    case VNPE_COMMAND_ID.CMD_PTZ_AREA_ZOOM:
                    case VNPE_COMMAND_ID.CMD_PTZ_ZOOM_1x:
                    case VNPE_COMMAND_ID.CMD_AREA_ZOOM_HISTORY:
                    case VNPE_COMMAND_ID.CMD_PTZ_SWING:
                    case VNPE_COMMAND_ID.CMD_PTZ_TOUR:
                    case VNPE_COMMAND_ID.CMD_PANORAMA_GET:
                    case VNPE_COMMAND_ID.CMD_PANORAMA_CREATE:
                    case VNPE_COMMAND_ID.CMD_AREA_ZOOM_ABSOLUTE:
                    case VNPE_COMMAND_ID.CMD_PTZ_IMAGE_GET:
                    case VNPE_COMMAND_ID.CMD_RET_SETUP_AUTH:
                    case VNPE_COMMAND_ID.CMD_GET_EXTERNAL_CONTROL_INFO:
                    case VNPE_COMMAND_ID.CMD_EXTERNAL_CONTROL:
                    case VNPE_COMMAND_ID.CMD_PTZ_AUTORUN:
                    case VNPE_COMMAND_ID.CMD_PTZ_GET_POS:
                    case VNPE_COMMAND_ID.CMD_PTZ_SET_POS:
                        break;


                    // The login reply; OnResultToAuthenticate is the handler that takes the result
                    // of the request built in Authenticate.
                    case VNPE_COMMAND_ID.CMD_LOGIN:
                        OnResultToAuthenticate(response);
                        break;

                    case VNPE_COMMAND_ID.CMD_LOGOUT:
                        OnResultToDisconnect(response);
                        break;

                    // GET_OBJECT is routed by command_sub. Only the object-list and disk-info
                    // sub-commands have handlers.
                    case VNPE_COMMAND_ID.CMD_GET_OBJECT:
                        {
                            switch ((VNPE_SUB_COMMAND_ID)commandHeader.command_sub)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_OBJECT_LIST:
                                    OnResultToRequestObjectList(response);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_INFO_LIST:
                                    OnResultToRequestDiskInfoList(response);
                                    break;
                            }
                        } break;

                    case VNPE_COMMAND_ID.CMD_AUTO_SCAN:
                        {
                            switch ((VNPE_SUB_COMMAND_ID)commandHeader.command_sub)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_STANDALONE_SERVER:
                                    OnResultToRequestStorageServerAutoScan(response);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE:
                                    OnResultToRequestDeviceAutoScan(response);
                                    break;
                            }
                        } break;

                    // For a standalone server, the IP-install reply is consumed with no event;
                    // only the device sub-command is handed on.
                    case VNPE_COMMAND_ID.CMD_IP_INSTALL:
                        {
                            switch ((VNPE_SUB_COMMAND_ID)commandHeader.command_sub)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_STANDALONE_SERVER:
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE:
                                    OnResultToRequestDeviceIpInstall(response);
                                    break;
                            }
                        } break;

                    case VNPE_COMMAND_ID.CMD_CONFIG_IMPORT:        OnResultToRequestConfigImport(response);         break;
                    case VNPE_COMMAND_ID.CMD_CONFIG_EXPORT:        OnResultToRequestConfigExport(response);         break;
                    case VNPE_COMMAND_ID.CMD_SYSTEM_INIT:          OnResultToRequestSystemInitialization(response); break;
                    case VNPE_COMMAND_ID.CMD_LOG_SEARCH:           OnResultToRequestLogSearch(response);            break;
                    case VNPE_COMMAND_ID.CMD_GET_INTERNET_TIME:    OnResultToRequestInternetTime(response);         break;

                    case VNPE_COMMAND_ID.CMD_ADD_OBJECT:           OnResultToCreateObject(response);                break;
                    case VNPE_COMMAND_ID.CMD_DELETE_OBJECT:        OnResultToDeleteObject(response);                break;
                    // Object updates are routed by command_sub. Schedule and disk-change updates
                    // share one handler, NTP is handled inline, and any other sub-command goes to
                    // the generic OnResultToChangeObject.
                    case VNPE_COMMAND_ID.CMD_UPDATE_OBJECT:
                        {
                            switch ((VNPE_SUB_COMMAND_ID)commandHeader.command_sub)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                                    OnResultToChangeVideoSettings(response);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_SCHEDULE:
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_CHANGED:
                                    OnResultToChangeObject_NoDisk(response);
                                    break;
                                // In this branch, a non-zero rescode skips everything below, so no
                                // event is raised for a failed NTP update.
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_NTP:
                                    // NTP 정보가 변경된 경우 sntp 서버 상태를 전체 저장 시에만 갱신!!
                                    // 단독 NTP 변경 시 아래의 코드에 직접 반영
                                    if (commandHeader.rescode == 0)
                                    {
                                        List<VNP_BASE_UNIT> candidateList = new List<VNP_BASE_UNIT>();
                                        List<VideoInfo> videoInfoItems = new List<VideoInfo>();
                                        // The payload is parsed from just after the header to the
                                        // end of the stream. For a header of H bytes and a stream
                                        // of H + 300 bytes, 300 bytes are parsed starting at
                                        // offset H.
                                        ParseList(ref candidateList, ref videoInfoItems, response.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), response.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

                                        // If the payload parses to no objects, nothing is merged
                                        // and no event fires.
                                        if (candidateList.Count > 0)
                                        {
                                            VNP_NTP nNtp = candidateList[0] as VNP_NTP;
                                            VNP_NTP oNtp = _objList.Find(delegate (VNP_BASE_UNIT obj) { return obj.type == (uint)VNPE_OBJECT_TYPE.OBJECT_SYSTEM_NTP; }) as VNP_NTP;
                                            // server_status is copied from the cached NTP object
                                            // into the incoming one before the merge, so
                                            // UpdateObjectList keeps the status the client already
                                            // holds instead of the value in this reply.
                                            nNtp.server_status = oNtp.server_status;

                                            // Merges the parsed objects and video info into the
                                            // cache, passing the sub-command so the merge knows
                                            // which kind of update this is.
                                            UpdateObjectList(candidateList, videoInfoItems, commandHeader.command_sub);

                                            // Listeners receive the parsed list itself as Data,
                                            // the same instances just merged.
                                            FireResponse(new DeviceEventArgs { Seq = commandHeader.sequence, ResponseCode = commandHeader.rescode == 0 ? ResponseCode.ChangeObject_OK : ResponseCode.ChangeObject_Fail, Data = candidateList });
                                        }
                                    }
                                    break;
                                default:
                                    OnResultToChangeObject(response);
                                    break;
                            }
                        } break;

                    case VNPE_COMMAND_ID.CMD_DDNS_TEST:                         OnResultToTestDDNS(response);                           break;
                    case VNPE_COMMAND_ID.CMD_BACKUP_FTP_TEST:                   OnResultToTestFTPBackup(response);                      break;
                    case VNPE_COMMAND_ID.CMD_BACKUP_CALCULATE:                  OnResultToCalculateManualBackupSize(response);          break;
                    case VNPE_COMMAND_ID.CMD_BACKUP_MANUAL:                     OnResultToRequestManualBackup(response);                break;
                    case VNPE_COMMAND_ID.CMD_BACKUP_CANCEL:                     OnResultToCancelManualBackup(response);                 break;
                    case VNPE_COMMAND_ID.CMD_DELETE_RECORD_DATA:                OnResultToDeleteRecordingFiles(response);               break;
                    case VNPE_COMMAND_ID.CMD_AUTO_DISK_DIST:                    OnResultToRequestAutoDiskDistribution(response);        break;
                    // Connect and reconnect replies share one handler.
                    case VNPE_COMMAND_ID.CMD_DEVICE_CONNECT:                    OnResultToRequestDeviceConnection(response);            break;
                    case VNPE_COMMAND_ID.CMD_DEVICE_RECONNECT:                  OnResultToRequestDeviceConnection(response);            break;
                    case VNPE_COMMAND_ID.CMD_EMAIL_TEST:                        OnResultToTestEmail(response);                          break;
                    case VNPE_COMMAND_ID.CMD_WINDOWS_LOGON:                     OnResultToRequestWindowsLogon(response);                break;
                    case VNPE_COMMAND_ID.CMD_LOG_DELETE:                        OnResultToDeleteLogSearchResults(response);             break;
                    case VNPE_COMMAND_ID.CMD_GET_TIMEZONE_INFO:                 OnResultToGetTimeZoneInformation(response);             break;
                    // Start and stop replies for the NTP service share one handler.
                    case VNPE_COMMAND_ID.CMD_NTP_SERVER_START:
                    case VNPE_COMMAND_ID.CMD_NTP_SERVER_STOP:
                                                                                OnResultNtpService(response);                           break;
                    
                    // The restart reply is handled inline: its payload is copied raw, with no
                    // parsing, and sent out in a single event.
                    case VNPE_COMMAND_ID.CMD_DEVICE_POWER_RESTART:
                        {
                            int headerSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
                            // The usable payload is bounded by both the reported stream length and
                            // the real buffer size, whichever is smaller, minus the header. For
                            // example, if the header were 32 bytes, with a stream length of 40 and
                            // a buffer of 64, available is 8.
                            long available = Math.Min((long)response.PacketStreamLength, (long)response.PacketStream.Length) - headerSize;
                            // A stream shorter than the header would give a negative count, so it
                            // is clamped to zero. That yields an empty array, and Array.Copy
                            // copies nothing.
                            if (available < 0)
                                available = 0;
                            // The declared length is compared as a long so that a large uint
                            // cannot overflow before the minimum is taken. With a declared 20 and
                            // 8 available, 8 bytes are copied.
                            byte[] data = new byte[(int)Math.Min((long)commandHeader.length, available)];
                            Array.Copy(response.PacketStream, headerSize, data, 0, data.Length);

                            // A zero rescode maps to Device_Restart and any other value to
                            // Device_Restart_Fail. Either way, the copied bytes are passed on as
                            // Data.
                            DeviceEventArgs args = new DeviceEventArgs { Seq = commandHeader.sequence, ResponseCode = commandHeader.rescode == 0 ? ResponseCode.Device_Restart : ResponseCode.Device_Restart_Fail, Data = data };
                            FireResponse(args);
                        } break;

                    // The reply to a setup-authority request goes to its own handler.
                    case VNPE_COMMAND_ID.CMD_GET_SETUP_AUTH:
                        OnResultToGetSetupAuth(response);
                        break;

                    // The ABS variant of the setup-authority reply is handled apart from
                    // CMD_GET_SETUP_AUTH.
                    case VNPE_COMMAND_ID.CMD_GET_ABS_SETUP_AUTH:
                        OnResultToGetABSSetupAuth(response);
                        break;
                }
            }
        }

        #endregion

    }
}
