/*
 * Acts as the front end for a set of server groups keyed by integer ID. For each call it finds the
 * group, turns the arguments into an XML payload through XMLHelper, and sends it on the group's
 * master or storage channel with a sequence number. Device events, responses and media frames come
 * back from each group through OnEvent, OnResponse, OnVideo and OnAudio. Those handlers may update
 * local media state and then forward to this class's own events. Open media sessions are tracked
 * in MediaList, keyed by a session ID built from the group's storage control session ID and a
 * rolling counter, and MulticastMediaList maps multicast IDs back to those keys. Groups enter the
 * list only through Connect, and a group-scoped call for an unknown ID sends nothing and returns
 * null, an empty list, 0 or false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

using DataMan.Utility;
using DataMan.EventArgs;
using DataMan.Enumerations;
using DataMan.Structs;
using DataMan.Diagnostics;
using DataMan.InterfaceParams;
using DataMan.Information;

namespace DataMan
{
    /// <summary>
    /// Owns every server group connection, the media session tables and the master-server auto
    /// search. Its fields hold a rolling media counter (nMedia), the list of groups, the
    /// auto-search helper, MediaList (session ID to MediaTile, initial capacity 200) and
    /// MulticastMediaList (multicast ID to session ID). Group lookups are linear Find calls on
    /// ServerGroupID, so the first match wins. Connect removes an existing group with the same ID
    /// before adding the new one, so the list holds at most one group per ID.
    /// </summary>
    public sealed class DataMan
    {
        #region 구조체, 클래스

        #region 디바이스, 미디어 이벤트 대리자 선언

        /// <summary>
        /// 디바이스 이벤트 대리자
        /// </summary>
        /// <param name="serverGroupID"></param>
        /// <param name="e"></param>
        public delegate void DeviceEventSink(int serverGroupID, global::DataMan.EventArgs.DeviceEventArgs e);

        /// <summary>
        /// 미디어 이벤트 대리자
        /// </summary>
        /// <param name="medaiID"></param>
        /// <param name="videoStream"></param>
        public delegate int VideoEventSink(uint medaiID, VideoStream videoStream);
        /// <summary>
        /// Audio counterpart of VideoEventSink. Both delegates receive the caller-facing media ID
        /// stored in the MediaTile, not the internal session ID the stream itself carries.
        /// </summary>
        public delegate int AudioEventSink(uint medaiID, AudioStream audioStream);

        #endregion

        #region 이벤트 선언

        /// <summary>
        /// 이벤트 핸들러
        /// </summary>
        public event DeviceEventSink Event;

        /// <summary>
        /// 응답 핸들러
        /// </summary>
        public event DeviceEventSink Response;

        /// <summary>
        /// 자동검색 이벤트 핸들러
        /// </summary>
        public event DeviceEventSink AutoScanEvent;


        /// <summary>
        /// 비디오 핸들러
        /// </summary>
        public event VideoEventSink Video;
        /// <summary>
        /// Raised from OnAudio only for streams whose session ID is itself a key in MediaList.
        /// Video is also raised for multicast IDs mapped through MulticastMediaList. The int
        /// returned by handlers of either event is ignored.
        /// </summary>
        public event AudioEventSink Audio;

        #endregion

        #region 멤버 변수

        /// <summary>
        /// 미디어 세션 일련번호
        /// </summary>
        private ushort nMedia;

        /// <summary>
        /// 마스터 서버 그룹 리스트
        /// </summary>
        private List<ServerGroup> _serverGroupList = new List<ServerGroup>();

        /// <summary>
        /// 오토 서치 Master Server 
        /// </summary>
        private Utility.AutoSearchMasterServer AutoSearchMaster = new Utility.AutoSearchMasterServer();      

        /// <summary>
        /// 미디어 리스트 (멀티채널 VOD)
        /// </summary>
        private Dictionary<uint, MediaTile> MediaList = new Dictionary<uint, MediaTile>(200);

        /// <summary>
        /// 멀티캐스트 미디어 리스트
        /// </summary>
        private Dictionary<uint, uint> MulticastMediaList = new Dictionary<uint, uint>();

        #endregion

        #region 생성자 & 소멸자

        /// <summary>
        /// 생성자
        /// </summary>
        public DataMan()
        {
            // Logs a load banner with the major and minor version and the build's linker
            // timestamp, formatted as fourteen digits running from year to second.
            NiwDebug.WriteLine(string.Format("DataMan NET40 Loading {0}.{1}.{2}", 
                DataManInfo.com_majorversion, 
                DataManInfo.com_minorversion,
                DataManInfo.RetrieveLinkerTimestamp().ToString("yyyyMMddHHmmss")));

            // The handler is attached before DoWork starts the search, so results produced from
            // the very start are routed to OnAutoScanEvent and then to AutoScanEvent.
            AutoSearchMaster.Event += new DeviceEventSink(OnAutoScanEvent);
            AutoSearchMaster.DoWork();
        }

        #endregion

        #region 프로퍼티

        #region Sequence
        /// <summary>
        /// 시퀀스
        /// </summary>
        public ushort Sequence
        {
            get
            {
                // Each read makes a fresh Seq.Increment call and returns its value, so two reads
                // are two calls. The methods below call Seq.Increment directly rather than going
                // through this property.
                return Seq.Increment();
            }
        }
        #endregion

        #endregion

        #endregion

        #region 내부 함수

        #region 이벤트 처리

        /// <summary>
        /// 머스터 서버 이벤트 처리
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="e"></param>
        public void OnAutoScanEvent(int serverGroupID, global::DataMan.EventArgs.DeviceEventArgs e)
        {
            // Relays master-server search results from AutoSearchMaster to AutoScanEvent
            // unchanged. With no subscriber the result is dropped.
            if (null == AutoScanEvent)
            {
                return;
            }

            AutoScanEvent(serverGroupID, e);
        }

        /// <summary>
        /// 디바이스 이벤트 처리
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="e"></param>
        public void OnEvent(int serverGroupID, global::DataMan.EventArgs.DeviceEventArgs e)
        {
            // With no Event subscriber the method returns before the switch, so the stream closing
            // for configuring cameras below does not run either.
            if (null == Event)
            {
                return;
            }

            // Only ObjectEvent gets extra handling. Every other event code is forwarded as it
            // arrives through the default branch.
            switch (e.EventCode)
            {
                case global::DataMan.Enumerations.EventCode.ObjectEvent:
                    {
                        // An ObjectEvent for a group that is unknown or not connected is dropped
                        // entirely: neither the media close nor the forward to Event happens.
                        ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

                        if (null != serverGroup && serverGroup.IsConnected)
                        {
                            List<VNP_BASE_UNIT> retList = e.Data as List<VNP_BASE_UNIT>;

                            // Data is read as the list of changed units, and each camera unit in
                            // it is checked on its own.
                            foreach (VNP_BASE_UNIT region in retList)
                            {
                                if(region.type == (short)VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA)
                                {
                                    // A camera with either configuring bit set in its status has
                                    // its stream closed. For example, if status carries only the
                                    // SMARTLINK configuring bit, the first AND is nonzero and the
                                    // test passes without looking at the second bit.
                                    if((region.status & (ushort)VNPE_DEVICE_STATUS.VNPE_STATUS_SMARTLINK_CONFIGURING) != 0
                                      || (region.status & (ushort)VNPE_DEVICE_STATUS.VNPE_STATUS_BUILDINPIR_CONFIGURING) != 0)
                                    {
                                        // Works on a snapshot of the tiles because
                                        // RequestMediaClose removes entries from MediaList while
                                        // this loop is running.
                                        List<MediaTile> objectList = MediaList.Values.ToList();

                                        foreach (MediaTile region2 in objectList)
                                        {
                                            if(region2 == null || region2.cameraUID != region.uid)
                                            {
                                                continue;
                                            }

                                            // Only the first tile bound to this camera UID is
                                            // closed, because of the break below, and other tiles
                                            // on the same camera stay open. The tile's own group
                                            // ID is passed, and it may differ from serverGroupID.
                                            RequestMediaClose(region2.serverGroupID, region2.mediaID, Seq.Increment());

                                            break;
                                        }
                                    }
                                }
                            }

                            // Forwarded after any closes, so subscribers see the event with the
                            // affected media already removed from MediaList.
                            BeginFireDeviceEvent(this.Event, serverGroupID, e);
                        }
                    }
                    break;
                default:
                    BeginFireDeviceEvent(this.Event, serverGroupID, e);
                    break;
            }
        }

        /// <summary>
        /// 디바이스 응답 처리
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="e"></param>
        public void OnResponse(int serverGroupID, global::DataMan.EventArgs.DeviceEventArgs e)
        {
            // With no Response subscriber the method returns before the MediaOpen_OK bookkeeping,
            // so multicast mappings are only recorded while something listens to Response.
            if (null == Response)
            {
                return;
            }

            switch (e.ResponseCode)
            {
                case global::DataMan.Enumerations.ResponseCode.MediaOpen_OK:
                    {
                        MediaItem item = e.Data as MediaItem;

                        // A nonzero multicast ID is recorded only while the session in
                        // item._mediaID is still a key in MediaList. A response for a session
                        // already closed leaves both tables untouched.
                        if (null != item && item._multicastMediaID != 0 && MediaList.ContainsKey(item._mediaID))
                        {
                            MediaList[item._mediaID].multicastMediaID = item._multicastMediaID;
                            // OnVideo uses this reverse map to route a frame whose session ID has
                            // zero upper 16 bits back to its tile, and RequestMediaClose removes
                            // the entry again. An existing mapping for the same multicast ID is
                            // overwritten by the newer session.
                            MulticastMediaList[item._multicastMediaID] = item._mediaID;
                        }
                    } break;
                default:
                    break;
            }

            // Every response code, MediaOpen_OK included, reaches subscribers after the table
            // update above.
            BeginFireDeviceEvent(this.Response, serverGroupID, e);
        }

        /// <summary>
        /// 비디오 처리
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="e"></param>
        /// <returns></returns>
        public int OnVideo(int serverGroupID, global::DataMan.EventArgs.MediaEventArgs e)
        {
            // Resolves a frame's session ID to the tile's media ID and raises Video. It always
            // returns -1. A failed lookup, or a stream that is not a VideoStream, ends in the
            // catch below, which only logs.
            VideoStream videoStream = e.MediaStream as VideoStream;

            if (this.Video != null)
            {
                try
                {
                    // Session IDs with any of the upper 16 bits set are the kind GetMediaSessionID
                    // builds, and they are looked up directly. For example, 0x00030005 has upper
                    // bits 3 and is treated as a direct key. A frame for an unknown direct key is
                    // skipped without raising Video.
                    if ((videoStream.MediaSessionID & 0xffff0000) != 0)
                    {
                        if (MediaList.ContainsKey(videoStream.MediaSessionID))
                        {
                            this.Video((MediaList[videoStream.MediaSessionID]).mediaID, videoStream);
                        }
                    }
                    else
                    {
                        // An ID whose upper 16 bits are zero, e.g. 0x00000007, is treated as a
                        // multicast ID and mapped to its session key first. A missing entry in
                        // either dictionary throws KeyNotFoundException, which the catch absorbs.
                        uint MediaID = MulticastMediaList[videoStream.MediaSessionID];
                        this.Video((MediaList[MediaID]).mediaID, videoStream);
                    }
                }
                catch (Exception ex)
                {
                    NiwDebug.WriteLine(ex);
                }
            }

            return -1;
        }

        /// <summary>
        /// 오디오 처리
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="e"></param>
        /// <returns></returns>
        public int OnAudio(int serverGroupID, global::DataMan.EventArgs.MediaEventArgs e)
        {
            // Unlike OnVideo there is no multicast branch: an audio frame is delivered only when
            // its session ID is itself a key in MediaList. It always returns -1.
            AudioStream audioStream = e.MediaStream as AudioStream;

            if (this.Audio != null)
            {
                try
                {                   
                    if (MediaList.ContainsKey(audioStream.MediaSessionID))
                    {
                        this.Audio((MediaList[audioStream.MediaSessionID]).mediaID, audioStream);
                    }
                }
                catch (Exception ex)
                {
                    NiwDebug.WriteLine(ex);
                }
            }

            return -1;
        }

        #endregion

        /// <summary>
        /// Invokes the delegate synchronously on the calling thread. Every subscriber therefore
        /// runs before OnEvent or OnResponse returns, and an exception thrown by a handler
        /// propagates to that caller.
        /// </summary>
        private void BeginFireDeviceEvent(DeviceEventSink dels, int serverGroupID, global::DataMan.EventArgs.DeviceEventArgs e)
        {
            dels(serverGroupID, e);
        }

        /// <summary>
        /// Has the shape of a completion callback for a delegate started with BeginInvoke. It
        /// recovers the delegate from the remoting AsyncResult, calls EndInvoke to collect the
        /// outcome, and logs any exception with the base exception's stack trace instead of
        /// rethrowing.
        /// </summary>
        private void EndFireDeviceEvent(IAsyncResult ar)
        {
            try
            {
                DeviceEventSink pSender = (DeviceEventSink)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
                pSender.EndInvoke(ar);
            }
            catch (Exception e)
            {
                NiwDebug.WriteLine(string.Format("Exception : {0} - {1}", e.GetBaseException().StackTrace, e));
            }
        }

        /// <summary>
        /// Builds the XML body for object-create requests, choosing the root element and child
        /// nodes from the sub-command. It returns null for sub-commands not listed. It also returns
        /// null for NVR-family sub-commands other than register and camera-activate when obj is
        /// already a VNP_NVR.
        /// </summary>
        private XMLHelper GetXMLHelper(ServerGroup serverGroup, object obj, byte subType)
        {
            XMLHelper xmlHelper = null;

            switch ((VNPE_SUB_COMMAND_ID)subType)
            {
                // NVR-family settings are always sent wrapped in NVR XML, taken either from obj
                // itself or from the group's cached NVR object.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_REGISTER:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_RECORD:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_NETWORK:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_DDNS:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_ACTIVATE:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_EVENT_SOUND:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_SETTING:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_LOG:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_BACKUP_COMMON:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_NTP:
                    {
                        if (obj is VNP_NVR)
                        {
                            VNP_NVR nvr = obj as VNP_NVR;

                            switch ((VNPE_SUB_COMMAND_ID)subType)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_REGISTER:
                                    // Register sends only the NVR's own fields under an NVR root,
                                    // with no child nodes.
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_ACTIVATE:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");

                                    // Writes one ACTIVATE_CAMERA child per array slot, carrying
                                    // the slot index and the camera UID stored there. For
                                    // camera_activate {11, 0, 42} three children with index 0, 1
                                    // and 2 are written, the zero UID included.
                                    uint[] cameraActivate = nvr.camera_activate;

                                    for (int i = 0; i < cameraActivate.Length; i++)
                                    {
                                        xmlHelper.BeginNode("ACTIVATE_CAMERA");
                                        xmlHelper.SetAttribute("index", i);
                                        xmlHelper.SetAttribute("uid", cameraActivate[i]);
                                        xmlHelper.EndNode();
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            // When obj is a settings part rather than the NVR, the NVR root comes
                            // from the group cache. The cache is looked up with the numeric value
                            // of CMD_SUB_NVR_REGISTER as the object ID, and obj then becomes a
                            // child node under that root.
                            VNP_NVR nvr = serverGroup.GetObject((uint)VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_REGISTER) as VNP_NVR;

                            switch ((VNPE_SUB_COMMAND_ID)subType)
                            {
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_SETTING:
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_LOG:
                                    {
                                        // SYSTEM_SETTING and SYSTEM_LOG both read obj as
                                        // VNP_SYSTEM_SETTING and emit the same shape.
                                        VNP_SYSTEM_SETTING value = obj as VNP_SYSTEM_SETTING;

                                        xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                        xmlHelper.BeginNode("SYSTEM_SETTING", value);

                                        byte[] tempAllowedIp;

                                        string tempStr;
                                        // allowed_ip is read as a flat byte buffer of up to 10
                                        // fixed slots of 129 bytes each, 1290 bytes when every
                                        // slot is read.
                                        int maxAllowedIPNum = 10;
                                        int maxAllowedIpSize = 129;
                                        int tempIndex = 0;

                                        for (int i = 0; i < maxAllowedIPNum; i++)
                                        {
                                            tempAllowedIp = new byte[maxAllowedIpSize];
                                            // Slot i starts at byte i * 129, so the third slot (i
                                            // = 2) copies bytes 258 through 386. Each slot gets a
                                            // fresh array, so the converter sees only that slot's
                                            // bytes.
                                            Array.Copy(value.allowed_ip, tempIndex, tempAllowedIp, 0, tempAllowedIp.Length);

                                            tempStr = ObjectByteArrayConverter.ByteArrayToString(tempAllowedIp);

                                            // The first empty slot ends the list, and entries
                                            // after a gap are never emitted. For example, with
                                            // slots 0 and 1 filled, slot 2 empty and slot 3
                                            // filled, two ALLOWED_IP nodes are written.
                                            if (tempStr.Length <= 0)
                                                break;

                                            xmlHelper.BeginNode("ALLOWED_IP", tempStr);
                                            xmlHelper.EndNode();

                                            // Advances to the start of the next slot; after slot 0
                                            // the index is 129, after slot 1 it is 258.
                                            tempIndex += maxAllowedIpSize;
                                        }

                                    }
                                    break;
                                // The remaining settings differ only in the child element name:
                                // RECORD_INFO, NETWORK_INFO, DDNS_INFO, BACKUP_COMMON, EVENT_SOUND
                                // or NTP, each holding obj's fields.
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_RECORD:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("RECORD_INFO", obj);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_NETWORK:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("NETWORK_INFO", obj);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_DDNS:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("DDNS_INFO", obj);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_BACKUP_COMMON:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("BACKUP_COMMON", obj);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_EVENT_SOUND:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("EVENT_SOUND", obj);
                                    break;
                                case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_NTP:
                                    xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                    xmlHelper.BeginNode("NTP", obj);
                                    break;
                            }
                        }
                    }
                    break;
                // Device and device-register both serialize obj directly under a DEVICE root.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE_REGISTER:
                    {
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "DEVICE");
                    }
                    break;
                // A camera create serializes obj as a single CAMERA root, unlike the per-camera
                // settings below, which use a CAMERA_LIST root.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA:
                    {
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "CAMERA");
                    }
                    break;
                // Per-camera settings accept either a mixed list of units or a single object.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_AV:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_REC_EVENT:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_SCHEDULE:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_EVENT:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_RECORD:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_DISK:
                    {
                        if (obj is List<VNP_BASE_UNIT>)
                        {
                            List<VNP_BASE_UNIT> objectList = obj as List<VNP_BASE_UNIT>;

                            // Camera units become CAMERA nodes. The list can also hold alarm
                            // inputs, which are attached below their camera rather than emitted at
                            // the top level.
                            List<VNP_BASE_UNIT> actionRuleList = objectList.FindAll(item => item.type == (short)VNPE_DEVICE_TYPE.VNP_OTYPE_CAMERA);

                            xmlHelper = new XMLHelper("CAMERA_LIST");

                            foreach(VNP_BASE_UNIT region in actionRuleList)
                            {
                                VNP_BASE_UNIT camera = region;

                                xmlHelper.BeginNode("CAMERA", camera);

                                // An alarm input belongs to the camera whose uid equals the
                                // input's parent_p_uid. The whole list is searched again for each
                                // camera, so an input with no matching camera is left out of the
                                // XML.
                                List<VNP_BASE_UNIT> cameraAlarmList = objectList.FindAll(item => item.type == (short)VNPE_DEVICE_TYPE.VNP_OTYPE_ALARM_INPUT && camera.uid == item.parent_p_uid);

                                foreach(VNP_BASE_UNIT region2 in cameraAlarmList)
                                {
                                    // Each ALARM node is closed before the next one is opened.
                                    xmlHelper.BeginNode("ALARM", region2);
                                    xmlHelper.EndNode();
                                }

                                xmlHelper.EndNode();
                            }
                        }
                        else
                        {
                            // A single object is written as the only CAMERA node under
                            // CAMERA_LIST.
                            xmlHelper = new XMLHelper("CAMERA_LIST");
                            xmlHelper.BeginNode("CAMERA", obj);
                        }
                    }
                    break;
                // Video settings go under VIDEO_INFO as VIDEO_SETTING. The alarm preset and disk
                // allocation cases below each wrap obj under their own fixed root.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                    {
                        xmlHelper = new XMLHelper("VIDEO_INFO");
                        xmlHelper.BeginNode("VIDEO_SETTING", obj);
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_EVENT_ALARM_PRESET:
                    {
                        xmlHelper = new XMLHelper("ALARM_PRESET");
                        xmlHelper.BeginNode("ALARM_IN", obj);
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_DISK_ALLOC:
                    {
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "DISK_INFO");
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE:
                    {
                        // A list input carries the schedule unit plus its alarm-input entries.
                        // Only the first SCHEDULE unit found becomes the root.
                        if (obj is List<VNP_BASE_UNIT>)
                        {
                            List<VNP_BASE_UNIT> responseInfoList = obj as List<VNP_BASE_UNIT>;

                            VNP_BASE_UNIT schedule = responseInfoList.Find(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_SCHEDULE);
                            List<VNP_BASE_UNIT> scheduleAlarmInList = responseInfoList.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_SCH_ALARM_IN);

                            // Each SCH_ALARM_IN unit in the list becomes a closed ALARM_IN child
                            // of the SCHEDULE root, in list order.
                            xmlHelper = XMLHelperEx.ObjToXml(schedule, "SCHEDULE");

                            foreach (VNP_BASE_UNIT cmdCommon in scheduleAlarmInList)
                            {
                                xmlHelper.BeginNode("ALARM_IN", cmdCommon);
                                xmlHelper.EndNode();
                            }
                        }
                        else
                        {
                            xmlHelper = XMLHelperEx.ObjToXml(obj, "SCHEDULE");
                        }
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_HOLIDAY:
                    {
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "HOLIDAY");
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                    {
                        // A list input holds one email unit together with its receivers, CC
                        // entries, action rules and alarms, which are separated here by type.
                        if (obj is List<VNP_BASE_UNIT>)
                        {
                            List<VNP_BASE_UNIT> objectList = obj as List<VNP_BASE_UNIT>;
                            VNP_BASE_UNIT email = objectList.Find(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL);

                            List<VNP_BASE_UNIT> receiverList = objectList.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_RECEIVER);
                            List<VNP_BASE_UNIT> ccList = objectList.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_CC);
                            // Action-rule units are written as CAMERA nodes. Each holds the email
                            // alarms whose email_uid equals that rule's uid, nested inside.
                            List<VNP_BASE_UNIT> actionRuleList = objectList.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_ACTION_RULE);

                            xmlHelper = XMLHelperEx.ObjToXml(email, "EMAIL");

                            foreach (VNP_BASE_UNIT cmdCommon in receiverList)
                            {
                                xmlHelper.BeginNode("RECEIVER", cmdCommon);
                                xmlHelper.EndNode();
                            }

                            foreach (VNP_BASE_UNIT cmdCommon in ccList)
                            {
                                xmlHelper.BeginNode("CC", cmdCommon);
                                xmlHelper.EndNode();
                            }

                            foreach (VNP_BASE_UNIT region in actionRuleList)
                            {
                                VNP_BASE_UNIT camera = region;

                                xmlHelper.BeginNode("CAMERA", camera);

                                // The && short-circuits, so the cast to VNP_EMAIL_CAMERA_ALARM
                                // only runs for units already known to be of the email-alarm type.
                                List<VNP_BASE_UNIT> cameraAlarmList = objectList.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_ALARM && ((VNP_EMAIL_CAMERA_ALARM)item).email_uid == camera.uid);

                                foreach (VNP_BASE_UNIT region2 in cameraAlarmList)
                                {
                                    // Each ALARM node is written from its matching alarm object.
                                    xmlHelper.BeginNode("ALARM", region2);
                                    xmlHelper.EndNode();
                                }

                                xmlHelper.EndNode();
                            }
                        }
                        else
                        {
                            xmlHelper = XMLHelperEx.ObjToXml(obj, "EMAIL");
                        }
                        break;
                    }
                case VNPE_SUB_COMMAND_ID.CMD_SUB_BACKUP_SCHEDULE:
                    {
                        // Writes one CAMERA child per entry in cam_uid. A new VNP_CAMERA with only
                        // uid set is serialized for each entry, so its other fields carry their
                        // defaults.
                        VNP_BACKUP_SCHEDULE backupInfo = obj as VNP_BACKUP_SCHEDULE;

                        xmlHelper = XMLHelperEx.ObjToXml(obj, "BACKUP_SCHEDULE");

                        foreach (uint cameraUid in backupInfo.cam_uid)
                        {
                            VNP_CAMERA camera = new VNP_CAMERA();
                            camera.uid = cameraUid;

                            xmlHelper.BeginNode("CAMERA", camera);
                            xmlHelper.EndNode();
                        }
                    }
                    break;
                // User and user-group sub-commands share the USER_GROUP root.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_USERGROUP:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_USER:
                    {
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "USER_GROUP");
                    }
                    break;
                // Any other sub-command leaves xmlHelper null, and the null is returned.
                default:
                    break;
            }

            return xmlHelper;
        }

        #endregion

        #region 외부 함수

        #region 오브젝트 리스트 관련

        #region 전체 객체 조회

        /// <summary>
        /// Returns whatever the group's RecvBitrateList yields, with no copy made in this method.
        /// For an unknown group it returns a new empty list rather than null; GetAllObjects below
        /// follows the same rule.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllRecvBitrate(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if ( null != serverGroup)
            {
                return serverGroup.RecvBitrateList;
            }
            else
            {
                return new List<VNP_BASE_UNIT>();
            }
        }

        public List<VNP_BASE_UNIT> GetAllObjects(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if ( null != serverGroup)
            {
                return serverGroup.ObjList;
            }
            else
            {
                return new List<VNP_BASE_UNIT>();
            }
        }

        /// <summary>
        /// Null when no group has this ID, otherwise the group's own version string.
        /// </summary>
        public string GetVersion(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetVersion();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// NVR 구조체 가져오기
        /// </summary>
        /// <param name="serverGroupID"></param>
        /// <returns></returns>
        public VNP_NVR GetNVR(int serverGroupID)
        {
            // Returns the group's NVR object, or null for an unknown group.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetNVR();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 오브젝트 구조체 가져오기
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public VNP_BASE_UNIT GetObject(int serverGroupID, uint objectID)
        {
            // This overload wraps the lookup in a catch-all, so any exception from the group's
            // GetObject also yields null; the other overloads let exceptions through. The Request
            // methods below that fetch an object by ID use this overload.
            try
            {
                ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

                if (null != serverGroup)
                {
                    return serverGroup.GetObject(objectID);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 오브젝트 구조체 가져오기
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public VNP_BASE_UNIT GetObject(int serverGroupID, uint objectID, byte type, byte subType)
        {
            // Looks the object up by ID together with the type and sub-type bytes; null when the
            // group is missing.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetObject(objectID, type, subType);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 오브젝트 구조체 가져오기
        /// </summary>
        /// <param name="objectID2"></param>
        /// <returns></returns>
        public VNP_BASE_UNIT GetObject(int serverGroupID, byte[] objectID2)
        {
            // Byte-array key variant; the array is passed to the group unchanged.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetObject(objectID2);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region 객체 리스트 조회

        /// <summary>
        /// 전체 스토리지 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllStorageServers(int serverGroupID)
        {
            // From here on the list queries differ only in the group method they call. Each
            // returns that method's list, or null rather than an empty list when the group ID is
            // unknown, so callers need a null check.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllStorageServers();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 디바이스 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllDevices(int serverGroupID)
        {
            // Returns all devices of the group, or null for an unknown group.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllDevices();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 카메라 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllCameras(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllCameras();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 카메라 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllCameras(int serverGroupID, uint deviceID)
        {
            // Narrows the camera list to one device ID, delegated to the group.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllCameras(deviceID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 비디오 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllVideos(int serverGroupID, uint cameraID)
        {
            // Video entries under one camera ID.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllVideos(cameraID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// NTP서버 조회
        /// </summary>
        /// <returns></returns>
        public VNP_BASE_UNIT GetNtpServer(int serverGroupID)
        {
            // Returns a single unit rather than a list; null when the group is unknown.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetNtpServer();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 알람인 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(int serverGroupID, uint deviceID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllAlarmIns(deviceID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// UIDs of cameras granted to the given user group, or null for an unknown group.
        /// </summary>
        public List<uint> GetAllAuthCamera(int serverGroupID, uint userGroupUID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllAuthCamera(userGroupUID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 카메라 알람인 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(int serverGroupID, uint cameraID, byte type)
        {
            // Alarm inputs for a camera, filtered by the type byte in the group's lookup.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllAlarmIns(cameraID, type);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 이메일 카메라 알람인 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(int serverGroupID, uint cameraID, uint emailID, byte type)
        {
            // Adds an email ID to the camera and type filter.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllAlarmIns(cameraID, emailID, type);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 알람아웃 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllAlarmOuts(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllAlarmOuts();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 레이아웃 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllLayouts(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllLayouts();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 스케쥴 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllSchedules(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllSchedules();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 스케쥴 라인 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllScheduleLines(int serverGroupID, uint scheduleID)
        {
            // Schedule lines for one schedule ID; the remote-backup variant below takes the same
            // key.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllScheduleLines(scheduleID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 스케쥴 라인 원격저장 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(int serverGroupID, uint scheduleID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllScheduleRemoteBackupLines(scheduleID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 휴일 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllHolidays(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllHolidays();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 이메일 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllEmails(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEmails();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Email receivers, CC entries and email cameras are each scoped by an email ID.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllEmailReceivers(int serverGroupID, uint emailID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEmailReceivers(emailID);
            }
            else
            {
                return null;
            }
        }

        public List<VNP_BASE_UNIT> GetAllEmailCCs(int serverGroupID, uint emailID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEmailCCs(emailID);
            }
            else
            {
                return null;
            }
        }

        public List<VNP_BASE_UNIT> GetAllEmailCameras(int serverGroupID, uint emailID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEmailCameras(emailID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 이메일 카메라 알람 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllEmailCameraAlrams(int serverGroupID, uint emailID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEmailCameraAlrams(emailID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 백업 CMD_SUB_COMMON 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllBackupCommon(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllBackupCommon();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 백업스케쥴 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllBackupSchedules(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllBackupSchedules();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 원격저장장치 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllBackupRemotes(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllBackupRemotes();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 사용자 그룹 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllUserGroups(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllUserGroups();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 사용자 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllUsers(int serverGroupID, uint userGroupID)
        {
            // Users are listed per user group ID.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllUsers(userGroupID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 디스크 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllDiskInfos(int serverGroupID)
        {
            // Disk info entries, or null when the group is unknown.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllDiskInfos();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 Ip 필터 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllIpFilters(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllIpFilters();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 Sp 리스트 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllDeviceSps(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllDeviceSps();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 벤더 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllVendors(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllVendors();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 Event Sound 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllEventSounds(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEventSounds();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 전체 Event Sound File 조회
        /// </summary>
        /// <returns></returns>
        public List<VNP_BASE_UNIT> GetAllEventSoundFiles(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetAllEventSoundFiles();
            }
            else
            {
                return null;
            }
        }


        #endregion

        #region 하위 객체 리스트 조회

        public VNP_VIDEO_INFO GetVideoInfo(int serverGroupID, uint cameraID, VideoSource source)
        {
            // A camera ID of 0 is rejected before any group lookup and gives null.
            if(cameraID == 0)
            {
                return null;
            }

            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetVideoInfo(cameraID, source);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Codec list for one camera UID; null when the group is missing.
        /// </summary>
        public List<VNP_CODEC_INFO> GetCodecType(int serverGroupID, uint cameraUid)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                return serverGroup.GetCodecType(cameraUid);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #endregion

        #region 카메라 제어 관련

        #region 미디어

        /// <summary>
        /// 미디어 아이디로 타일 아이디 가져오기
        /// </summary>
        /// <param name="mid"></param>
        /// <returns></returns>
        public int GetTileID(uint mid)
        {
            // Keeps the low 6 bits of the media ID, giving 0 to 63. For example, 130 & 0x3f = 2
            // and 64 & 0x3f = 0, so IDs 64 apart map to the same tile ID.
            return (int)(mid & 0x3f);
        }

        /// <summary>
        /// 비디오 아이템 가져오기
        /// </summary>
        /// <param name="mediaID"></param>
        /// <returns></returns>
        public MediaItem GetMediaItem(int mediaID)
        {
            // Linear scan over a snapshot of the tiles for the first one with this media ID; null
            // when none matches.
            List<MediaTile> objectList = MediaList.Values.ToList();

            foreach (MediaTile region in objectList)
            {
                if (null != region && region.mediaID == mediaID)
                {
                    // _tileID receives the tile's media ID, not its session ID and not the low-bit
                    // value from GetTileID.
                    return new MediaItem() { _tileID = region.mediaID, _serverGroupID = region.serverGroupID, _cameraID = region.cameraUID, _mediaType = (int)region.mediaType };
                }
            }

            return null;
        }

        #endregion

        public void GetTimezoneInfo(int serverGroupID, uint objectID, ref VNP_RES_TIMEZONE_INFO timeZoneInfo)
        {
        }

        public void GetTimezoneInfo(int serverGroupID, uint objectID, ref int timezone, ref byte daylight)
        {
            // Fills timezone and daylight through the group. For an unknown group both ref
            // arguments keep the values the caller passed in.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.GetTimezoneInfo(objectID, ref timezone, ref daylight);
            }
        }

        public void GetTimezoneInfo(int tileID, ref int timezone, ref byte daylight)
        {
        }

        /// <summary>
        /// PTZ 프리셋 리스트 가져오기
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="presetList"></param>
        public void GetPreset(int serverGroupID, uint cameraID, out int count, out int[] presetList)
        {
            // The outputs start as 0 and null, so an unknown group yields no presets. Otherwise
            // count always equals the array length.
            count = 0;
            presetList = null;

            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                presetList = serverGroup.GetPreset(cameraID).ToArray();
                count = presetList.Length;
            }
        }

        #endregion

        #region 시스템 제어 관련

        /// <summary>
        /// 전체 객체정보 조회 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestObjectList(int serverGroupID, ushort seq)
        {
            // Uses the caller's seq; most requests in this region take theirs from Seq.Increment
            // instead.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_ALL_OBJ_LIST, seq);
            }
        }

        /// <summary>
        /// 스토리지 서버 디스크 정보 조회
        /// </summary>
        /// <param name="serverGroupID"></param>
        /// <param name="serverID"></param>
        public void RequestDiskInfoList(int serverGroupID, uint serverID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The object is fetched through the catch-all GetObject overload and cast with as,
                // so the payload's uid and type come from the cached NVR entry for serverID.
                VNP_NVR vnpNvr = GetObject(serverGroupID, serverID) as VNP_NVR;

                XMLHelper xmlHelper = new XMLHelper("RequestDiskInfoList");
                xmlHelper.SetAttribute("uid", vnpNvr.uid);
                xmlHelper.SetAttribute("type", (short)vnpNvr.type);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_DISK_ALLOC, sendBytes, Seq.Increment());
            }
        }

        public void RequestSystemInformation(int serverGroupID, uint serverID, byte subType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                VNP_NVR vnpNvr = GetObject(serverGroupID, serverID) as VNP_NVR;

                XMLHelper xmlHelper = new XMLHelper("RequestSystemInformation");
                xmlHelper.SetAttribute("uid", vnpNvr.uid);
                xmlHelper.SetAttribute("type", (short)vnpNvr.type);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // subType is cast straight to the sub-command enum, so whatever byte the caller
                // passes becomes the sub-command of this CMD_GET_OBJECT request.
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_OBJECT, (VNPE_SUB_COMMAND_ID)subType, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 스토리지 서버 자동검색 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestStorageServerAutoScan(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Sends no payload: only the command, the NVR sub-command and a fresh sequence
                // number.
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_AUTO_SCAN, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, Seq.Increment());
            }
        }

        /// <summary>
        /// 디바이스 자동검색 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestDeviceAutoScan(int serverGroupID, int duration)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("DEVICE_SCAN");
                // duration is sent as scan_waittime on the DEVICE_SCAN root.
                xmlHelper.SetAttribute("scan_waittime", duration);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_AUTO_SCAN, VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 디바이스 Ip 설치 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestDeviceIpInstall(int serverGroupID, VNP_DEVICE_IPINSTALL deviceIpInstall)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("DEVICE_IP_INSTALL");
                xmlHelper.SetAttribute("vendor_name", deviceIpInstall.vendor_name);
                xmlHelper.SetAttribute("model_name", deviceIpInstall.model_name);
                xmlHelper.SetAttribute("device_name", deviceIpInstall.device_name);
                xmlHelper.SetAttribute("mac_addr", deviceIpInstall.mac_addr);
                xmlHelper.SetAttribute("ip_addr", deviceIpInstall.ip_addr);
                xmlHelper.SetAttribute("subnet_addr", deviceIpInstall.subnet_addr);
                xmlHelper.SetAttribute("gateway_addr", deviceIpInstall.gateway_addr);
                xmlHelper.SetAttribute("port", deviceIpInstall.port);
                xmlHelper.SetAttribute("http_port", deviceIpInstall.http_port);
                // The password bytes are converted to a string and passed through
                // Encrypt.EncryptString; only the encrypted form goes into the XML.
                xmlHelper.SetAttribute("password", Encrypt.EncryptString(ObjectByteArrayConverter.ByteArrayToString(deviceIpInstall.password)));

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_IP_INSTALL, VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 환경설정 가져오기 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestConfigImport(int serverGroupID, uint objectID, uint items, byte[] filePath, FileStream stream)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Only an object whose type is NVR is imported. Any other type, or an unknown
                // objectID, sends nothing.
                VNP_BASE_UNIT retInfo = GetObject(serverGroupID, objectID);

                if (retInfo != null)
                {
                    VNPE_DEVICE_TYPE deviceType = (VNPE_DEVICE_TYPE)retInfo.type;

                    if (deviceType == VNPE_DEVICE_TYPE.VNP_OTYPE_NVR)
                    {
                        Stream readStream = stream as Stream;

                        XMLHelper xmlHelper = new XMLHelper("RequestConfigImport");
                        xmlHelper.SetAttribute("type", (short)retInfo.type);
                        // file_size is the stream's total Length, taken before any bytes are read.
                        xmlHelper.SetAttribute("file_size", readStream.Length);
                        xmlHelper.SetAttribute("item", items);
                        xmlHelper.SetAttribute("file_name", ObjectByteArrayConverter.ByteArrayToString(filePath));

                        if (retInfo.type == (short)VNPE_DEVICE_TYPE.VNP_OTYPE_NVR)
                        {
                            VNP_NVR nvr = retInfo as VNP_NVR;

                            if (null != nvr)
                            {
                                xmlHelper.SetAttribute("uid", nvr.uid);
                            }
                        }

                        byte[] sendBytes = xmlHelper.XmlToArray();

                        // The whole file is buffered in one array of Length bytes. It is then sent
                        // as a second payload after the XML header.
                        byte[] byteContentData = new byte[readStream.Length];

                        readStream.Read(byteContentData, 0, byteContentData.Length);

                        // The stream passed in is closed here, so callers cannot use it after this
                        // call.
                        readStream.Close();

                        serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_CONFIG_IMPORT, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, sendBytes, byteContentData, Seq.Increment());
                    }
                }
            }
        }

        /// <summary>
        /// 환경설정 내보내기 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestConfigExport(int serverGroupID, uint objectID, byte[] filePath)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                VNP_BASE_UNIT retInfo = GetObject(serverGroupID, objectID);

                // Export sends only the target file name, and only for an object that exists and
                // is an NVR.
                if(retInfo != null && retInfo.type == (short)VNPE_DEVICE_TYPE.VNP_OTYPE_NVR)
                {
                    XMLHelper xmlHelper = new XMLHelper("RequestConfigExport");
                    xmlHelper.SetAttribute("file_name", ObjectByteArrayConverter.ByteArrayToString(filePath));

                    byte[] sendBytes = xmlHelper.XmlToArray();

                    serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_CONFIG_EXPORT, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, sendBytes, Seq.Increment());
                }
            }
        }

        /// <summary>
        /// 시스템 초기화 설치 요청
        /// </summary>
        public void RequestSystemInitialization(int serverGroupID, int items)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The group's RequestSystemInitialization runs before the CMD_SYSTEM_INIT message
                // is sent, so its effect on the group comes first.
                serverGroup.RequestSystemInitialization(items);

                XMLHelper xmlHelper = new XMLHelper("RequestSystemInitialization");
                xmlHelper.SetAttribute("initialize_item", items);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_SYSTEM_INIT, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// NTP서버 시작 요청
        /// </summary>
        public void RequestNtpServerStart(int serverGroupID)
        {
            // NTP start and stop carry neither a payload nor a sub-command.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_NTP_SERVER_START, Seq.Increment());
            }
        }

        /// <summary>
        /// NTP서버 종료 요청
        /// </summary>
        public void RequestNtpServerStop(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_NTP_SERVER_STOP, Seq.Increment());
            }
        }

        /// <summary>
        /// 로그조회 요청
        /// </summary>
        public void RequestLogSearch(int serverGroupID, uint serverID, int startTime, int endTime, int items)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // serverID goes out as storage_uid, and the times and log filter mask pass through
                // unchanged. RequestDeleteLogSearchResults sends the same attributes under
                // CMD_LOG_DELETE.
                XMLHelper xmlHelper = new XMLHelper("SYSTEM_LOG");
                xmlHelper.SetAttribute("storage_uid", serverID);
                xmlHelper.SetAttribute("start_time", startTime);
                xmlHelper.SetAttribute("end_time", endTime);
                xmlHelper.SetAttribute("log_filter", items);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_LOG_SEARCH, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 로그조회 삭제
        /// </summary>
        public void RequestDeleteLogSearchResults(int serverGroupID, uint serverID, int startTime, int endTime, int items)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("DeleteLogSearchResults");
                xmlHelper.SetAttribute("storage_uid", serverID);
                xmlHelper.SetAttribute("start_time", startTime);
                xmlHelper.SetAttribute("end_time", endTime);
                xmlHelper.SetAttribute("log_filter", items);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_LOG_DELETE, VNPE_SUB_COMMAND_ID.CMD_SUB_NVR, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 객체 생성 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestCreateObject<T>(int serverGroupID, T obj, byte subType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The payload comes from GetXMLHelper, and XmlToArray is called on its result
                // directly. subType must therefore be one GetXMLHelper handles for obj's type.
                byte[] sendBytes = GetXMLHelper(serverGroup, obj, subType).XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_ADD_OBJECT, (VNPE_SUB_COMMAND_ID)subType, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 객체 삭제 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestDeleteObject(int serverGroupID, VNP_BASE_UNIT obj, byte subType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Deletion identifies the object by uid and type alone; subType only selects the
                // sub-command.
                XMLHelper xmlHelper = new XMLHelper("DeleteObject");
                xmlHelper.SetAttribute("uid", obj.uid);
                xmlHelper.SetAttribute("type", (short)obj.type);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_DELETE_OBJECT, (VNPE_SUB_COMMAND_ID)subType, sendBytes, Seq.Increment());
            }
        }

        public void RequestChangeUserGroup(int serverGroupID, VNP_USER user, List<uint> authCamera)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Always sent as CMD_UPDATE_OBJECT with the user-group sub-command, even though
                // the payload root is USER.
                XMLHelper xmlHelper = new XMLHelper("USER");

                xmlHelper.SetAttribute("uid", user.uid);
                xmlHelper.SetAttribute("type", (short)user.type);
                xmlHelper.SetAttribute("name", ObjectByteArrayConverter.ByteArrayToString(user.name));
                xmlHelper.SetAttribute("description", ObjectByteArrayConverter.ByteArrayToString(user.description));
                xmlHelper.SetAttribute("depth_l", (short)user.depth_l);
                xmlHelper.SetAttribute("parent_l_uid", user.parent_l_uid);
                // The user's password is encrypted the same way as in the device IP install
                // request.
                xmlHelper.SetAttribute("password", Encrypt.EncryptString(ObjectByteArrayConverter.ByteArrayToString(user.password)));
                xmlHelper.SetAttribute("phone", user.phone);
                xmlHelper.SetAttribute("email", user.email);
                xmlHelper.SetAttribute("func_permission", user.func_permission);
                // auth_cam_count equals the number of CAMERA children written below, one per UID
                // in authCamera. An empty list gives 0 and no children.
                xmlHelper.SetAttribute("auth_cam_count", authCamera.Count);

                foreach (uint temp in authCamera)
                {
                    xmlHelper.BeginNode("CAMERA");
                    xmlHelper.SetAttribute("uid", temp);
                    xmlHelper.EndNode();
                }

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_USERGROUP, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 이메일 테스트 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestTestEmail(int serverGroupID, List<VNP_BASE_UNIT> list)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Builds the same EMAIL tree as the list case of CMD_SUB_EMAIL in GetXMLHelper;
                // only the command sent differs.
                VNP_BASE_UNIT email = list.Find(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL);

                List<VNP_BASE_UNIT> receiverList = list.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_RECEIVER);
                List<VNP_BASE_UNIT> ccList = list.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_CC);
                List<VNP_BASE_UNIT> actionRuleList = list.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_ACTION_RULE);

                XMLHelper xmlHelper = XMLHelperEx.ObjToXml(email, "EMAIL");

                foreach (VNP_BASE_UNIT cmdCommon in receiverList)
                {
                    xmlHelper.BeginNode("RECEIVER", cmdCommon);
                    xmlHelper.EndNode();
                }

                foreach (VNP_BASE_UNIT cmdCommon in ccList)
                {
                    xmlHelper.BeginNode("CC", cmdCommon);
                    xmlHelper.EndNode();
                }

                foreach (VNP_BASE_UNIT region in actionRuleList)
                {
                    VNP_BASE_UNIT camera = region;

                    xmlHelper.BeginNode("CAMERA", camera);

                    // Alarms are matched to an action rule through email_uid. The type test runs
                    // first, so the cast only applies to email-alarm units.
                    List<VNP_BASE_UNIT> cameraAlarmList = list.FindAll(item => item.type == (int)VNPE_DEVICE_TYPE.VNP_OTYPE_EMAIL_ALARM && ((VNP_EMAIL_CAMERA_ALARM)item).email_uid == camera.uid);

                    foreach (VNP_BASE_UNIT region2 in cameraAlarmList)
                    {
                        xmlHelper.BeginNode("ALARM", region2);
                        xmlHelper.EndNode();
                    }

                    xmlHelper.EndNode();
                }

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_EMAIL_TEST, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// DDNS 테스트 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestTestDDNS(int serverGroupID, VNP_DDNS_INFO DDNSInfo)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The DDNS settings under test are nested inside the group's cached NVR. As in
                // GetXMLHelper, the NVR is fetched with the numeric value of CMD_SUB_NVR_REGISTER
                // as the object ID.
                XMLHelper xmlHelper = XMLHelperEx.ObjToXml(serverGroup.GetObject((uint)VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_REGISTER) as VNP_NVR, "NVR");

                xmlHelper.BeginNode("DDNS_INFO", DDNSInfo);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_DDNS_TEST, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 수동백업 예측 사이즈 요청
        /// </summary>
        public void RequestCalculateManualBackupSize(int serverGroupID, uint[] cameraIDs, int startTime, int endTime, byte fileFormat)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("CalculateManualBackupSize");
                xmlHelper.SetAttribute("range_start_time", startTime);
                xmlHelper.SetAttribute("range_end_time", endTime);
                xmlHelper.SetAttribute("file_format", (short)fileFormat);

                // Writes one CAMERA node per ID. RequestManualBackup uses the same shape, adding
                // the device and path attributes.
                foreach (uint cameraID in cameraIDs)
                {
                    xmlHelper.BeginNode("CAMERA");
                    xmlHelper.SetAttribute("uid", cameraID);
                    xmlHelper.EndNode();
                }

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_BACKUP_CALCULATE, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 수동백업 요청
        /// </summary>
        public void RequestManualBackup(int serverGroupID, uint[] cameraIDs, int startTime, int endTime, byte device, byte[] filePath, byte fileFormat)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Unlike the size estimate, the manual backup also sends the target device and a
                // path converted from bytes.
                XMLHelper xmlHelper = new XMLHelper("BACKUP_MANUAL");
                xmlHelper.SetAttribute("range_start_time", startTime);
                xmlHelper.SetAttribute("range_end_time", endTime);
                xmlHelper.SetAttribute("file_format", (short)fileFormat);
                xmlHelper.SetAttribute("device", (short)device);
                xmlHelper.SetAttribute("path", ObjectByteArrayConverter.ByteArrayToString(filePath));

                foreach (uint cameraID in cameraIDs)
                {
                    xmlHelper.BeginNode("CAMERA");
                    xmlHelper.SetAttribute("uid", cameraID);
                    xmlHelper.EndNode();
                }

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_BACKUP_MANUAL, sendBytes, Seq.Increment());
            }
        }

        public void RequestCancelManualBackup(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Cancel carries no payload, only the command and a fresh sequence number.
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_BACKUP_CANCEL, Seq.Increment());
            }
        }

        /// <summary>
        /// 녹화파일 지우기 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestDeleteRecordingFiles(int serverGroupID, VNP_DEVICE device)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Recording deletion identifies the device by uid and type only.
                XMLHelper xmlHelper = new XMLHelper("DeleteRecordingFiles");
                xmlHelper.SetAttribute("uid", device.uid);
                xmlHelper.SetAttribute("type", (short)device.type);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_DELETE_RECORD_DATA, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// 자동 디스크 재분배 요청
        /// </summary>
        /// <param name="serverGroupID"></param>
        public void RequestAutoDiskDistribution(int serverGroupID, bool applyAll)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Sends the auto-distribution command with the camera-disk sub-command and no
                // payload.
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_AUTO_DISK_DIST, VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_DISK, Seq.Increment());
            }
        }

        /// <summary>
        /// 카메라 재접속 요청
        /// </summary>
        /// <param name="deviceID"></param>
        public void RequestDeviceConnection(int serverGroupID, uint deviceID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // A missing object or one that is not a VNP_DEVICE ends the call before anything
                // is sent.
                VNP_DEVICE device = GetObject(serverGroupID, deviceID) as VNP_DEVICE;

                if (null == device)
                {
                    return;
                }

                // reconnect is set to 1 on the object GetObject returned, before it is serialized.
                device.reconnect = 1;

                // The device is marshalled into a buffer sized by Marshal.SizeOf for VNP_DEVICE,
                // and the XMLHelper is built from those raw bytes starting at offset 0.
                // RequestDeviceReconnection serializes the same kind of object through ObjToXml
                // instead.
                byte[] byteData = new byte[Marshal.SizeOf(typeof(VNP_DEVICE))];
                ObjectByteArrayConverter.ObjectToByteArray(device, ref byteData);

                XMLHelper xmlHelper = new XMLHelper(byteData, 0);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_DEVICE_CONNECT, sendBytes, Seq.Increment());
            }
        }

        public void RequestDeviceReconnection(int serverGroupID, uint deviceID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                VNP_DEVICE device = GetObject(serverGroupID, deviceID) as VNP_DEVICE;

                if (null == device)
                {
                    return;
                }

                device.reconnect = 1;

                // The reconnect variant sends the device under a DEVICE root, built the same way
                // as GetXMLHelper's device case.
                XMLHelper xmlHelper = XMLHelperEx.ObjToXml(device, "DEVICE");

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_DEVICE_RECONNECT, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// The timezone, setup-auth and ABS setup-auth requests carry only the command and a fresh
        /// sequence number.
        /// </summary>
        public void RequestGetTimeZoneInformation(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_TIMEZONE_INFO, Seq.Increment());
            }
        }

        public void RequestGetSetupAuth(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_SETUP_AUTH, Seq.Increment());
            }
        }

        public void RequestRetSetupAuth(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_RET_SETUP_AUTH, Seq.Increment());
            }
        }

        public void RequestGetABSSetupAuth(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.RequestMaster(VNPE_COMMAND_ID.CMD_GET_ABS_SETUP_AUTH, Seq.Increment());
            }
        }

        /// <summary>
        /// Master 서버 검색 요청
        /// </summary>
        public void RequestMasterServerAutoScan(int nScanDuration)
        {
            // Search results come back asynchronously through the handler attached in the
            // constructor, not as a return value.
            AutoSearchMaster.SerchMasterServer(nScanDuration);
        }

        /// <summary>
        /// 펌웨어 업데이트 요청
        /// </summary>
        public void RequestFirmwareUpgrade(int serverGroupID, uint objectID, byte[] filePath, byte[] fileData, ushort seq)
        {
            ServerGroup _serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != _serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("SW_UPGRADE");
                xmlHelper.SetAttribute("uid", objectID);
                // file_size is the length of the byte array passed in, which is sent whole as the
                // second payload.
                xmlHelper.SetAttribute("file_size", fileData.Length);
                xmlHelper.SetAttribute("file_name", ObjectByteArrayConverter.ByteArrayToString(filePath));

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Firmware goes to the storage channel rather than the master, with the caller's
                // seq.
                _serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_SW_UPGRADE, sendBytes, fileData, seq);
            }
        }

        #endregion

        #region 미디어 제어 관련

        /// <summary>
        /// Allocates a media session ID that is not currently a key in MediaList. The group's
        /// storage control session ID fills the upper 16 bits and the low part is the counter
        /// nMedia, offset by 32768 for search and 16384 for backup. For example, with
        /// StorageControlSessionID 3 and nMedia 5, live gives 196613 (0x30005), search 229381 and
        /// backup 212997.
        /// </summary>
        private uint GetMediaSessionID(ServerGroup serverGroup, VNP_MREQ_MTYPE mediaType)
        {
            uint mediaSession = 0;

            // The key set is copied once, so the collision check below sees the table as it was at
            // this point.
            List<uint> objectList = MediaList.Keys.ToList();

            // Retries with the next counter value while the built ID is already a key. For a media
            // type outside the switch, mediaSession keeps its previous value, which is 0 on the
            // first pass.
            do
            {
                switch (mediaType)
                {
                    case VNP_MREQ_MTYPE.MREQ_LIVE:
                        mediaSession = (serverGroup.StorageControlSessionID << 16) + (nMedia);
                        break;
                    case VNP_MREQ_MTYPE.MREQ_SEARCH:
                        mediaSession = (serverGroup.StorageControlSessionID << 16) + 32768 + (nMedia);
                        break;
                    case VNP_MREQ_MTYPE.MREQ_BACKUP:
                        mediaSession = (serverGroup.StorageControlSessionID << 16) + 16384 + (nMedia);
                        break;
                }



                // nMedia advances after every attempt and wraps from 65535 back to 0, so the next
                // call starts past the ID just returned.
                if (nMedia >= 65535)
                {
                    nMedia = 0;
                }
                else
                {
                    nMedia++;
                }

            } while (objectList.Contains(mediaSession));

            NiwDebug.WriteLine("GetMediaSession : " + mediaSession);

            return mediaSession;
        }

        /// <summary>
        /// Returns 0 if the group or camera is unknown, -2 when a live request is made for a media
        /// ID already bound to a tile, and -1 once the start request is sent. A non-live request
        /// for a media ID already in use first closes that session, then binds the media ID to the
        /// new one.
        /// </summary>
        public int RequestMediaOpen(int serverGroupID, uint mediaID, uint cameraID, uint profile, int mediaType, int startTime, int endTime, int recordingIndex, int track_id, bool listen, int pause, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                VNP_CAMERA camera = serverGroup.GetObject(cameraID) as VNP_CAMERA;

                if (null != camera)
                {
                    // The session ID is allocated before the lock on MediaList is taken.
                    uint mediaSessionID = GetMediaSessionID(serverGroup, (VNP_MREQ_MTYPE)mediaType);

                    // RequestMediaClose below also locks MediaList. Monitor locks are re-entrant
                    // for the same thread, so calling it inside this block does not block.
                    lock (MediaList)
                    {
                        List<MediaTile> mediaInfoList = MediaList.Values.ToList();

                        foreach (MediaTile region in mediaInfoList)
                        {
                            // mediaSessionID != 0 is part of the match, so a zero session ID skips
                            // the already-open handling entirely.
                            if (null != region && region.mediaID == mediaID && mediaSessionID != 0)
                            {
                                // In live mode an existing binding wins: the method returns -2
                                // without sending a request or changing MediaList.
                                if ((int)VNPE_VIDEO_MODE.VNPE_VMODE_LIVE == mediaType)
                                {
                                    MediaItem item = new MediaItem();
                                    item._serverGroupID = serverGroupID;
                                    item._cameraID = cameraID;
                                    item._mediaType = mediaType;

                                    DeviceEventArgs deviceEvent = new DeviceEventArgs();
                                    deviceEvent.Seq = seq;
                                    deviceEvent.ResponseCode = ResponseCode.MediaOpen_OK;
                                    deviceEvent.Data = item;

                                    return -2;
                                }
                                else
                                {
                                    // In other modes the old session for this media ID is stopped
                                    // and removed with a fresh sequence number before the new tile
                                    // is stored.
                                    RequestMediaClose(region.serverGroupID, region.mediaID, Seq.Increment());
                                }
                                break;
                            }
                        }

                        // If the new session ID is already a key, that tile is overwritten in
                        // place; otherwise a new tile is added. Either way multicastMediaID starts
                        // at 0 until OnResponse records one.
                        if (MediaList.ContainsKey(mediaSessionID))
                        {
                            MediaTile mediaInfo = MediaList[mediaSessionID];
                            mediaInfo.serverGroupID = serverGroupID;
                            mediaInfo.mediaSessionID = mediaSessionID;
                            mediaInfo.cameraUID = cameraID;
                            mediaInfo.mediaID = mediaID;
                            mediaInfo.multicastMediaID = 0;
                            mediaInfo.mediaSessionID = mediaSessionID;
                            mediaInfo.mediaType = (VNP_MREQ_MTYPE)mediaType;
                        }
                        else
                        {
                            MediaTile mediaInfo = new MediaTile();
                            mediaInfo.serverGroupID = serverGroupID;
                            mediaInfo.mediaSessionID = mediaSessionID;
                            mediaInfo.cameraUID = cameraID;
                            mediaInfo.mediaID = mediaID;
                            mediaInfo.multicastMediaID = 0;
                            mediaInfo.mediaSessionID = mediaSessionID;
                            mediaInfo.mediaType = (VNP_MREQ_MTYPE)mediaType;

                            MediaList.Add(mediaSessionID, mediaInfo);
                        }
                    }

                    XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_REQUEST");

                    xmlHelper.SetAttribute("media_session_id", mediaSessionID);
                    xmlHelper.SetAttribute("parent_pid", camera.parent_p_uid);
                    xmlHelper.SetAttribute("uid", camera.uid);
                    // mtype and profile_id are cut to their low byte and sent as short, so a
                    // mediaType of 258 goes out as 2.
                    xmlHelper.SetAttribute("mtype", (short)(byte)mediaType);
                    // Live requests use the group's live protocol, and every other mode uses its
                    // search protocol.
                    xmlHelper.SetAttribute("protocol", (short)(mediaType == (int)VNPE_VIDEO_MODE.VNPE_VMODE_LIVE ? serverGroup.LiveMediaProtocol : serverGroup.SearchMediaProtocol));
                    xmlHelper.SetAttribute("cmd", (short)VNPE_MREQ_CMD.MREQ_CMD_START);
                    xmlHelper.SetAttribute("profile_id", (short)(byte)profile);
                    xmlHelper.SetAttribute("time_start", startTime);
                    xmlHelper.SetAttribute("time_end", endTime);
                    // recordingIndex is reinterpreted as unsigned, so -1 is sent as 4294967295.
                    xmlHelper.SetAttribute("record_id", (uint)recordingIndex);
                    xmlHelper.SetAttribute("track_id", track_id);
                    xmlHelper.SetAttribute("pause", pause);

                    xmlHelper.PrintDocument();

                    // Sent on the storage channel with the caller's seq. The MediaTile already
                    // exists at this point, so OnResponse can attach a multicast ID when the open
                    // succeeds.
                    serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_REQUEST, xmlHelper.XmlToArray(), seq);

                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Stops the first tile bound to mediaID: it sends STOP for that tile's session, drops its
        /// multicast mapping and removes it from MediaList. Returns -1 when a tile was closed and 0
        /// when no group or tile matched.
        /// </summary>
        public int RequestMediaClose(int serverGroupID, uint mediaID, ushort seq)
        {
            if (mediaID < 0)
            {
                return -2;
            }

            // The tile search does not filter on serverGroupID, and the STOP goes out through the
            // group looked up here.
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                uint mediaSessionID = 0;

                lock (MediaList)
                {
                    List<MediaTile> mediaInfoList = MediaList.Values.ToList();

                    foreach (MediaTile region in mediaInfoList)
                    {
                        if (null != region && region.mediaID == mediaID)
                        {
                            mediaSessionID = region.mediaSessionID;

                            XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_REQUEST");
                            xmlHelper.SetAttribute("media_session_id", (uint)region.mediaSessionID);
                            xmlHelper.SetAttribute("uid", (uint)region.cameraUID);
                            xmlHelper.SetAttribute("mtype", (short)(byte)region.mediaType);
                            xmlHelper.SetAttribute("cmd", (short)VNPE_MREQ_CMD.MREQ_CMD_STOP);

                            // Only the first matching tile gets a STOP, because of the break after
                            // it.
                            serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_REQUEST, xmlHelper.XmlToArray(), seq);
                            break;
                        }
                    }

                    // A session ID of 0 doubles as "not found", so removal only runs after a tile
                    // was matched above.
                    if (mediaSessionID > 0)
                    {
                        uint MediaId = MediaList[mediaSessionID].multicastMediaID;

                        // The removal uses the session's multicast ID, the key OnResponse stores
                        // multicast entries under, and only when the entry maps to this session.
                        if (MulticastMediaList.ContainsKey(MediaId) && MulticastMediaList[MediaId] == mediaSessionID)
                        {
                            MulticastMediaList.Remove(MediaId);
                        }

                        // The tile is removed after the multicast entry, because the multicast key
                        // is read from the tile first.
                        MediaList.Remove(mediaSessionID);

                        return -1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Looks up the tile by media ID, comparing the int argument with the tile's ID, and sends
        /// a playback control for its session. An unknown media ID or group sends nothing.
        /// </summary>
        public void RequestMediaControl(int mediaID, byte seekType, long seekTime, int recordingIndex, sbyte playbackSpeed, uint syncRequired, int trackID)
        {
            List<MediaTile> objectList = MediaList.Values.ToList();

            foreach (MediaTile tile in objectList)
            {
                if (null != tile && tile.mediaID == mediaID)
                {
                    ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == tile.serverGroupID);

                    if (null == serverGroup)
                    {
                        return;
                    }

                    XMLHelper xmlHelper = new XMLHelper("CMD_MEDIA_CONTROL");
                    // mid carries the internal session ID, not the caller's media ID.
                    xmlHelper.SetAttribute("mid", tile.mediaSessionID);
                    xmlHelper.SetAttribute("cmd", (short)seekType);
                    xmlHelper.SetAttribute("speed", (short)playbackSpeed);
                    xmlHelper.SetAttribute("time_pos", seekTime);
                    xmlHelper.SetAttribute("record_id", (uint)recordingIndex);
                    xmlHelper.SetAttribute("track_id", trackID);

                    // The sequence argument is the numeric value of MREQ_CMD_START, not a number
                    // from Seq.Increment or from the caller.
                    serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_CONTROL, xmlHelper.XmlToArray(), (ushort)VNPE_MREQ_CMD.MREQ_CMD_START);
                    break;
                }
            }
        }

        public void RequestStartRecording(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("RECORD");
                xmlHelper.SetAttribute("uid", cameraID);
                // Start and stop recording send the same RECORD shape and differ only in mode ON
                // or OFF. record_type is always the MACHINE_GUN bit.
                xmlHelper.SetAttribute("record_type", (int)VNPE_RECORD_TYPE_BIT.VNPE_RECORD_BIT_MACHINE_GUN);
                xmlHelper.SetAttribute("mode", (int)VNPE_RECORD_MODE.VNPE_RECORD_MODE_ON);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_RECORD, sendBytes, seq);
            }
        }

        /// <summary>
        /// Convenience overload that draws a fresh sequence number.
        /// </summary>
        public void RequestStartRecording(int serverGroupID, uint cameraID)
        {
            this.RequestStartRecording(serverGroupID, cameraID, Seq.Increment());
        }

        /// <summary>
        /// Resolves the media ID to its tile's group and camera, then starts recording with a fresh
        /// sequence number. An unknown media ID sends nothing.
        /// </summary>
        public void RequestStartRecording(int mediaID)
        {
            foreach (MediaTile tile in MediaList.Values.ToList())
            {
                if (null != tile && tile.mediaID == mediaID)
                {
                    this.RequestStartRecording(tile.serverGroupID, tile.cameraUID, Seq.Increment());
                    break;
                }
            }
        }


        public void RequestStopRecording(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("RECORD");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("record_type", (int)VNPE_RECORD_TYPE_BIT.VNPE_RECORD_BIT_MACHINE_GUN);
                xmlHelper.SetAttribute("mode", (int)VNPE_RECORD_MODE.VNPE_RECORD_MODE_OFF);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_RECORD, sendBytes, seq);
            }
        }

        public void RequestStopRecording(int serverGroupID, uint cameraID)
        {
            this.RequestStopRecording(serverGroupID, cameraID, Seq.Increment());
        }

        /// <summary>
        /// Stop counterpart of the media-ID overload above; only the first tile with this media ID
        /// is used.
        /// </summary>
        public void RequestStopRecording(int mediaID)
        {
            foreach (MediaTile tile in MediaList.Values.ToList())
            {
                if (null != tile && tile.mediaID == mediaID)
                {
                    this.RequestStopRecording(tile.serverGroupID, tile.cameraUID, Seq.Increment());
                    break;
                }
            }
        }

        /// <summary>
        /// 검색 권한 요청
        /// </summary>
        public void RequestSearchAuthority(int serverGroupID, uint serverID, bool state, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The token request sends a single byte: 16 when state is true and 17 when it is
                // false.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH_TOKEN, (byte)(state ? 16 : 17), seq);
            }
        }

        /// <summary>
        /// 날짜 검색 요청
        /// </summary>
        public void RequestDaySearch(int serverGroupID, uint[] cameraIDs, int mediaType, int startTime, int endTime, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("SEARCH_CALENDAR");
                // mode is 1 only when mediaType is exactly 8 and 0 otherwise. The time and event
                // searches apply the same rule.
                xmlHelper.SetAttribute("mode", mediaType == 8 ? 1 : 0);
                xmlHelper.SetAttribute("start", startTime);
                xmlHelper.SetAttribute("end", endTime);

                foreach (uint cameraID in cameraIDs)
                {
                    xmlHelper.BeginNode("CAMERA");
                    xmlHelper.SetAttribute("uid", cameraID);
                    xmlHelper.EndNode();
                }

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Calendar and time searches share the attribute layout and differ in root name,
                // track_id and sub-command.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH, VNPE_SEARCH_SUBCMD.CALENDAR_SEARCH, sendBytes, seq);
            }
        }

        /// <summary>
        /// 시간 검색 요청
        /// </summary>
        public void RequestTimeSearch(int serverGroupID, uint[] cameraIDs, int mediaType, int startTime, int endTime, int trackID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("SEARCH_TIME");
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

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH, VNPE_SEARCH_SUBCMD.DAYTIME_SEARCH, sendBytes, seq);
            }
        }

        /// <summary>
        /// 이벤트 검색 요청
        /// </summary>
        public void RequestEventSearch(int serverGroupID, uint[] cameraIDs, int mediaType, int eventType, int startTime, int endTime, int trackID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                uint ivEventType;

                // Maps selected event-type values to an IV event code: 65536→1, 512→2, 1024→4,
                // 2048→8, 4096→16, 8192→32. Any other value gives 0.
                switch (eventType)
                {
                    case 65536: ivEventType = 1; break;
                    case 8192: ivEventType = 32; break;
                    case 4096: ivEventType = 16; break;
                    case 2048: ivEventType = 8; break;
                    case 1024: ivEventType = 4; break;
                    case 512: ivEventType = 2; break;
                    default: ivEventType = 0; break;
                }

                // recordType stays 256 whenever an IV code was found. For example, eventType 2048
                // sends type 256 with iv_evt_type 8.
                uint recordType = 256;

                if (ivEventType == 0)
                {
                    // Only when no IV code matched is eventType read as a record-type enum and
                    // remapped. Because the first switch runs first, an enum member whose value is
                    // one of the six listed there never reaches this switch.
                    switch ((XNSE_IV_EVENT)eventType)
                    {
                        case XNSE_IV_EVENT.XNSE_RTYPE_NONE: recordType = 0; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_PANIC: recordType = 1; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_MOTION: recordType = 2; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_ALARM: recordType = 4; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_VIDEOLOSS: recordType = 8; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_MANUAL: recordType = 16; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_SCHEDULE: recordType = 32; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_EVENT: recordType = 64; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_BOOKMARK: recordType = 128; break;
                        // IV_EVENT and EVENT both map to 64.
                        case XNSE_IV_EVENT.XNSE_RTYPE_IV_EVENT: recordType = 64; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_TRACKING: recordType = 512; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_FACE_DECTION: recordType = 1024; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_NETWORK_DISCONNECT: recordType = 2048; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_NORMAL: recordType = 4096; break;
                        case XNSE_IV_EVENT.XNSE_RTYPE_AUDIO_DETECTION: recordType = 8192; break;
                        // Values that match no case pass through unchanged.
                        default: recordType = (uint)eventType; break;
                    }
                }

                // Uses the SEARCH_TIME root like RequestTimeSearch, adding type and iv_evt_type.
                // The EVENT_SEARCH sub-command is what sets it apart.
                XMLHelper xmlHelper = new XMLHelper("SEARCH_TIME");
                xmlHelper.SetAttribute("mode", mediaType == 8 ? 1 : 0);
                xmlHelper.SetAttribute("start", startTime);
                xmlHelper.SetAttribute("end", endTime);
                xmlHelper.SetAttribute("type", recordType);
                xmlHelper.SetAttribute("iv_evt_type", ivEventType);
                xmlHelper.SetAttribute("track_id", trackID);

                foreach (uint cameraID in cameraIDs)
                {
                    xmlHelper.BeginNode("CAMERA");
                    xmlHelper.SetAttribute("uid", cameraID);
                    xmlHelper.EndNode();
                }

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DATA_SEARCH, VNPE_SEARCH_SUBCMD.EVENT_SEARCH, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestChangeObject(int serverGroupID, object obj, byte subType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Object changes are handed to the group as they are; no payload is built here.
                serverGroup.ChangeObject(obj, subType);
            }
        }

        public void RequestChangeVideoSettings(int serverGroupID, VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Video settings are likewise passed to the group together with the source
                // selector.
                serverGroup.ChangeVideoSettings(videoSetting, videoSource);
            }
        }

        public void RequestChangeObject(int serverGroupID, byte[] objStruct, byte subType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Raw-bytes variant of the object change, forwarded with the same sub-type.
                serverGroup.ChangeObject(objStruct, subType);
            }
        }

        public void RequestChangeVideoSettings(int serverGroupID, byte[] videoSettingStructs, VideoSource source)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                serverGroup.ChangeVideoSettings(videoSettingStructs, source);
            }
        }

        public void RequestWindowsLogon(int serverGroupID, byte[] systemSettingStruct)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Forwards the raw system-setting bytes to the group.
                serverGroup.RequestWindowsLogon(systemSettingStruct);
            }
        }

        #region 디지털 타입 PTZ 제어

        /// <summary>
        /// PTZ 메뉴제어 요청
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="direction"></param>
        public void RequestPTZMenuControl(int serverGroupID, uint cameraID, byte direction)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                // The menu request sends direction as command_sub under PTZ_CONTROL on CMD_MENU
                // with a fresh sequence number.
                xmlHelper.SetAttribute("command_sub", (short)direction);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MENU, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// PTZ 제어 요청
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="direction"></param>
        /// <param name="speed"></param>
        public void RequestPTZControl(int serverGroupID, uint cameraID, byte direction, int speed)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)direction);
                // speed is sent as value next to the direction.
                xmlHelper.SetAttribute("value", speed);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// PTZ Power Control 요청
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="zoom"></param>
        public void RequestPowerPTZ(int serverGroupID, uint cameraID, int x, int y, uint zoom)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                // Power PTZ sends x, y and zoom values on CMD_PTZ_PWR.
                xmlHelper.SetAttribute("x", x);
                xmlHelper.SetAttribute("y", y);
                xmlHelper.SetAttribute("zoom", zoom);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_PWR, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// PTZ Power Control 요청
        /// </summary>
        /// <param name="cameraID"></param>
        public void RequestPowerPTZ_Zoom1x(int serverGroupID, uint cameraID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                // Zoom-to-1x needs only the camera uid.
                xmlHelper.SetAttribute("uid", cameraID);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_ZOOM_1x, sendBytes, Seq.Increment());
            }
        }

        public void RequestPowerPTZ_AreaZoom(int serverGroupID, uint cameraID, int x1, int y1, int x2, int y2, int tw, int th, int fw, int fh)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");

                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("x1", x1);
                xmlHelper.SetAttribute("y1", y1);
                xmlHelper.SetAttribute("x2", x2);
                xmlHelper.SetAttribute("y2", y2);
                // Besides the rectangle corners, the tile size and the frame size are both sent as
                // attributes.
                xmlHelper.SetAttribute("tile_width", tw);
                xmlHelper.SetAttribute("tile_height", th);
                xmlHelper.SetAttribute("frame_width", fw);
                xmlHelper.SetAttribute("frame_height", fh);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_AREA_ZOOM, sendBytes, Seq.Increment());
            }
        }

        public void RequestPowerPTZ_AreaZoomABS(int serverGroupID, uint cameraID, int pan, int tilt, int zoom, int reserved)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");

                xmlHelper.SetAttribute("uid", cameraID);
                // The absolute area zoom sends pan, tilt and zoom.
                xmlHelper.SetAttribute("pan", pan);
                xmlHelper.SetAttribute("tilt", tilt);
                xmlHelper.SetAttribute("zoom", zoom);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_AREA_ZOOM_ABSOLUTE, sendBytes, Seq.Increment());
            }
        }

        /// <summary>
        /// PTZ 프리셋 제어 요청
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        public void RequestPreset(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // The preset, auto-run, auto-pan, scan, pattern, swing and tour requests share one
                // payload: uid, command_sub from action, index and name. All of them use the
                // caller's seq, and only the command ID differs.
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PRESET, sendBytes, seq);
            }
        }

        /// <summary>
        /// AutoRun 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestAutoRun(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Auto-run uses the shared PTZ_CONTROL payload on CMD_PTZ_AUTORUN.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_AUTORUN, sendBytes, seq);
            }
        }

        /// <summary>
        /// AutoPan 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestAutoPan(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Auto-pan variant on CMD_AUTOPAN.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_AUTOPAN, sendBytes, seq);
            }
        }

        /// <summary>
        /// Scan 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestScan(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Scan variant on CMD_SCAN.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_SCAN, sendBytes, seq);
            }
        }

        /// <summary>
        /// Pattern 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestPattern(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Pattern variant on CMD_PATTERN.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PATTERN, sendBytes, seq);
            }
        }

        /// <summary>
        /// Swing 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestSwing(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Swing variant on CMD_PTZ_SWING.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_SWING, sendBytes, seq);
            }
        }

        /// <summary>
        /// Tour 제어요청 (IP5260)
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="action"></param>
        /// <param name="index"></param>
        /// <param name="name"></param>
        public void RequestTour(int serverGroupID, uint cameraID, byte action, int index, string name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("command_sub", (short)action);
                xmlHelper.SetAttribute("index", index);
                xmlHelper.SetAttribute("name", name);

                byte[] sendBytes = xmlHelper.XmlToArray();

                // Tour variant on CMD_PTZ_TOUR.
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_TOUR, sendBytes, seq);
            }
        }

        /// <summary>
        /// 경보 출력요청
        /// </summary>
        /// <param name="alarmOutID"></param>
        /// <param name="state"></param>
        public void RequestAlarmOutControl(int serverGroupID, uint alarmOutID, bool state, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("ALARM_OUT");
                xmlHelper.SetAttribute("uid", alarmOutID);
                // true sends the ON event status and false sends OFF.
                xmlHelper.SetAttribute("event_status", state ? (int)VNPE_EVENT_STATUS.VNPE_EVENT_ON : (int)VNPE_EVENT_STATUS.VNPE_EVENT_OFF);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_ALARM_OUT_CONTROL, sendBytes, seq);
            }
        }

        /// <summary>
        /// 양방향 음성 요청
        /// </summary>
        /// <param name="cameraID"></param>
        public void RequestTalk(int serverGroupID, uint cameraID, bool state, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("RequestTalk");
                xmlHelper.SetAttribute("uid", cameraID);
                // true sends the talk-on action and false sends talk-off.
                xmlHelper.SetAttribute("cmd", state ? (int)VNPE_MEDIA_TALK_ACTION.VNPE_MEDIA_TALK_ON : (int)VNPE_MEDIA_TALK_ACTION.VNPE_MEDIA_TALK_OFF);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_MEDIA_TALK_CONTROL, sendBytes, seq);
            }
        }

        /// <summary>
        /// 양방향 음성 보내기
        /// </summary>
        public void RequestSendAudioFrame(int serverGroupID, uint cameraID, byte[] frame)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                int sizeofHeader = Marshal.SizeOf(typeof(MEDIA_AUDIO_HEADER));

                // Frame bytes are handed to the group as they are, and framing and sending happen
                // in SendAudioFrame.
                serverGroup.SendAudioFrame(cameraID, frame);
            }
        }

        public void RequestReadyToPreset(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Forwarded to the group with no arguments.
                serverGroup.RequestReadyToPreset();
            }
        }

        /// <summary>
        /// 중복된 트랙을 미리 보여줍니다.
        /// </summary>
        /// <param name="serverGroupID"> </param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="seq"></param>
        public void RequestOverlapTrackNum(int serverGroupID, uint startTime, uint endTime, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("OVERLAP_TRACK");
                // The overlap query sends start and end as unsigned values.
                xmlHelper.SetAttribute("start", startTime);
                xmlHelper.SetAttribute("end", endTime);
                
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_OVERLAP_TRACK_NUM, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestExternalControl(int serverGroupID, uint cameraID, ushort type, ushort status, ushort index, char[] name, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("EXTERNAL_CONTROL");
                // Sends uid, type, status and index as attributes on CMD_EXTERNAL_CONTROL with the
                // caller's seq.
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("type", type);
                xmlHelper.SetAttribute("status", status);
                xmlHelper.SetAttribute("index", index);
                
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_EXTERNAL_CONTROL, xmlHelper.XmlToArray(), seq);
            }
        }
        
        public void RequestSetPTZPos(int serverGroupID, uint cameraID, int mode, int pan, int tilt, int zoom, int flip, int ceiling, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_SET_POS");
                // Sends an absolute pan, tilt and zoom position on CMD_PTZ_SET_POS with the
                // caller's seq.
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("pan", pan);
                xmlHelper.SetAttribute("tilt", tilt);
                xmlHelper.SetAttribute("zoom", zoom);
                
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_SET_POS, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestGetPTZPos(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_GET_POS");
                // The get-position requests carry only the camera uid; the reply comes back
                // through the group as a response.
                xmlHelper.SetAttribute("uid", cameraID);
     
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_GET_POS, xmlHelper.XmlToArray(), seq);
            }
        }
    
        public void RequestGetPtzPositionSpeed(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_GET_POS_SPEED");
                xmlHelper.SetAttribute("uid", cameraID);
     
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_GET_POS_SPEED, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestSetPtzPositionSpeed(int serverGroupID, uint cameraID, VNP_PTZ_POS vnpPtzPosition, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_SET_POS_SPEED");
                xmlHelper.SetAttribute("uid", cameraID);
                // pan, tilt, zoom and speed are copied from the position structure.
                xmlHelper.SetAttribute("pan", vnpPtzPosition.pan);
                xmlHelper.SetAttribute("tilt", vnpPtzPosition.tilt);
                xmlHelper.SetAttribute("zoom", vnpPtzPosition.zoom);
                xmlHelper.SetAttribute("speed", vnpPtzPosition.speed);

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_SET_POS_SPEED, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestGetIVRule(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("IV_RULE_INFO");
                // Requests the analytics rule info for one camera uid.
                xmlHelper.SetAttribute("uid", cameraID);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_GET_IV_RULE, sendBytes, seq);
            }
        }

        public void RequestGetDayNight(int serverGroupID, uint cameraID, uint mode, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("GET_DAY_NIGHT");
                xmlHelper.SetAttribute("uid", cameraID);
                // Get and set day/night send the same uid and mode pair and differ only in
                // command.
                xmlHelper.SetAttribute("mode", mode);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DAY_NIGHT_GET, sendBytes, seq);
            }
        }

        public void RequestSetDayNight(int serverGroupID, uint cameraID, uint mode, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("SET_DAY_NIGHT");
                xmlHelper.SetAttribute("uid", cameraID);
                xmlHelper.SetAttribute("mode", mode);

                byte[] sendBytes = xmlHelper.XmlToArray();

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_DAY_NIGHT_SET, sendBytes, seq);
            }
        }

        public void RequestGetPtzPositionSpeedFocus(int serverGroupID, uint cameraID, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_GET_POS_SPEED_FOCUS");
                xmlHelper.SetAttribute("uid", cameraID);
     
                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_GET_POS_SPEED_FOCUS, xmlHelper.XmlToArray(), seq);
            }
        }

        public void RequestSetPtzPositionSpeedFocus(int serverGroupID, uint cameraID, VNP_PTZ_POS_FOCUS vnpPtzPosition, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("PTZ_SET_POS_SPEED_FOCUS");
                xmlHelper.SetAttribute("uid", cameraID);
                // The focus variant adds the focus field to the position-speed payload.
                xmlHelper.SetAttribute("pan", vnpPtzPosition.pan);
                xmlHelper.SetAttribute("tilt", vnpPtzPosition.tilt);
                xmlHelper.SetAttribute("zoom", vnpPtzPosition.zoom);
                xmlHelper.SetAttribute("speed", vnpPtzPosition.speed);
                xmlHelper.SetAttribute("focus", vnpPtzPosition.focus);

                serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_PTZ_SET_POS_SPEED_FOCUS, xmlHelper.XmlToArray(), seq);
            }
        }

        public bool RequestGetSNMP(int serverGroupID, VNP_SNMP_INFO vnpSnmpInfo, ushort seq)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                XMLHelper xmlHelper = new XMLHelper("SNMP_INFO");
                // The only method in the class that returns RequestStorage's own result. It
                // returns false when the group ID is unknown.
                return serverGroup.RequestStorage(VNPE_COMMAND_ID.CMD_GET_SNMP, xmlHelper.XmlToArray(), seq);
            }

            return false;
        }

        #endregion

        #region 연결
        /// <summary>
        /// VODService 에 연결한다.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        public void Connect(int serverGroupID, string address, int controlPort, string userID, string password, VNPE_MODE clientMode, Enumerations.ConnectType connectType)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            // An existing group is disconnected first. Disconnect removes it from the list,
            // detaches Event and Response and disposes its timer, so a new group takes its place.
            if (null != serverGroup)
            {
                Disconnect(serverGroupID);
            }

            // The new group subscribes to all four callbacks and is added before connecting.
            serverGroup = new ServerGroup(serverGroupID);
            serverGroup.Event += new ServerGroup.DeviceEventSink(this.OnEvent);
            serverGroup.Response += new ServerGroup.DeviceEventSink(this.OnResponse);
            serverGroup.Video += new ServerGroup.MediaEventSink(this.OnVideo);
            serverGroup.Audio += new ServerGroup.MediaEventSink(this.OnAudio);

            // Added to the list before MasterConnect, so OnEvent, which finds the group by ID, can
            // resolve callbacks raised while connecting.
            _serverGroupList.Add(serverGroup);

            serverGroup.MasterConnect(address, controlPort, userID, password, clientMode, connectType);
        }

        /// <summary>
        /// VODService 와 연결을 해제한다.
        /// </summary>
        public void Disconnect(int serverGroupID)
        {
            ServerGroup serverGroup = _serverGroupList.Find(item => item.ServerGroupID == serverGroupID);

            if (null != serverGroup)
            {
                // Only Event and Response are detached here; Video and Audio stay attached to the
                // group being removed.
                serverGroup.Event -= new ServerGroup.DeviceEventSink(this.OnEvent);
                serverGroup.Response -= new ServerGroup.DeviceEventSink(this.OnResponse);

                // Every tile of this group is closed while the group is still in the list, because
                // RequestMediaClose looks the group up by ID. After the Remove below, the STOP
                // requests could not be sent.
                lock (MediaList)
                {
                    List<MediaTile> objectList = MediaList.Values.ToList();

                    foreach (MediaTile region in objectList)
                    {
                        if (null != region && region.serverGroupID == serverGroupID)
                        {
                            RequestMediaClose(region.serverGroupID, region.mediaID, Seq.Increment());
                        }
                    }
                }
                
                // The group's own Disconnect runs after the STOP requests, and then the group
                // leaves the list.
                serverGroup.Disconnect();
                
                _serverGroupList.Remove(serverGroup);
            }
        }

        #endregion

        #region PC 제어

        /// <summary>
        /// PC 시스템을 재시작 한다.
        /// </summary>
        public void Restart()
        {
            Process process = new Process();
            process.StartInfo.FileName = "ShutDown";
            // Runs the system shutdown command hidden with -f (force applications closed), -r
            // (restart) and -t 0 (no delay), so the machine reboots at once without a prompt.
            process.StartInfo.Arguments = "-f -r -t 0";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();
        }

        #endregion

        #endregion

        #endregion
    }
}
