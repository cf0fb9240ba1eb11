// Control session to the storage (recording) server named in the master's object list: TCP connect,
// login, heartbeat, the media info the server pushes after the login, and the requests of the storage
// server (media open/close, search, PTZ and preset, recording) with their result parsing.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DataMan.Diagnostics;
using DataMan.Enumerations;
using DataMan.EventArgs;
using DataMan.Information;
using DataMan.InterfaceParams;
using DataMan.Network;
using DataMan.Structs;
using DataMan.Utility;

namespace DataMan
{
    /// <summary>
    /// Session to the storage server, built on ControlSession. The order of steps is
    /// RequestConnect, then OnConnect, then Authenticate, then the login reply in OnResponse and
    /// OnResultToAuthenticate, which starts the timer. After that come the media info events and
    /// the caller's requests. Every reply that is reported reaches listeners through FireResponse
    /// as a DeviceEventArgs carrying the caller's sequence number.
    /// </summary>
    internal sealed class StorageControlSession : ControlSession
    {
        /// <summary>
        /// Sent as the "mode" attribute of every login. It is narrowed to a byte first, so an enum
        /// value above 255 would wrap.
        /// </summary>
        private readonly VNPE_MODE _clientMode;
        /// <summary>
        /// Cleared by each successful login and set by the first EVENT_MEDIA_INFO after it. It
        /// decides whether a media info is reported as the MediaInfo_OK response or as a
        /// MediaInfoChangeEvent.
        /// </summary>
        private bool _mediaInfoReceived;

        /// <summary>
        /// Read-only view of the base class's IsConnect flag.
        /// </summary>
        public bool IsConnected { get { return IsConnect; } }

        /// <summary>
        /// Live transport (1 TCP, 2 UDP, 3 multicast) from the media info; the storage server lowers it to
        /// UDP when multicast cannot start.
        /// </summary>
        public byte LiveMediaProtocol { get; set; }

        /// <summary>
        /// Search and backup media always come over TCP.
        /// </summary>
        public byte SearchMediaProtocol { get { return 1; } }

        /// <summary>
        /// Each session owns its own TCPConnection. All four handlers are subscribed before any
        /// Connect call, so no callback can arrive unhandled. Nothing goes on the wire until
        /// RequestConnect.
        /// </summary>
        public StorageControlSession(string address, int port, string userID, string password, VNPE_MODE clientMode)
            : base(address, port, userID, password)
        {
            _clientMode = clientMode;
            _socketConnection = new TCPConnection();
            _socketConnection.Connect_Callback += OnConnect;
            _socketConnection.Disconnect_Callback += OnDisconnect;
            _socketConnection.Response_Callback += OnResponse;
            _socketConnection.Event_Callback += OnEvent;
        }

        #region Requests

        public void RequestConnect()
        {
            string address = Address;
            if (Uri.CheckHostName(address) == UriHostNameType.Dns)
            {
                foreach (IPAddress ip in Dns.GetHostEntry(address).AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        address = ip.ToString();
                        break;
                    }
                }
            }
            // The outcome is not returned here; it arrives later through OnConnect.
            _socketConnection.Connect(address, Port);
        }

        /// <summary>
        /// Sends the logout, then closes the link without reporting it.
        /// </summary>
        public void RequestDisconnect()
        {
            // The logout header has no body, so its length stays 0. It carries the session id that
            // the login reply assigned.
            if (IsConnect)
                _socketConnection.BeginSend(new VNP_CMD_HEADER { command = (byte)VNPE_COMMAND_ID.CMD_LOGOUT, session = SessionID, reserved2 = 1 });
            _socketConnection.Disconnect();
            // Pairs with the SetTimer call of a successful login.
            KillTimer();
        }

        /// <summary>
        /// Called only from OnConnect after Connect_OK. The request goes out with sub-command 0 and
        /// sequence 0, before any session id has been assigned. OnResultToAuthenticate receives the
        /// reply.
        /// </summary>
        private void Authenticate()
        {
            XMLHelper xmlHelper = new XMLHelper("REQ_LOGIN");
            xmlHelper.SetAttribute("id", UserID);
            xmlHelper.SetAttribute("password", Password);
            xmlHelper.SetAttribute("ip_addr", Address);
            // The enum is narrowed to a byte and then widened to a short, so the attribute carries
            // a small number.
            xmlHelper.SetAttribute("mode", (short)(byte)_clientMode);
            xmlHelper.SetAttribute("com_majorversion", (short)(byte)DataManInfo.com_majorversion);
            xmlHelper.SetAttribute("com_minorversion", (short)(byte)DataManInfo.com_minorversion);
            Send(VNPE_COMMAND_ID.CMD_LOGIN, 0, xmlHelper.XmlToArray(), null, 0);
        }

        /// <summary>
        /// Every overload funnels into Send, and sub-command enums become their byte value.
        /// Whatever seq the caller passes comes back as DeviceEventArgs.Seq, which pairs a reply
        /// with its request.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, ushort seq) { Send(cmdID, 0, null, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte subCmdID, ushort seq) { Send(cmdID, subCmdID, null, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq) { Send(cmdID, (byte)subCmdID, null, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq) { Send(cmdID, 0, body, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq) { Send(cmdID, (byte)subCmdID, body, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SEARCH_SUBCMD subCmdID, byte[] body, ushort seq) { Send(cmdID, (byte)subCmdID, body, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, byte[] data, ushort seq) { Send(cmdID, 0, body, data, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq) { Send(cmdID, (byte)subCmdID, body, data, seq); }

        /// <summary>
        /// The header length covers the body and the data that follows it.
        /// </summary>
        private void Send(VNPE_COMMAND_ID cmdID, byte subCmdID, byte[] body, byte[] data, ushort seq)
        {
            // Example: a 120-byte XML body plus 4096 data bytes gives length 4216. With no body
            // and no data, the length is 0.
            VNP_CMD_HEADER datagram = new VNP_CMD_HEADER
            {
                command = (byte)cmdID,
                command_sub = subCmdID,
                session = SessionID,
                sequence = seq,
                length = (uint)((body == null ? 0 : body.Length) + (data == null ? 0 : data.Length)),
                reserved2 = 1,
                headerCRC = 1,
            };
            // Every send is stamped, heartbeats included. OnTimer's 5 s check therefore measures
            // this side's silence, not only its idle heartbeats.
            UpdateLastSentTick();
            // Heartbeats are kept out of the debug log because one goes out every few seconds.
            if (cmdID != VNPE_COMMAND_ID.CMD_HEARTBEAT)
                NiwDebug.WriteLine(string.Format("==1== [{0}:{1}]   Req.SCS : cmd = {2}, sub = {3}, seq = {4}", Address, Port, cmdID, subCmdID, seq));
            // A null body is replaced by an empty array. The data array is passed as given and may
            // be null.
            _socketConnection.BeginSend(datagram, body ?? new byte[0], data);
        }

        /// <summary>
        /// Heartbeat every 5 s of silence from this side; the link is dropped (and reported) after 35 s
        /// without anything from the server.
        /// </summary>
        protected override void OnTimer(object sender)
        {
            // The receive timeout is checked before any heartbeat. Example: last receive at tick
            // 100000 and now 136000 gives a difference of 36000, which is over 35000, so the link
            // is dropped with NetworkError.
            if (Control.GetTickDiff(GetLastRecvTick(), Control.GetTickCount()) > 35000)
            {
                SolralixDebug.WriteLine(string.Format("[ERROR] StorageControlSession OnTimer() : TIMEOUT [{0}:{1}]", Address, Port));
                // The timer is only suspended here, not disposed, because this runs inside its own
                // callback.
                KillTimerAsync();
                _socketConnection.Disconnect(Description.NetworkError);
                return;
            }

            // Example: last send at tick 100000 and now 103000 gives 3000, which is under 5000, so
            // no heartbeat goes out.
            if (Control.GetTickDiff(GetLastSentTick(), Control.GetTickCount()) < 5000)
                return;

            XMLHelper request = new XMLHelper("HEARTBEAT");
            // The current UTC time as time_t seconds, cast to uint.
            request.SetAttribute("heartbeat_time", (uint)Control.ConvertDateTimeToTimeT(DateTime.UtcNow));
            // Each heartbeat takes a fresh sequence number. Its reply is dropped in OnResponse,
            // apart from refreshing the receive tick.
            RequestXml(VNPE_COMMAND_ID.CMD_HEARTBEAT, request.XmlToArray(), Seq.Increment());
        }

        /// <summary>
        /// Change(-1, -1) sets both due time and period to infinite, which stops further callbacks.
        /// A session with no timer set is left alone.
        /// </summary>
        private void KillTimerAsync()
        {
            if (_timer != null)
                _timer.Change(-1, -1);
        }

        #endregion

        #region SocketEventSink

        /// <summary>
        /// The receive tick is stamped here so the 35 s timeout counts from the connect. Listeners
        /// hear the connect result before the login is sent, and the login is sent only on
        /// Connect_OK.
        /// </summary>
        private void OnConnect(StateObject state)
        {
            UpdateLastRecvTick();
            FireResponse(state.EventArgs);
            if (state.EventArgs.ResponseCode == ResponseCode.Connect_OK)
                Authenticate();
        }

        private void OnDisconnect(StateObject state)
        {
            KillTimerAsync();
            FireResponse(state.EventArgs);
        }

        /// <summary>
        /// Any event refreshes the receive tick and so keeps the link alive, even though only media
        /// info is handled.
        /// </summary>
        private void OnEvent(StateObject state)
        {
            UpdateLastRecvTick();
            Packet<VNP_EVT_HEADER> packet = state.Packet as Packet<VNP_EVT_HEADER>;
            if (packet == null || packet.PacketHeader.event_id != (byte)VNPE_EVENT_ID.EVENT_MEDIA_INFO)
                return;

            // The packet stream starts with the event header, so the XML is read from offset
            // Marshal.SizeOf(VNP_EVT_HEADER).
            VNP_MEDIA_INFO mediaInfo = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER))).GetRootXml().XmlToObj<VNP_MEDIA_INFO>();
            // The first media info after the login opens the media links; a later one reports a change.
            if (!_mediaInfoReceived)
            {
                _mediaInfoReceived = true;
                // The live transport is taken only from the first push after a login. Later
                // changes reach listeners as events but do not update this property.
                LiveMediaProtocol = mediaInfo.protocol;
                FireResponse(new DeviceEventArgs { ResponseCode = ResponseCode.MediaInfo_OK, Data = mediaInfo, Timezone = mediaInfo.timezone, Daylight = mediaInfo.is_daylight });
            }
            else
            {
                FireEvent(new DeviceEventArgs { EventCode = EventCode.MediaInfoChangeEvent, Data = mediaInfo, Timezone = mediaInfo.timezone, Daylight = mediaInfo.is_daylight });
            }
        }

        /// <summary>
        /// Every response refreshes the receive tick. Each handled command sets a ResponseCode, and
        /// a case that returns early is never reported or logged.
        /// </summary>
        private void OnResponse(StateObject state)
        {
            UpdateLastRecvTick();
            Packet<VNP_CMD_HEADER> packet = state.Packet as Packet<VNP_CMD_HEADER>;
            if (packet == null)
                return;

            VNP_CMD_HEADER header = packet.PacketHeader;
            bool ok = header.rescode == (uint)VNPE_RESPONSE_CODE.RES_OK;
            // The XML body follows the command header. The cases below guard against a null root,
            // since a reply may carry no XML.
            XMLHelper body = new XMLHelper(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER))).GetRootXml();
            DeviceEventArgs args = new DeviceEventArgs { Seq = header.sequence, Command = header.command, SubCommand = header.command_sub };

            switch ((VNPE_COMMAND_ID)header.command)
            {
                // Heartbeat and logout replies only refresh the receive tick.
                case VNPE_COMMAND_ID.CMD_HEARTBEAT:
                case VNPE_COMMAND_ID.CMD_LOGOUT:
                    return;

                // The login is handled apart because it sets the session id and fires its own
                // response.
                case VNPE_COMMAND_ID.CMD_LOGIN:
                    OnResultToAuthenticate(header, args);
                    return;

                case VNPE_COMMAND_ID.CMD_MEDIA_REQUEST:
                    {
                        // With no body, a MediaItem with default fields is still reported.
                        MediaItem item = new MediaItem();
                        if (body != null)
                        {
                            item._mediaID = body.GetAttribute("media_session_id").ToUInt32();
                            item._cameraID = body.GetAttribute("uid").ToUInt32();
                            item._mediaType = body.GetAttribute("mtype").ToInt32();
                            item._multicastMediaID = body.GetAttribute("multicast_media_id").ToUInt32();
                            string group = body.GetAttribute("multicast_address");
                            if (group.Length > 0)
                                item._multicastAddress = BitConverter.ToUInt32(IPAddress.Parse(group).GetAddressBytes(), 0);
                        }
                        // Open or close is decided by the reply's "cmd" attribute, and a reply
                        // with no body counts as an open. Example: cmd equal to MREQ_CMD_STOP with
                        // RES_OK gives MediaClose_OK.
                        bool start = body == null || body.GetAttribute("cmd").ToInt32() != (int)VNPE_MREQ_CMD.MREQ_CMD_STOP;
                        args.ResponseCode = start ? (ok ? ResponseCode.MediaOpen_OK : ResponseCode.MediaOpen_Failed)
                                                  : (ok ? ResponseCode.MediaClose_OK : ResponseCode.MediaClose_Failed);
                        args.Data = item;
                    }
                    break;

                case VNPE_COMMAND_ID.CMD_DATA_SEARCH:
                    {
                        // Data is always a list, and it is empty when there is no body. Only
                        // is_daylight is copied from the reply; the time zone is not.
                        List<VNP_SEARCH_ITEM> items = new List<VNP_SEARCH_ITEM>();
                        if (body != null)
                        {
                            foreach (XMLHelper itemXml in body.GetXmlsByNames("ITEM"))
                                items.Add(itemXml.XmlToObj<VNP_SEARCH_ITEM>());
                            args.Daylight = body.GetAttribute("is_daylight").ToByte();
                        }
                        args.Data = items;
                        // Any sub-command other than calendar or event search is reported as a
                        // time search.
                        switch ((VNPE_SEARCH_SUBCMD)header.command_sub)
                        {
                            case VNPE_SEARCH_SUBCMD.CALENDAR_SEARCH: args.ResponseCode = ok ? ResponseCode.DaySearch_OK : ResponseCode.DaySearch_Failed; break;
                            case VNPE_SEARCH_SUBCMD.EVENT_SEARCH: args.ResponseCode = ok ? ResponseCode.EventSearch_OK : ResponseCode.EventSearch_Failed; break;
                            default: args.ResponseCode = ok ? ResponseCode.TimeSearch_OK : ResponseCode.TimeSearch_Failed; break;
                        }
                    }
                    break;

                case VNPE_COMMAND_ID.CMD_PRESET:
                    // Only a successful reply that holds a PTZ_LIST element becomes a preset list.
                    // Every other preset reply, failures included, is reported as a plain PTZ
                    // result.
                    if (ok && body != null && body.GetXmlByNames("PTZ_LIST") != null)
                    {
                        VNP_PTZ_LIST ptzList = new VNP_PTZ_LIST { uid = body.GetAttribute("uid").ToUInt32() };
                        foreach (XMLHelper presetXml in body.GetXmlsByNames("PRESET"))
                            ptzList.list.Add(presetXml.XmlToObj<VNP_PTZ_UNIT>());
                        args.ResponseCode = ResponseCode.Preset_OK;
                        args.Data = ptzList;
                    }
                    else
                    {
                        args.ResponseCode = ok ? ResponseCode.PTZ_OK : ResponseCode.PTZ_Failed;
                    }
                    break;

                // These PTZ-family commands report only success or failure, with no data.
                case VNPE_COMMAND_ID.CMD_MENU:
                case VNPE_COMMAND_ID.CMD_PTZ:
                case VNPE_COMMAND_ID.CMD_PTZ_PWR:
                case VNPE_COMMAND_ID.CMD_AUTOPAN:
                case VNPE_COMMAND_ID.CMD_SCAN:
                case VNPE_COMMAND_ID.CMD_PATTERN:
                case VNPE_COMMAND_ID.CMD_PTZ_SWING:
                case VNPE_COMMAND_ID.CMD_PTZ_TOUR:
                case VNPE_COMMAND_ID.CMD_PTZ_AUTORUN:
                case VNPE_COMMAND_ID.CMD_PTZ_ZOOM_1x:
                case VNPE_COMMAND_ID.CMD_PTZ_AREA_ZOOM:
                case VNPE_COMMAND_ID.CMD_AREA_ZOOM_ABSOLUTE:
                case VNPE_COMMAND_ID.CMD_PTZ_SET_POS:
                case VNPE_COMMAND_ID.CMD_PTZ_SET_POS_SPEED:
                case VNPE_COMMAND_ID.CMD_PTZ_SET_POS_SPEED_FOCUS:
                    args.ResponseCode = ok ? ResponseCode.PTZ_OK : ResponseCode.PTZ_Failed;
                    break;

                case VNPE_COMMAND_ID.CMD_RECORD:
                    args.ResponseCode = ok ? ResponseCode.Recording_OK : ResponseCode.Recording_Failed;
                    // Data is the boxed uid from the reply, or 0u when there is no body.
                    args.Data = body == null ? 0u : body.GetAttribute("uid").ToUInt32();
                    break;

                case VNPE_COMMAND_ID.CMD_GET_IV_RULE:
                    // A failed reply is not reported at all, so nothing arrives for that sequence
                    // number.
                    if (!ok)
                        return;
                    args.ResponseCode = ResponseCode.Get_IV_Rule_OK;
                    // The root XML helper itself is handed on for the caller to read.
                    args.Data = body;
                    break;

                case VNPE_COMMAND_ID.CMD_SW_UPGRADE:
                    args.ResponseCode = ok ? ResponseCode.FirmwareUpgrade_OK : ResponseCode.FirmwareUpgrade_Failed;
                    break;

                // Replies to commands not listed above are dropped without being reported or
                // logged.
                default:
                    return;
            }

            NiwDebug.WriteLine(string.Format("==3== [{0}:{1}] OnRes.SCS : cmd = {2}, res = {3}, seq = {4}", Address, Port, (VNPE_COMMAND_ID)header.command, header.rescode, header.sequence));
            FireResponse(args);
        }

        /// <summary>
        /// On success, the server's session id is used in every later header. The media flag is
        /// cleared so the next media info counts as the first, and the timer starts. On failure,
        /// listeners are told first and then the logout is sent and the link closed.
        /// </summary>
        private void OnResultToAuthenticate(VNP_CMD_HEADER header, DeviceEventArgs args)
        {
            if (header.rescode == (uint)VNPE_RESPONSE_CODE.RES_OK)
            {
                SessionID = header.session;
                _mediaInfoReceived = false;
                SetTimer();
                args.ResponseCode = ResponseCode.Authenticate_OK;
                FireResponse(args);
            }
            else
            {
                args.ResponseCode = ResponseCode.Authenticate_Failed;
                // Example: RES_LOGIN_INVAILID_PASSWORD gives PasswordInvalid. Any other non-OK
                // code gives UserNotFound.
                args.Description = header.rescode == (uint)VNPE_RESPONSE_CODE.RES_LOGIN_INVAILID_PASSWORD ? Description.PasswordInvalid : Description.UserNotFound;
                FireResponse(args);
                RequestDisconnect();
            }
        }

        #endregion
    }
}
