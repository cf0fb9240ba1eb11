/*
 * DataManager is one process-wide instance that sends each caller's request to the ServerGroup
 * registered under the caller's connection id. Groups sit in a list guarded by a lock and are
 * looked up by Find. A request for an id with no group sends nothing and returns nothing, false,
 * null or 0, depending on the method's return type. Group events are passed on: Event and Response
 * keep the connection id, while Video, Audio and Metadata are keyed by media session id.
 * RequestMediaOpen hands out media session ids and records which connection owns each one, so
 * RequestMediaControl, which gets only the media id, can find the group. Connect is the only
 * method that creates a group, so it must run before any request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataManMS;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.EventArgs;
using DataManMS.InterfaceParams;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMSLib
{
    /// <summary>
    /// Facade of DataManMS: one ServerGroup (master server + its storage server) per connection id.
    /// DM is the one instance callers drive; its events carry the connection id. Requests to a
    /// connection id that is not connected are dropped.
    /// </summary>
    public sealed class DataManager
    {
        /// <summary>
        /// Created by the static initializer and never replaced, so DM and the static helpers that
        /// use dm always reach the same instance.
        /// </summary>
        private static readonly DataManager dm = new DataManager();
        public static readonly object objLock = new object();
        public static readonly object seqLock = new object();

        public static DataManager DM { get { return dm; } }

        public delegate void DeviceEventSink(int serverGroupID, DeviceEventArgs e);
        /// <summary>
        /// Returns an int; when nobody subscribes, the relays set up in Connect return -1 in place
        /// of a handler's result.
        /// </summary>
        public delegate int MediaEventSink(uint mediaID, MediaStream mediaStream);

        public event DeviceEventSink Event;
        public event DeviceEventSink Response;
        public event MediaEventSink Video;
        public event MediaEventSink Audio;
        public event MediaEventSink Metadata;

        /// <summary>
        /// Every access locks the list itself (Find, Connect, Disconnect, SetTimer, KillTimer), so
        /// the list can be changed from several threads.
        /// </summary>
        private readonly List<ServerGroup> _serverGroupList = new List<ServerGroup>();
        /// <summary>
        /// Static and advanced only with Interlocked.Increment, so ids are unique across all
        /// connections and the first is 1; this leaves 0 free to mean "not sent" in
        /// RequestMediaOpen.
        /// </summary>
        private static int _mediaSessionID;
        /// <summary>
        /// Filled by RequestMediaOpen and emptied by RequestMediaClose; guarded by locking the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<uint, int> _mediaGroups = new Dictionary<uint, int>();   // media session -> connection id

        public static void WriteLine(string msg)
        {
            NiwDebug.WriteLine(msg);
        }

        public static void SetLogPath(string logPath)
        {
            NiwDebug.SetLogPath(logPath);
        }

        /// <summary>
        /// Codec of the camera's live video, from its VIDEO_INFO.
        /// </summary>
        public static MEDIA_CODEC_TYPE GetVideoCodecType(int serverGroupID, uint cameraID)
        {
            // Static so callers can ask without DM; it still goes through the singleton's group
            // list.
            ServerGroup serverGroup = dm.Find(serverGroupID);
            VNP_VIDEO_INFO videoInfo = serverGroup == null ? null : serverGroup.GetVideoInfo(cameraID, VideoSource.Live);
            // Falls back to MEDIA_CODEC_UNKNOWN when the group, the live video info or its codec
            // info is missing; otherwise the raw codec_type number is cast straight to the enum,
            // so the two numberings must match.
            return videoInfo != null && videoInfo.sCodecInfo != null ? (MEDIA_CODEC_TYPE)videoInfo.sCodecInfo.codec_type : MEDIA_CODEC_TYPE.MEDIA_CODEC_UNKNOWN;
        }

        /// <summary>
        /// Every read advances the shared request sequence.
        /// </summary>
        public ushort Sequence
        {
            // Because the getter has a side effect, read it once per request and pass that value
            // as seq; reading it twice gives two different numbers.
            get { return Seq.Increment(); }
        }

        private ServerGroup Find(int serverGroupID)
        {
            // List.Find returns the first group with the id, or null; Connect makes sure each id
            // is added at most once.
            lock (_serverGroupList)
                return _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);
        }

        #region Connection
        /// <summary>
        /// Connects connection id serverGroupID to the master server at address:controlPort and logs
        /// in; the object list, the storage server and its media links follow (MediaReadyEvent).
        /// </summary>
        public void Connect(int serverGroupID, string address, int controlPort, string userID, string password, VNPE_MODE clientMode, ConnectType connectType)
        {
            // A second Connect on a known id reuses its group, so the handlers below are attached
            // only once and events are not raised twice.
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup == null)
            {
                serverGroup = new ServerGroup(serverGroupID);
                // Event is checked when raised, not when attached, so subscribers added after
                // Connect still receive group events.
                serverGroup.Event += (id, e) => { if (Event != null) Event(id, e); };
                serverGroup.Response += OnResponse;
                // Media frames are forwarded by the stream's own MediaSessionID instead of the
                // connection id, which matches the ids RequestMediaOpen returns.
                serverGroup.Video += (id, e) => Video != null ? Video(e.MediaStream.MediaSessionID, e.MediaStream) : -1;
                serverGroup.Audio += (id, e) => Audio != null ? Audio(e.MediaStream.MediaSessionID, e.MediaStream) : -1;
                serverGroup.Metadata += (id, e) => Metadata != null ? Metadata(e.MediaStream.MediaSessionID, e.MediaStream) : -1;
                // The group is listed before MasterConnect runs, so Find resolves it while the
                // login is under way, and it stays listed even if connecting fails, until
                // Disconnect with isReconnect false.
                lock (_serverGroupList)
                    _serverGroupList.Add(serverGroup);
            }
            serverGroup.MasterConnect(address, controlPort, 0, false, userID, password, null, clientMode, connectType, false);
        }

        private void OnResponse(int serverGroupID, DeviceEventArgs e)
        {
            if (Response != null)
                Response(serverGroupID, e);
        }

        /// <summary>
        /// Logs out; with isReconnect false the connection id is released, else the group's timer
        /// brings the link back (with TLS when useSsl).
        /// </summary>
        public void Disconnect(int serverGroupID, bool useSsl, bool isReconnect, VNPE_SUB_COMMAND_ID subComm)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup == null)
                return;
            // The group is logged out first; only when no reconnect is wanted is it removed, and
            // after that, requests to the id are dropped.
            serverGroup.Disconnect(subComm, useSsl, isReconnect);
            // With isReconnect true the group stays in the list, so its timer can still reach it
            // and the object getters keep answering.
            if (!isReconnect)
                lock (_serverGroupList)
                    _serverGroupList.Remove(serverGroup);
        }

        /// <summary>
        /// Arms the reconnect timer of every connection (first check after 15 s, then every 10 s).
        /// </summary>
        public void SetTimer()
        {
            // Timer.Change(15000, 10000): the first callback comes after 15 s, then every 10 s;
            // groups whose timer is null are skipped.
            lock (_serverGroupList)
                foreach (ServerGroup serverGroup in _serverGroupList)
                    if (serverGroup.timer != null)
                        serverGroup.timer.Change(15 * 1000, 10 * 1000);
        }

        /// <summary>
        /// Stops the reconnect timer of every connection.
        /// </summary>
        public void KillTimer()
        {
            // Timeout.Infinite for both due time and period stops further callbacks without
            // disposing the timer, so SetTimer can start it again.
            lock (_serverGroupList)
                foreach (ServerGroup serverGroup in _serverGroupList)
                    if (serverGroup.timer != null)
                        serverGroup.timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public long GetSslCtrlPort(int serverGroupID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // 0 stands for "no such connection"; otherwise the group's own value is returned.
            return serverGroup == null ? 0 : serverGroup.GetSslCtrlPort();
        }
        #endregion

        #region Object cache
        /// <summary>
        /// The object getters below only forward to the group's object cache and return null for an
        /// unknown connection id.
        /// </summary>
        public VNP_BASE_UNIT GetObject(int serverGroupID, uint objectID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetObject(objectID);
        }

        public VNP_BASE_UNIT GetObject(int serverGroupID, uint objectID, byte type, byte subType)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetObject(objectID, type, subType);
        }

        /// <summary>
        /// Same lookup keyed by the byte-array form of the object id.
        /// </summary>
        public VNP_BASE_UNIT GetObject(int serverGroupID, byte[] objectID2)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetObject(objectID2);
        }

        public VNP_NVR GetNVR(int serverGroupID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetNVR();
        }

        public List<VNP_BASE_UNIT> GetAllCameras(int serverGroupID, uint deviceID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetAllCameras(deviceID);
        }

        public List<VNP_BASE_UNIT> GetAllVideos(int serverGroupID, uint cameraID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetAllVideos(cameraID);
        }

        public List<VNP_BASE_UNIT> GetAllAlarmOuts(int serverGroupID, uint deviceID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            return serverGroup == null ? null : serverGroup.GetAllAlarmOuts(deviceID);
        }

        public List<VNP_SCHEDULE> GetAllSchedules(int serverGroupID)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            List<VNP_BASE_UNIT> list = serverGroup == null ? null : serverGroup.GetAllSchedules();
            // OfType keeps only VNP_SCHEDULE entries and skips nulls, so other unit kinds in the
            // group's schedule list are dropped.
            return list == null ? null : list.OfType<VNP_SCHEDULE>().ToList();
        }
        #endregion

        #region Requests to the master server
        /// <summary>
        /// Only sends; the object list comes back as a Response event with this seq.
        /// </summary>
        public void RequestObjectList(int serverGroupID, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup != null)
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_OBJECT_LIST, seq);
        }

        /// <summary>
        /// Sets the network address of a camera the master server found (auto scan); false when not connected.
        /// </summary>
        public bool RequestDeviceIpInstall(int serverGroupID, VNP_DEVICE_IPINSTALL deviceIpInstall, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // && stops at a missing group, so ObjToXml is not run and false is returned.
            return serverGroup != null && serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_IP_INSTALL, VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_INFO, XMLHelperEx.ObjToXml(deviceIpInstall, "DEVICE_IPINSTALL").XmlToArray(), seq);
        }

        /// <summary>
        /// Has the master server scan its network for cameras for scanWaitTime seconds; false when not
        /// connected.
        /// </summary>
        public bool RequestDeviceAutoScan(int serverGroupID, uint scanWaitTime, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // The XML is built before the group check; it is simply discarded when the connection
            // id is unknown.
            XMLHelper xml = new XMLHelper("DEVICE_SCAN");
            xml.SetAttribute("scan_waittime", scanWaitTime);
            return serverGroup != null && serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_AUTO_SCAN, VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_INFO, xml.XmlToArray(), seq);
        }

        public void RequestGetMonitoringInfo(int serverGroupID, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup != null)
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_MONITORING_INFO, seq);
        }

        /// <summary>
        /// Asks the media server to mount the network drive; the reply lists the drive's state.
        /// </summary>
        public void RequestCheckNasConnection(int serverGroupID, VNP_NAS nas, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup != null)
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_NAS_CONNECTION_CHECK, XMLHelperEx.ObjToXml(nas, "NAS").XmlToArray(), seq);
        }

        /// <summary>
        /// A configuration of the gateway's own to the master server: command, sub-command, the XML and
        /// the binary data sent after it (an SSL certificate); false when not connected.
        /// </summary>
        public bool RequestMediaServerConfig(int serverGroupID, VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // body and data are passed as they are; no XML is built here.
            return serverGroup != null && serverGroup.RequestMaster(cmdID, subCmdID, body, data, seq);
        }
        #endregion

        #region Requests to the storage server
        /// <summary>
        /// Opens a live (mediaType 1) or search stream of a camera; the frames arrive through Video,
        /// Audio and Metadata with the returned media session id (0: not sent).
        /// </summary>
        public uint RequestMediaOpen(int serverGroupID, uint cameraID, uint profile, int mediaType, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // The id must name a cached object of type VNP_CAMERA; anything else returns 0 before
            // a media session id is used up.
            VNP_CAMERA camera = serverGroup == null ? null : serverGroup.GetObject(cameraID) as VNP_CAMERA;
            if (camera == null)
                return 0;
            // The id is taken and mapped to its connection before the request goes out, so
            // RequestMediaControl can already resolve it.
            uint mediaSessionID = (uint)Interlocked.Increment(ref _mediaSessionID);
            lock (_mediaGroups)
                _mediaGroups[mediaSessionID] = serverGroupID;
            XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_REQUEST");
            xmlHelper.SetAttribute("media_session_id", mediaSessionID);
            xmlHelper.SetAttribute("parent_pid", camera.parent_p_uid);
            xmlHelper.SetAttribute("uid", camera.uid);
            xmlHelper.SetAttribute("mtype", (short)mediaType);
            // A mediaType equal to MediaType.PRIMARY uses the group's LiveMediaProtocol; any other
            // value uses SearchMediaProtocol.
            xmlHelper.SetAttribute("protocol", (short)(mediaType == (int)MediaType.PRIMARY ? serverGroup.LiveMediaProtocol : serverGroup.SearchMediaProtocol));
            xmlHelper.SetAttribute("cmd", (short)VNPE_MREQ_CMD.MREQ_CMD_START);
            xmlHelper.SetAttribute("profile_id", (short)profile);
            // The caller gets the new id only if RequestStorage reports it sent; otherwise 0.
            return serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_REQUEST, xmlHelper.XmlToArray(), seq) ? mediaSessionID : 0;
        }

        public void RequestMediaClose(int serverGroupID, uint mediaSessionID, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup == null)
                return;
            // A stop needs only the media session id and the command; camera and profile are not
            // sent.
            XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_REQUEST");
            xmlHelper.SetAttribute("media_session_id", mediaSessionID);
            xmlHelper.SetAttribute("cmd", (short)VNPE_MREQ_CMD.MREQ_CMD_STOP);
            serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_REQUEST, xmlHelper.XmlToArray(), seq);
            // The mapping is removed whatever the send returned, so later RequestMediaControl
            // calls for this id return without sending.
            lock (_mediaGroups)
                _mediaGroups.Remove(mediaSessionID);
        }

        /// <summary>
        /// Seek / speed / pause of a playback stream (media session id mediaID).
        /// </summary>
        public void RequestMediaControl(int mediaID, byte seekType, long seekTime, int recordingIndex, int playbackSpeed, uint syncRequired, int trackID, char direction, ushort seq)
        {
            // The XML is built before the owner lookup; an unknown mediaID returns silently after
            // building it.
            XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_CONTROL");
            xmlHelper.SetAttribute("mid", mediaID);
            xmlHelper.SetAttribute("cmd", (short)seekType);
            xmlHelper.SetAttribute("speed", (short)playbackSpeed);
            xmlHelper.SetAttribute("time_pos", seekTime);
            // A negative recordingIndex wraps on the cast, so -1 is sent as 4294967295.
            xmlHelper.SetAttribute("record_id", (uint)recordingIndex);
            xmlHelper.SetAttribute("sync", syncRequired);
            xmlHelper.SetAttribute("track_id", trackID);
            // The char goes as its character code, so 'a' is sent as 97.
            xmlHelper.SetAttribute("direction", (short)direction);
            int serverGroupID;
            lock (_mediaGroups)
                if (!_mediaGroups.TryGetValue((uint)mediaID, out serverGroupID))
                    return;
            // The private overload looks the group up again, so if the connection was removed
            // after the stream opened, nothing is sent.
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_MEDIA_CONTROL, xmlHelper, seq);
        }

        /// <summary>
        /// root {mode, start, end, track_id[, type]} with one CAMERA {uid} per camera; eventType -1 leaves type out.
        /// </summary>
        private static byte[] SearchBody(string root, uint[] cameraIDs, int mediaType, int eventType, int startTime, int endTime, int trackID)
        {
            // Example: SearchBody("SEARCH_TIME", {5, 7}, 8, -1, 100, 200, 0) gives SEARCH_TIME
            // with mode 1, start 100, end 200, track_id 0, no type, and two CAMERA uid entries, 5
            // and 7; an empty camera array gives the root alone.
            XMLHelper xmlHelper = new XMLHelper(root);
            if (eventType >= 0)
                xmlHelper.SetAttribute("type", eventType);
            // Only mediaType 8 sets mode 1; every other value sends 0.
            xmlHelper.SetAttribute("mode", mediaType == 8 ? 1 : 0);
            xmlHelper.SetAttribute("start", startTime);
            xmlHelper.SetAttribute("end", endTime);
            xmlHelper.SetAttribute("track_id", trackID);
            foreach (uint cameraID in cameraIDs)
            {
                xmlHelper.BeginNode("CAMERA");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.EndNode();
            }
            return xmlHelper.XmlToArray();
        }

        public void RequestTimeSearch(int serverGroupID, uint[] cameraIDs, int mediaType, int startTime, int endTime, int trackID, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup != null)
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH, VNPE_SEARCH_SUBCMD.DAYTIME_SEARCH, SearchBody("SEARCH_TIME", cameraIDs, mediaType, -1, startTime, endTime, trackID), seq);
        }

        public void RequestEventSearch(int serverGroupID, uint[] cameraIDs, int mediaType, int eventType, int startTime, int endTime, int trackID, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            if (serverGroup != null)
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH, VNPE_SEARCH_SUBCMD.EVENT_SEARCH, SearchBody("SEARCH_EVENT", cameraIDs, mediaType, eventType, startTime, endTime, trackID), seq);
        }

        /// <summary>
        /// Sends root {uid = cameraID} to the storage server; the reply comes back as a response of command cmdID.
        /// </summary>
        private bool RequestCamera(int serverGroupID, VNPE_COMMAND_ID cmdID, string root, uint cameraID, ushort seq)
        {
            // Shared by the one-line getters below, which differ only in command id and root
            // element name.
            XMLHelper xmlHelper = new XMLHelper(root);
            xmlHelper.SetAttribute("uid", cameraID);
            return RequestStorage(serverGroupID, cmdID, xmlHelper, seq);
        }

        private bool RequestStorage(int serverGroupID, VNPE_COMMAND_ID cmdID, XMLHelper body, ushort seq)
        {
            ServerGroup serverGroup = Find(serverGroupID);
            // The body is turned into bytes only when the group exists; the result is false both
            // for a missing group and for a failed send.
            return serverGroup != null && serverGroup.RequestStorage(cmdID, body.XmlToArray(), seq);
        }

        public void RequestAlarmOutControl(int serverGroupID, uint alarmOutID, bool state, ushort seq)
        {
            XMLHelper xmlHelper = new XMLHelper("ALARM_OUT");
            xmlHelper.SetAttribute("uid", alarmOutID);
            // The bool is sent as 1 for on and 0 for off.
            xmlHelper.SetAttribute("event_status", state ? 1 : 0);
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_ALARM_OUT_CONTROL, xmlHelper, seq);
        }

        public void RequestGetIVRule(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_GET_IV_RULE, "IV_RULE_INFO", cameraID, seq); }
        public void RequestGetPTZPos(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_GET_POS, "PTZ_GET_POS", cameraID, seq); }
        public void RequestGetPtzPositionSpeed(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_GET_POS_SPEED, "PTZ_GET_POS_SPEED", cameraID, seq); }

        public void RequestSetPTZPos(int serverGroupID, uint cameraID, int mode, int pan, int tilt, int zoom, int flip, int ceiling, ushort seq)
        {
            XMLHelper xmlHelper = new XMLHelper("PTZ_SET_POS");
            xmlHelper.SetAttribute("uid", cameraID);
            xmlHelper.SetAttribute("mode", mode);
            xmlHelper.SetAttribute("pan", pan);
            xmlHelper.SetAttribute("tilt", tilt);
            xmlHelper.SetAttribute("zoom", zoom);
            xmlHelper.SetAttribute("flip", flip);
            xmlHelper.SetAttribute("ceiling", ceiling);
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_SET_POS, xmlHelper, seq);
        }

        public void RequestSetPtzPositionSpeed(int serverGroupID, uint cameraID, VNP_PTZ_POS vnpPtzPosition, ushort seq)
        {
            // The settings object is serialized first and the camera uid is added to that root
            // afterwards.
            XMLHelper xmlHelper = XMLHelperEx.ObjToXml(vnpPtzPosition, "PTZ_SET_POS_SPEED");
            xmlHelper.SetAttribute("uid", cameraID);
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_SET_POS_SPEED, xmlHelper, seq);
        }

        public void RequestOverlapTrackNum(int serverGroupID, uint startTime, uint endTime, ushort seq)
        {
            XMLHelper xmlHelper = new XMLHelper("OVERLAP_TRACK");
            xmlHelper.SetAttribute("start", startTime);
            xmlHelper.SetAttribute("end", endTime);
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_OVERLAP_TRACK_NUM, xmlHelper, seq);
        }

        public void RequestExternalControl(int serverGroupID, uint cameraID, ushort type, ushort status, ushort index, char[] name, ushort seq)
        {
            XMLHelper xmlHelper = new XMLHelper("EXTERNAL_CONTROL");
            xmlHelper.SetAttribute("uid", cameraID);
            xmlHelper.SetAttribute("type", type);
            xmlHelper.SetAttribute("status", status);
            xmlHelper.SetAttribute("index", index);
            if (name != null)
                xmlHelper.SetAttribute("name", new string(name).TrimEnd('\0'));
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_EXTERNAL_CONTROL, xmlHelper, seq);
        }

        public bool RequestGetSNMP(int serverGroupID, VNP_SNMP_INFO vnpSnmpInfo, ushort seq)
        {
            return RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_GET_SNMP, XMLHelperEx.ObjToXml(vnpSnmpInfo, "SNMP_INFO"), seq);
        }

        /// <summary>
        /// Turns the digital (image-based) tracking of a video on or off.
        /// </summary>
        public void RequestSetDigitalAutoTracking(int serverGroupID, uint videoUID, bool enable)
        {
            XMLHelper xmlHelper = new XMLHelper("AUTOTRACKING");
            xmlHelper.SetAttribute("uid", videoUID);
            xmlHelper.SetAttribute("digital", 1);
            xmlHelper.SetAttribute("enable", enable ? 1 : 0);
            // No seq parameter: a fresh value is drawn from Seq here, and the caller never learns
            // it.
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_AUTOTRACKING_SET, xmlHelper, Seq.Increment());
        }

        public void RequestImageInhanmentsOptions(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_ENHANCEMENTS_OPTION, "IMAGE_ENHANCEMENTS", cameraID, seq); }
        public void RequestImageInhanmentsGet(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_ENHANCEMENTS_GET, "IMAGE_ENHANCEMENTS", cameraID, seq); }
        /// <summary>
        /// The settings object is serialized as a whole under the IMAGE_ENHANCEMENTS root, with no
        /// separate uid argument.
        /// </summary>
        public void RequestImageInhanmentsSet(int serverGroupID, ImageEnhancementRs rs, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_ENHANCEMENTS_SET, XMLHelperEx.ObjToXml(rs, "IMAGE_ENHANCEMENTS"), seq); }
        public void RequestImageCameraOptions(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_CAMERA_OPTIONS, "IMAGE_CAMERA", cameraID, seq); }
        public void RequestImageCameraGet(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_CAMERA_GET, "IMAGE_CAMERA", cameraID, seq); }

        /// <summary>
        /// IMAGE_CAMERA {uid} with one child element per setting group (BACKLIGHT, EXPOSURE, DAY_NIGHT).
        /// </summary>
        public void RequestImageCameraSet(int serverGroupID, ImageCameraRs rs, ushort seq)
        {
            XMLHelper xmlHelper = new XMLHelper("IMAGE_CAMERA");
            // Here the camera id is written under the attribute name m_nUID, not uid as in the
            // other requests.
            xmlHelper.SetAttribute("m_nUID", rs.m_nUID);
            // Each setting group object is handed to BeginNode with its element name, and every
            // node is closed before the next one opens.
            xmlHelper.BeginNode("BACKLIGHT", rs.m_ImageCameraBacklight);
            xmlHelper.EndNode();
            xmlHelper.BeginNode("EXPOSURE", rs.m_ImageCameraExposure);
            xmlHelper.EndNode();
            xmlHelper.BeginNode("DAY_NIGHT", rs.m_ImageCameraDayNight);
            xmlHelper.EndNode();
            RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_CAMERA_SET, xmlHelper, seq);
        }

        public void RequestAutotrackingOptions(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_AUTOTRACKING_OPTIONS, "AUTOTRACKING", cameraID, seq); }
        public void RequestAutotrackingGet(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_AUTOTRACKING_GET, "AUTOTRACKING", cameraID, seq); }
        /// <summary>
        /// The setter one-liners from here on serialize the given object under the named root and
        /// send it with the matching command id.
        /// </summary>
        public void RequestAutotrackingSet(int serverGroupID, AutotrackingRs rs, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_AUTOTRACKING_SET, XMLHelperEx.ObjToXml(rs, "AUTOTRACKING"), seq); }
        public void RequestAutotrackingControl(int serverGroupID, AutotrackingControlRs rs, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_AUTOTRACKING_CONTROL, XMLHelperEx.ObjToXml(rs, "AUTOTRACKING_CONTROL"), seq); }
        public void RequestImageFocusOptions(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_FOCUS_OPTIONS, "IMAGE_FOCUS", cameraID, seq); }
        public void RequestImageFocusControl(int serverGroupID, ImageFocusControlRs rs, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_IMAGE_FOCUS_CONTROL, XMLHelperEx.ObjToXml(rs, "IMAGE_FOCUS"), seq); }
        public void RequestPtzGetPosNormalize(int serverGroupID, uint cameraID, ushort seq) { RequestCamera(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_GET_POS_NORMALIZE, "PTZ_POS_NORMALIZE", cameraID, seq); }
        public void RequestPtzSetPosNormalize(int serverGroupID, PtzPosNormalize pos, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_PTZ_SET_POS_NORMALIZE, XMLHelperEx.ObjToXml(pos, "PTZ_POS_NORMALIZE"), seq); }
        public void RequestDefog(int serverGroupID, Defog defog, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_DEFOG, XMLHelperEx.ObjToXml(defog, "DEFOG"), seq); }
        public void RequestAlarmOutSetup(int serverGroupID, AlarmOutSetupRs rs, ushort seq) { RequestStorage(serverGroupID, VNPE_COMMAND_ID.CMD_ALARM_OUT_SETUP, XMLHelperEx.ObjToXml(rs, "ALARM_OUT_SETUP"), seq); }
        #endregion
    }
}
