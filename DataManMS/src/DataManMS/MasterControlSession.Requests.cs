/*
 * Holds the control link to the master server and the client-side cache of server objects. The
 * constructor creates a TCP connection and wires its connect, disconnect, response and event
 * callbacks. Connect opens the link, and OnConnect sends the login once Connect_OK arrives. Every
 * RequestXml overload goes through Send, which builds the command header from SessionID and the
 * caller's sequence number. Result handlers parse the XML payload that follows the header and hand
 * successful results to the cache. Each reply raises one DeviceEventArgs that echoes its sequence,
 * command and sub-command. Most cache queries read _objList under _thisLock, the same lock the
 * handlers use when they write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DataManMS.EventArgs;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.Information;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS
{
    /// <summary>
    /// Core of the master control session: the link (plain or TLS), login, logout, the request
    /// senders, the object cache and its queries, and the result handlers of the object commands.
    /// </summary>
    sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// Sent in the login as the "mode" attribute, narrowed to a byte and then widened to short.
        /// </summary>
        public VNPE_MODE ClientMode { get; private set; }
        /// <summary>
        /// Returns the live cache list itself, not a copy, so a caller that enumerates it does so
        /// without _thisLock.
        /// </summary>
        public List<VNP_BASE_UNIT> ObjectList { get { return _objList; } }

        #region [Fields]
        /// <summary>
        /// Guards _objList and _videoInfoList; the add, find and video-info replacement code all
        /// take it.
        /// </summary>
        object _thisLock = new object();
        List<VNP_BASE_UNIT> _objList = new List<VNP_BASE_UNIT>();
        List<VideoInfo> _videoInfoList = new List<VideoInfo>();
        /// <summary>
        /// Authorized camera uids keyed by user-group uid; an entry is dropped when a delete reply
        /// contains that user group.
        /// </summary>
        Dictionary<uint, List<uint>> authCamera = new Dictionary<uint, List<uint>>();
        bool m_bConfigurable = true;
        #endregion

        #region [Methods] Initialize
        public MasterControlSession(string address, int port, int sslPort, string userID, string password, VNPE_MODE clientMode, bool useSsl)
                : base(address, port, sslPort, userID, password, useSsl)
        {
            ClientMode = clientMode;
            // The connection and its four callbacks are set up only when the base constructor left
            // _socketConnection null, so a later Connect reuses the same handlers.
            if (_socketConnection == null)
            {
                _socketConnection = new TCPConnection(1024 * 256);
                _socketConnection.Connect_Callback += new SocketConnection.SocketEventSink(OnConnect);
                _socketConnection.Disconnect_Callback += new SocketConnection.SocketEventSink(OnDisconnect);
                _socketConnection.Response_Callback += new SocketConnection.SocketEventSink(OnResponse);
                _socketConnection.Event_Callback += new SocketConnection.SocketEventSink(OnEvent);
            }
        }

        /// <summary>
        /// Opens the link: TLS to the SSL port (certificate checked against sslInfo.host_name) when
        /// UseSSL is set, plain TCP to the control port otherwise. A host name is resolved to its
        /// first IPv4 address.
        /// </summary>
        public void Connect(VNP_SSL_CONFIG sslInfo)
        {
            string sAddress = Address;
            // A leading ASCII letter marks a host name to resolve; a dotted IPv4 literal starts
            // with a digit and is used unchanged. An IPv6 literal such as "fe80::1" also starts
            // with a letter and goes through DNS.
            if ((sAddress[0] >= 'A' && sAddress[0] <= 'Z') || (sAddress[0] >= 'a' && sAddress[0] <= 'z'))
            {
                IPHostEntry host = Dns.GetHostEntry(sAddress);
                // Only the first IPv4 entry is used; if there is none, sAddress keeps the name and
                // the connect call receives the name.
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        sAddress = ip.ToString();
                        break;
                    }
                }
            }
            // When host_name is empty, the certificate name falls back to Address as configured,
            // that is the name before resolution, not the resolved IP.
            if (UseSSL)
                _socketConnection.ConnectSSL(sAddress, GetConnectPort(), string.IsNullOrEmpty(sslInfo.host_name) ? Address : sslInfo.host_name);
            else
                _socketConnection.Connect(sAddress, GetConnectPort());
        }

        /// <summary>
        /// Builds the login XML from the credentials, the configured Address, the client mode and
        /// the protocol version, and sends it with sequence 0. OnConnect calls this after
        /// Connect_OK.
        /// </summary>
        public void Authenticate()
        {
            XMLHelper xmlHelper = new XMLHelper("REQ_LOGIN");
            xmlHelper.SetAttribute("id", UserID);
            xmlHelper.SetAttribute("password", Password);
            xmlHelper.SetAttribute("ip_addr", Address);
            xmlHelper.SetAttribute("mode", (short)(byte)ClientMode);
            xmlHelper.SetAttribute("com_majorversion", (short)DataManInfo.com_majorversion);
            xmlHelper.SetAttribute("com_minorversion", (short)DataManInfo.com_minorversion);
            // The object ID goes out as hex with no separators: BitConverter gives "0A-1B" and
            // Replace turns it into "0A1B". The attribute is omitted when ObjectID is null.
            if (ObjectID != null)
                xmlHelper.SetAttribute("oid", BitConverter.ToString(ObjectID).Replace("-", ""));
            RequestXml(VNPE_COMMAND_ID.CMD_LOGIN, VNPE_SUB_COMMAND_ID.CMD_SUB_NONE, xmlHelper.XmlToArray(), 0);
        }

        /// <summary>
        /// Sends the logout with its reason, closes the link and stops the heartbeat.
        /// </summary>
        public void Disconnect(VNPE_SUB_COMMAND_ID disconnectType)
        {
            // The logout goes out only while the link reports connected; closing the socket and
            // stopping the timer happen either way.
            if (IsConnect)
                RequestXml(VNPE_COMMAND_ID.CMD_LOGOUT, disconnectType, 0);
            _socketConnection.Disconnect();
            KillTimer();
        }

        /// <summary>
        /// The overloads differ only in which of sub-command, body and trailing data they pass; a
        /// missing sub-command is sent as 0 and missing body or data as null.
        /// </summary>
        public void RequestXml(VNPE_COMMAND_ID cmdID, ushort seq) { Send(cmdID, 0, null, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq) { Send(cmdID, (byte)subCmdID, null, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq) { Send(cmdID, 0, body, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq) { Send(cmdID, (byte)subCmdID, body, null, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq) { Send(cmdID, (byte)subCmdID, body, data, seq); }
        public void RequestXml(VNPE_COMMAND_ID cmdID, byte subCmdID, byte[] body, ushort seq) { Send(cmdID, subCmdID, body, null, seq); }

        /// <summary>
        /// The header length covers the body and the data that follows it.
        /// </summary>
        private void Send(VNPE_COMMAND_ID cmdID, byte subCmdID, byte[] body, byte[] data, ushort seq)
        {
            // length is the body size plus the data size. For example, a 120-byte body with 4000
            // bytes of data gives 4120, and with both null it gives 0.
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
            UpdateLastSentTick();
            // Heartbeats are logged with the first argument 5 and all other commands with 0, so
            // heartbeat traffic can be told apart in the trace.
            NiwDebug.WriteLine(cmdID == VNPE_COMMAND_ID.CMD_HEARTBEAT ? 5 : 0, string.Format("==1== [{0}:{1}]   Req.MCS : cmd = {2}, sub = {3}, seq = {4}", Address, GetConnectPort(), cmdID, subCmdID, seq));
            // A null body is replaced by an empty array here; data is passed on as given, possibly
            // null.
            _socketConnection.BeginSend(datagram, body ?? new byte[0], data);
        }
        #endregion

        #region [Methods] SocketEventSink
        /// <summary>
        /// Listeners see the connect result first; the login follows only on Connect_OK, so any
        /// other result sends nothing further.
        /// </summary>
        void OnConnect(StateObject state)
        {
            UpdateLastRecvTick();
            FireResponse(state.EventArgs);
            if (state.EventArgs.ResponseCode == ResponseCode.Connect_OK)
                Authenticate();
        }

        /// <summary>
        /// Stops the timer before forwarding the disconnect result to listeners.
        /// </summary>
        void OnDisconnect(StateObject state)
        {
            KillTimer();
            FireResponse(state.EventArgs);
        }
        #endregion

        #region [Methods] Parse
        private void ParseList(ref List<VNP_BASE_UNIT> objList, ref List<VideoInfo> videoInfoList, byte[] objStructs, int offset, int size)
        {
            ParseXmlList(ref objList, ref videoInfoList, objStructs, offset, size);
        }

        private void ParseXmlLogList(ref List<VNP_LOG_ITEM> logList, byte[] logStructs, int offset, int size)
        {
            logList.Clear();
            // The copy length is clamped to at most size bytes and to what remains after offset.
            // For example, with a 100-byte stream, offset 40 and size 80, 60 bytes are copied.
            byte[] xmlByteData = new byte[Math.Max(0, Math.Min(size, logStructs.Length - offset))];
            Array.Copy(logStructs, offset, xmlByteData, 0, xmlByteData.Length);
            // The list is cleared first so results never mix with an earlier search; each LOG
            // element becomes one VNP_LOG_ITEM and other elements are ignored.
            foreach (XMLHelper item in new XMLHelper(xmlByteData, 0).GetXmlsByNames("LOG"))
                logList.Add(item.XmlToObj<VNP_LOG_ITEM>());
        }

        /// <summary>
        /// Both media failure codes map to MediaLinkFailed; any other code, including values
        /// outside the enum, maps to Failed.
        /// </summary>
        private static Description VnpResCodeToDescription(VNPE_RESPONSE_CODE code)
        {
            switch (code)
            {
                case VNPE_RESPONSE_CODE.VNPE_OK: return Description.Default;
                case VNPE_RESPONSE_CODE.RES_LOGIN_INVALID_ID: return Description.UserNotFound;
                case VNPE_RESPONSE_CODE.RES_LOGIN_INVALID_PASSWORD: return Description.PasswordInvalid;
                case VNPE_RESPONSE_CODE.RES_NOTCONNECT: return Description.NotConnected;
                case VNPE_RESPONSE_CODE.RES_MEDIA_LINK_FAILED:
                case VNPE_RESPONSE_CODE.RES_MEDIA_NO_SESSION: return Description.MediaLinkFailed;
                default: return Description.Failed;
            }
        }
        #endregion

        #region [Methods] Result handlers of the object commands
        /// <summary>
        /// Parses the objects of the reply; on success merges them into the cache by their event type
        /// and raises ok with them, else raises failed with the reason.
        /// </summary>
        private void OnResultToObjectCommand(Packet<VNP_CMD_HEADER> packet, ResponseCode ok, ResponseCode failed)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
            List<VideoInfo> videoInfoList = new List<VideoInfo>();
            // The payload starts right after the marshalled header, so its length is the stream
            // length minus the header size.
            int headerSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
            // The payload is parsed even when the reply failed, so Data carries whatever objects
            // it held; only the cache update depends on success.
            ParseList(ref objList, ref videoInfoList, packet.PacketStream, headerSize, packet.PacketStreamLength - headerSize);
            bool success = header.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK;
            if (success)
                UpdateObjectList(objList, videoInfoList, header.command_sub);
            FireResponse(new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = success ? ok : failed,
                Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                Data = objList,
                Command = header.command,
                SubCommand = header.command_sub
            });
        }

        /// <summary>
        /// The schedule list (get object, sub-command 12): its XML as the server sent it.
        /// </summary>
        private void OnResultToGetDashSchedule(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            // Data is the raw payload bytes, not parsed into objects.
            byte[] body = CopyPayload(packet, header.length);
            FireResponse(new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = header.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK ? ResponseCode.GetDashSchedule_OK : ResponseCode.GetDashSchedule_Failed,
                Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                Data = body,
                Command = header.command,
                SubCommand = header.command_sub
            });
        }

        private void OnResultToCreateObject(Packet<VNP_CMD_HEADER> packet) { OnResultToObjectCommand(packet, ResponseCode.CreateObject_OK, ResponseCode.CreateObject_Failed); }

        /// <summary>
        /// Deleted objects come back with event type remove; a deleted camera also frees its NVR slot.
        /// </summary>
        private void OnResultToDeleteObject(Packet<VNP_CMD_HEADER> packet)
        {
            // This cleanup runs before OnResultToObjectCommand updates the cache, so the deleted
            // camera is still cached and its NVR can be found through the parent chain.
            if (packet.PacketHeader.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK)
            {
                List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                List<VideoInfo> videoInfoList = new List<VideoInfo>();
                int headerSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
                ParseList(ref objList, ref videoInfoList, packet.PacketStream, headerSize, packet.PacketStreamLength - headerSize);
                foreach (VNP_BASE_UNIT camera in objList.FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE.VNP_TYPE_CAMERA))
                {
                    VNP_NVR nvr = GetContainingStorageServer(camera.uid) as VNP_NVR;
                    // Index is -1 when no containing NVR is found or its camera_activate array
                    // lacks the uid; in that case nothing changes.
                    int index = nvr == null ? -1 : Array.IndexOf(nvr.camera_activate, camera.uid);
                    if (index != -1)
                        nvr.camera_activate[index] = 0;
                }
                // A deleted user group also drops its authorized-camera list, so GetAllAuthCamera
                // returns an empty list for it afterward.
                foreach (VNP_BASE_UNIT user in objList.FindAll(obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_USER_GROUP))
                    authCamera.Remove(user.uid);
            }
            OnResultToObjectCommand(packet, ResponseCode.DeleteObject_OK, ResponseCode.DeleteObject_Failed);
        }

        private void OnResultToChangeObject(Packet<VNP_CMD_HEADER> packet) { OnResultToObjectCommand(packet, ResponseCode.ChangeObject_OK, ResponseCode.ChangeObject_Failed); }
        /// <summary>
        /// Reports the same OK and failed codes as OnResultToChangeObject.
        /// </summary>
        private void OnResultToChangeObject_NoDisk(Packet<VNP_CMD_HEADER> packet) { OnResultToObjectCommand(packet, ResponseCode.ChangeObject_OK, ResponseCode.ChangeObject_Failed); }
        private void OnResultToChangeVaMappingList(Packet<VNP_CMD_HEADER> packet) { OnResultToObjectCommand(packet, ResponseCode.ChangeVaMappingList_OK, ResponseCode.ChangeVaMappingList_Failed); }

        /// <summary>
        /// A video settings reply carries the changed videos with their VIDEO_INFO; the cached infos are replaced.
        /// </summary>
        private void OnResultToChangeVideoSettings(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
            List<VideoInfo> videoInfoList = new List<VideoInfo>();
            int headerSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
            ParseList(ref objList, ref videoInfoList, packet.PacketStream, headerSize, packet.PacketStreamLength - headerSize);
            bool success = header.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK;
            if (success)
            {
                lock (_thisLock)
                {
                    foreach (VideoInfo info in videoInfoList)
                    {
                        // Each returned info first removes any cached info with the same VideoID
                        // and is then appended, so a replaced info moves to the end of the list.
                        _videoInfoList.RemoveAll(item => item.VideoID == info.VideoID);
                        _videoInfoList.Add(info);
                    }
                }
            }
            // Data carries the parsed objects, not the video infos that were just cached.
            FireResponse(new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = success ? ResponseCode.ChangeVideoSettings_OK : ResponseCode.ChangeVideoSettings_Failed,
                Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                Data = objList,
                Command = header.command,
                SubCommand = header.command_sub
            });
        }

        /// <summary>
        /// Replies that carry only a result (and maybe a body the caller reads): ok or failed, Data the body XML.
        /// </summary>
        private void OnResultToPlainCommand(Packet<VNP_CMD_HEADER> packet, ResponseCode ok, ResponseCode failed)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] body = CopyPayload(packet, header.length);
            FireResponse(new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = header.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK ? ok : failed,
                Description = VnpResCodeToDescription((VNPE_RESPONSE_CODE)header.rescode),
                Data = body.Length == 0 ? null : new XMLHelper(body, 0).GetRootXml(),
                Command = header.command,
                SubCommand = header.command_sub
            });
        }

        private void OnResultNtpService(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.NTP_OK, ResponseCode.NTP_Failed); }
        private void OnResultToRequestWindowsLogon(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.WindowsLogon_OK, ResponseCode.WindowsLogon_Failed); }
        private void OnResultToTestEmail(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.TestEmail_OK, ResponseCode.TestEmail_Failed); }
        private void OnResultToTestDDNS(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.TestDDNS_OK, ResponseCode.TestDDNS_Failed); }
        private void OnResultToTestFTPBackup(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.TestFTPBackup_OK, ResponseCode.TestFTPBackup_Failed); }
        private void OnResultToCalculateManualBackupSize(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.CalculateManualBackupSize_OK, ResponseCode.CalculateManualBackupSize_Failed); }
        private void OnResultToRequestInternetTime(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.InternetTime_OK, ResponseCode.InternetTime_Failed); }
        private void OnResultToDeleteLogSearchResults(Packet<VNP_CMD_HEADER> packet) { OnResultToPlainCommand(packet, ResponseCode.DeleteLogSearchResults_OK, ResponseCode.DeleteLogSearchResults_Failed); }

        /// <summary>
        /// A log search reply is a list of LOG elements.
        /// </summary>
        private void OnResultToRequestLogSearch(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            List<VNP_LOG_ITEM> logList = new List<VNP_LOG_ITEM>();
            int headerSize = Marshal.SizeOf(typeof(VNP_CMD_HEADER));
            ParseXmlLogList(ref logList, packet.PacketStream, headerSize, packet.PacketStreamLength - headerSize);
            // Description is not set here, so it keeps its default value on both success and
            // failure.
            FireResponse(new DeviceEventArgs()
            {
                Seq = header.sequence,
                ResponseCode = header.rescode == (uint)VNPE_RESPONSE_CODE.VNPE_OK ? ResponseCode.LogSearch_OK : ResponseCode.LogSearch_Failed,
                Data = logList,
                Command = header.command,
                SubCommand = header.command_sub
            });
        }
        #endregion

        #region [Methods] Object cache
        private void AddObject(VNP_BASE_UNIT obj)
        {
            // No duplicate check: adding an object already cached leaves two entries with the same
            // keys.
            lock (_thisLock)
                _objList.Add(obj);
        }

        private void AddRangeObject(List<VNP_BASE_UNIT> objList)
        {
            lock (_thisLock)
                _objList.AddRange(objList);
        }

        public VNP_BASE_UNIT GetObject(uint objectID)
        {
            // Auth-camera entries are skipped. Because a uid can sit on several entries (see the
            // type and sub-type overload), the first other entry with that uid wins.
            lock (_thisLock)
                return _objList.Find(item => item.uid == objectID && item.type != (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_AUTH_CAMERA);
        }

        public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType)
        {
            lock (_thisLock)
                return _objList.Find(item => item.uid == objectID && item.type == type && item.sub_type == subType);
        }

        /// <summary>
        /// The NVR, device, camera, video or alarm whose oid starts with objectID2 (the first match).
        /// </summary>
        public VNP_BASE_UNIT GetObject(byte[] objectID2)
        {
            lock (_thisLock)
                return _objList.Find(obj => BufferManipulations.CompareByteArrays(objectID2, OidOf(obj)));
        }

        private static byte[] OidOf(VNP_BASE_UNIT obj)
        {
            if (obj is VNP_NVR) return ((VNP_NVR)obj).oid;
            if (obj is VNP_DEVICE) return ((VNP_DEVICE)obj).oid;
            if (obj is VNP_CAMERA) return ((VNP_CAMERA)obj).oid;
            if (obj is VNP_VIDEO) return ((VNP_VIDEO)obj).oid;
            if (obj is VNP_ALARM_IN) return ((VNP_ALARM_IN)obj).oid;
            if (obj is VNP_ALARM_OUT) return ((VNP_ALARM_OUT)obj).oid;
            return null;
        }

        /// <summary>
        /// Takes no lock; a caller that needs the index to stay valid must hold _thisLock around
        /// both the lookup and its use.
        /// </summary>
        private int GetObjectIndex(uint objectID, byte type, byte subType)
        {
            return _objList.FindIndex(item => item.uid == objectID && item.type == type && item.sub_type == subType);
        }

        private int GetObjectIndex(VNP_BASE_UNIT obj)
        {
            return GetObjectIndex(obj.uid, obj.type, obj.sub_type);
        }

        /// <summary>
        /// The NVR type is not among these four types, so GetContainingDevice never returns a
        /// storage server.
        /// </summary>
        private static bool IsDevice(VNP_BASE_UNIT obj)
        {
            return obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_DVR || obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_ENCODER
                || obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_IPDOME || obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_NIW;
        }

        /// <summary>
        /// Walks the parent_p_uid chain up to the first device (or NVR) holding the object.
        /// </summary>
        private VNP_BASE_UNIT FindAncestor(uint objectID, Func<VNP_BASE_UNIT, bool> match)
        {
            VNP_BASE_UNIT obj = GetObject(objectID);
            // The walk ends with null after 16 objects, at an object that is its own parent, or at
            // a parent missing from the cache. Example: for a camera under a DVR, depth 0 (the
            // camera) does not match and depth 1 returns the DVR.
            for (int depth = 0; obj != null && depth < 16; depth++)
            {
                if (match(obj))
                    return obj;
                // The parent is looked up with GetObject(uint), so auth-camera entries are never
                // part of the chain.
                obj = obj.parent_p_uid == obj.uid ? null : GetObject(obj.parent_p_uid);
            }
            return null;
        }

        public VNP_BASE_UNIT GetContainingDevice(uint objectID) { return FindAncestor(objectID, IsDevice); }
        public VNP_BASE_UNIT GetContainingStorageServer(uint objectID) { return FindAncestor(objectID, obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_NVR); }

        /// <summary>
        /// Returns null when there is no NVR-typed entry, or when the first one found is not a
        /// VNP_NVR instance.
        /// </summary>
        public VNP_NVR GetNVR() { return FindFirst(obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_NVR) as VNP_NVR; }
        public VNP_BASE_UNIT GetNtpServer() { return FindFirst(obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_NTP); }
        public List<VNP_BASE_UNIT> GetAllStorageServers() { return FindAll(obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_NVR); }
        public List<VNP_BASE_UNIT> GetAllDevices() { return FindAll(IsDevice); }
        public List<VNP_BASE_UNIT> GetAllCameras() { return FindAll(obj => obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA); }
        /// <summary>
        /// Matches on the physical parent uid (parent_p_uid), while the two-argument GetAllAlarmIns
        /// below matches on parent_l_uid.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllCameras(uint deviceID) { return FindAll(obj => obj.parent_p_uid == deviceID && obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA); }
        public List<VNP_BASE_UNIT> GetAllVideos(uint cameraID) { return FindAll(obj => obj.parent_p_uid == cameraID && obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_CHANNEL); }
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint deviceID) { return FindAll(obj => obj.parent_p_uid == deviceID && obj.type == (byte)VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_IN); }
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, byte type) { return FindAll(obj => obj.parent_l_uid == cameraID && obj.type == type); }
        public List<VNP_BASE_UNIT> GetAllArchivingSchedules() { return FindAll(obj => obj.type == (byte)VNPE_OBJECT_TYPE.ARCHIVING); }

        public List<uint> GetAllAuthCamera(uint userGroupUID)
        {
            List<uint> cameras;
            // A known group gets the cached list itself, so changes to it alter the cache; an
            // unknown group gets a fresh empty list. authCamera is read without _thisLock.
            return authCamera.TryGetValue(userGroupUID, out cameras) ? cameras : new List<uint>();
        }

        private VNP_BASE_UNIT FindFirst(Predicate<VNP_BASE_UNIT> match)
        {
            lock (_thisLock)
                return _objList.Find(match);
        }

        private List<VNP_BASE_UNIT> FindAll(Func<VNP_BASE_UNIT, bool> match)
        {
            // ToList copies the matches while the lock is held, so the caller can enumerate the
            // result freely; the objects themselves stay shared with the cache.
            lock (_thisLock)
                return _objList.Where(match).ToList();
        }
        #endregion
    }
}
