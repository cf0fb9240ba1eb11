/*
 * Turns an incoming event packet into updates of the session's cached state and a DeviceEventArgs
 * raised through FireEvent. OnEvent checks the header, switches on the event id (and for object
 * updates on the sub-command in reserved1), and parses the bytes after the header as XML into
 * objects, video info, log items, RAID groups or an NTP status. The results are merged into shared
 * state (_objList, _videoInfoList, authCamera and NVR camera_activate arrays) before the matching
 * event is fired, so listeners see the updated cache. HasEventPayload guards the branches that
 * copy exactly evtHeader.length bytes out of the packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataMan.Structs;
using DataMan.Enumerations;
using DataMan.EventArgs;
using System.Runtime.InteropServices;
using DataMan.Utility;
using DataMan.Network;
using DataMan.Diagnostics;

namespace DataMan
{
    internal sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// Handles one received event packet. It returns early, without firing anything, when the
        /// packet is not a Packet&lt;VNP_EVT_HEADER&gt;, when the header check fails, for the
        /// listed ignored event ids, and when a declared payload length does not fit the buffer.
        /// Event ids not named in the switch fall through and are silently dropped.
        /// </summary>
        private void OnEvent(StateObject state)
        {
            // Runs before any check, so even a packet that is then dropped or ignored still counts
            // as received traffic for the session.
            base.UpdateLastRecvTick();
            // The 'as' cast yields null for any other packet type, and the whole method then does
            // nothing.
            Packet<VNP_EVT_HEADER> evtPacket = state.Packet as Packet<VNP_EVT_HEADER>;

            if (evtPacket != null)
            {
                VNP_EVT_HEADER evtHeader = evtPacket.PacketHeader;
                // Any header whose headerCRC field is not exactly 1 is logged and dropped before
                // dispatch.
                if (evtHeader.headerCRC != (uint)1)
                {
                    SolralixDebug.WriteLine("[SL][MCS][OnEvent] : headerCRC");
                    return;
                }

                SolralixDebug.WriteLine("===== [" + Address + ":" + Port + "] OnEvt.MCS : evt = " + ((VNPE_EVENT_ID)evtHeader.event_id).ToString() + ", sub_evt = " + ((VNPE_SUB_COMMAND_ID)evtHeader.reserved1).ToString() + ", len = " + evtHeader.length);

                // Branches fall into two payload styles. Object, log and disk branches parse
                // everything after the header, using the packet's total stream length. Video info,
                // NTP and RAID branches copy only evtHeader.length bytes and therefore validate
                // that length first.
                switch ((VNPE_EVENT_ID)evtHeader.event_id)
                {
                    // These ids are recognised but consumed with no state change and no event.
                    case VNPE_EVENT_ID.EVENT_NVR_AUTOSCAN:
                    case VNPE_EVENT_ID.EVENT_DEVICE_AUTOSCAN:
                    case VNPE_EVENT_ID.EVENT_DEVICE_IPINSTALL:
                    case VNPE_EVENT_ID.EVENT_MEDIA_INFO:
                    case VNPE_EVENT_ID.EVENT_IV_RULE_INFO:
                    case VNPE_EVENT_ID.EVENT_AREA_ZOOM_ID:
                    case VNPE_EVENT_ID.EVENT_PANORAMA_CREATED:
                    case VNPE_EVENT_ID.EVENT_SYSTEM_RESTART:
                    case VNPE_EVENT_ID.EVENT_LOGIN_USER_DELETED:
                        return;

                    // Carries no data. Listeners are only told that the port changed.
                    case VNPE_EVENT_ID.EVENT_HTTP_PORT_CHANGED:
                        base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.HttpPortChangeEvent });

                        break;
                    // Add and delete share one path. The parsed objects go through
                    // UpdateObjectList, which receives the objects as parsed and decides how each
                    // one is applied.
                    case VNPE_EVENT_ID.EVENT_OBJECT_ADD:
                    case VNPE_EVENT_ID.EVENT_OBJECT_DELETE:
                        List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                        List<VideoInfo> videoInfo = new List<VideoInfo>();
                        // The XML payload starts right after the fixed-size header, so the offset
                        // is the marshalled header size and the length is the rest of the stream.
                        ParseXmlList(ref objList, ref videoInfo, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                        // Parsed camera objects (type 4) carrying event_type 8 have their id
                        // cleared from the activation array of the storage server that holds them.
                        List<VNP_BASE_UNIT> cameras = objList.FindAll((VNP_BASE_UNIT obj) => obj.type == 4 && obj.event_type == 8);
                        if (cameras.Count > 0)
                        {
                            foreach (VNP_BASE_UNIT camera in cameras)
                            {
                                // A camera that resolves to no server, or to one that is not a
                                // VNP_NVR, is skipped.
                                VNP_NVR nvr = this.GetContainingStorageServer(camera.uid) as VNP_NVR;
                                if (nvr != null)
                                {
                                    // FindIndex returns only the first slot holding the uid, so
                                    // only that slot is zeroed. The slot itself stays in the
                                    // array, which keeps the positions of the other cameras
                                    // unchanged.
                                    int index = Array.FindIndex<uint>(nvr.camera_activate, (uint item) => item == camera.uid);
                                    if (index != -1)
                                    {
                                        nvr.camera_activate[index] = 0;
                                    }
                                }
                            }
                        }
                        // Activation slots are cleared before the merge and before the event, so
                        // handlers already see the cleared array. The event's Data is the parsed
                        // list only, not the full cached list.
                        UpdateObjectList(objList, videoInfo);
                        base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objList });
                        break;

                    case VNPE_EVENT_ID.EVENT_OBJECT_UPDATE:
                        // The sub-command travels in the header's reserved1 field, and reserved2
                        // is read further down as an extra parameter for storage-service events.
                        VNPE_SUB_COMMAND_ID sub_evt = (VNPE_SUB_COMMAND_ID)evtHeader.reserved1;
                        switch (sub_evt)
                        {
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                                // Refuses a declared length that is negative or runs past the
                                // received bytes, which would otherwise make the copy below throw.
                                if (!HasEventPayload(evtPacket, (long)evtHeader.length))
                                {
                                    SolralixDebug.WriteLine("[SL][MCS][OnEvent] : length");
                                    return;
                                }
                                // Copying the payload into its own buffer lets XMLHelper parse
                                // from offset 0.
                                byte[] bVideoInfo = new byte[evtHeader.length];
                                Array.Copy(evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), bVideoInfo, 0, bVideoInfo.Length);

                                // If the payload has no root element, nothing is cached, but
                                // VideoInfoChangeEvent is still fired below.
                                XMLHelper xmlVideoHelper = new XMLHelper(bVideoInfo, 0);
                                XMLHelper vinfo = xmlVideoHelper.GetRootXml();
                                if (vinfo != null)
                                {
                                    VideoInfo video = new VideoInfo()
                                    {
                                        VideoID = ObjectByteArrayConverter.ToUInt32(xmlVideoHelper.GetRootXml().GetAttribute("uid")),
                                        Data = vinfo.XmlToObj<VNP_VIDEO_INFO>()
                                    };

                                    // Codec data and its RESOLUTION children are optional. Without
                                    // a CODEC_INFO node, sCodecInfo keeps whatever XmlToObj left
                                    // in it.
                                    XMLHelper codec = vinfo.GetXmlByNames("CODEC_INFO");
                                    if (codec != null)
                                    {
                                        video.Data.sCodecInfo = codec.XmlToObj<VNP_CODEC_INFO>();

                                        foreach (XMLHelper resolution in codec.GetXmlsByNames("RESOLUTION"))
                                        {
                                            video.Data.sCodecInfo.resolutionList.Add(resolution.XmlToObj<VNP_RESOLUTION_INFO>());
                                        }
                                    }

                                    // Replaces the cached entry with the same VideoID or appends a
                                    // new one, so an update never adds a second entry for an id
                                    // already present.
                                    int index = _videoInfoList.FindIndex((VideoInfo obj) => obj.VideoID == video.VideoID);
                                    if (index >= 0)
                                    {
                                        _videoInfoList[index] = video;
                                    }
                                    else
                                    {
                                        _videoInfoList.Add(video);
                                    }
                                }
                                // The event carries no Data. Listeners read the refreshed
                                // _videoInfoList themselves.
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.VideoInfoChangeEvent });

                                break;

                            // Recomputes each camera's activation position from the system-info
                            // object's camera_activate array, then clears deactivated cameras and
                            // merges like the generic object path.
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_ACTIVATE:
                                List<VNP_BASE_UNIT> objListActivate = new List<VNP_BASE_UNIT>();
                                List<VideoInfo> videoInfoListActivate = new List<VideoInfo>();
                                ParseXmlList(ref objListActivate, ref videoInfoListActivate, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                // Only the first object of type 32 is used. If there is none, or
                                // it is not a VNP_NVR, the index pass below is skipped.
                                VNP_BASE_UNIT systemInfo = objListActivate.Find((VNP_BASE_UNIT obj) => obj.type == 32);

                                VNP_BASE_UNIT recordSchedule = objListActivate.Find((VNP_BASE_UNIT obj) => obj.type == 41);
                                VNP_NVR nvr = systemInfo as VNP_NVR;
                                if (nvr != null)
                                {
                                    // activate_index is the 1-based slot position. For
                                    // camera_activate {12, 0, 7}, camera 12 gets 1 and camera 7
                                    // gets 3. A slot whose id does not resolve to a VNP_CAMERA,
                                    // such as a zeroed one, changes nothing. The byte cast wraps
                                    // for positions past 255.
                                    for (int i = 0; i < nvr.camera_activate.Length; i++)
                                    {
                                        uint nCameraId = nvr.camera_activate[i];
                                        VNP_CAMERA camera = GetObject(nCameraId) as VNP_CAMERA;
                                        if (camera != null)
                                        {
                                            camera.activate_index = (byte)(i + 1);
                                        }
                                    }
                                }

                                // The nvr variable is reused here for each camera's own storage
                                // server, which need not be the system-info object above.
                                List<VNP_BASE_UNIT> cameraActivate = objListActivate.FindAll((VNP_BASE_UNIT obj) => obj.type == 4 && obj.event_type == 8);
                                if (cameraActivate.Count > 0)
                                {
                                    foreach (VNP_BASE_UNIT camera in cameraActivate)
                                    {
                                        nvr = this.GetContainingStorageServer(camera.uid) as VNP_NVR;
                                        if (nvr != null)
                                        {
                                            int index = Array.FindIndex<uint>(nvr.camera_activate, (uint item) => item == camera.uid);
                                            if (index != -1)
                                            {
                                                nvr.camera_activate[index] = 0;
                                            }
                                        }
                                    }
                                }

                                // Runs after both the index pass and the slot clearing, so the
                                // merge and the event see both changes.
                                UpdateObjectList(objListActivate, videoInfoListActivate);
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objListActivate });
                                break;

                            // Disk changes skip camera-slot handling and are reported with their
                            // own event code and the parsed list.
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_CHANGED:
                                List<VNP_BASE_UNIT> diskStorageList = new List<VNP_BASE_UNIT>();
                                List<VideoInfo> videoInfoList4 = new List<VideoInfo>();
                                ParseXmlList(ref diskStorageList, ref videoInfoList4, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));
                                UpdateObjectList(diskStorageList, videoInfoList4);
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.RecordDiskChangeEvent, Data = diskStorageList });
                                break;
                            // Rebuilds the camera permission list of one user group from the
                            // type-67 objects parsed in the same event.
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_USERGROUP:
                                List<VNP_BASE_UNIT> objList2 = new List<VNP_BASE_UNIT>();
                                List<VideoInfo> videoInfo2 = new List<VideoInfo>();
                                ParseXmlList(ref objList2, ref videoInfo2, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));
                                List<VNP_BASE_UNIT> userGroupList = objList2.FindAll((VNP_BASE_UNIT obj) => obj.type == 34);
                                List<VNP_BASE_UNIT> cameraGroupList = objList2.FindAll((VNP_BASE_UNIT obj) => obj.type == 67);

                                // Only the first type-34 object is used. With none, authCamera is
                                // left untouched, though the parsed objects are still merged and
                                // fired.
                                if (userGroupList.Count > 0)
                                {
                                    VNP_BASE_UNIT userGroup = userGroupList[0];
                                    // Both branches end with the group's list holding exactly the
                                    // uids of this event's type-67 objects. An existing entry is
                                    // replaced rather than extended, and an empty camera list
                                    // leaves the group with no entries.
                                    if (authCamera.ContainsKey(userGroup.uid))
                                    {
                                        authCamera[userGroup.uid].Clear();
                                        cameraGroupList.ForEach(obj => authCamera[userGroup.uid].Add(obj.uid));
                                    }
                                    else
                                    {
                                        authCamera.Add(userGroup.uid, new List<uint>());
                                        cameraGroupList.ForEach(obj => authCamera[userGroup.uid].Add(obj.uid));
                                    }
                                }

                                UpdateObjectList(objList2, videoInfo2);
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objList2 });
                                break;
                            // Edits _objList directly instead of calling UpdateObjectList, and
                            // fires no event for this sub-command.
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                                List<VNP_BASE_UNIT> emailObjList = new List<VNP_BASE_UNIT>();
                                List<VideoInfo> emailVideoList = new List<VideoInfo>();
                                ParseXmlList(ref emailObjList, ref emailVideoList, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));
                                // Every parsed type-45 object evicts its previous copy and
                                // everything tied to it, so the AddRange below replaces those
                                // entries rather than duplicating them.
                                var emaiResult = emailObjList.Where((VNP_BASE_UNIT obj) => obj.type == 45);
                                if (emaiResult.Count() > 0)
                                {
                                    foreach (var email in emaiResult)
                                    {
                                        // Three removals per email uid: the object itself, its
                                        // children by parent_l_uid, and type-51 objects whose
                                        // email_uid points to it.
                                        _objList.RemoveAll((VNP_BASE_UNIT obj) => obj.uid == email.uid);
                                        _objList.RemoveAll((VNP_BASE_UNIT obj) => obj.parent_l_uid == email.uid);
                                        _objList.RemoveAll((VNP_BASE_UNIT obj) => obj.type == 51 && ((VNP_EMAIL_CAMERA_ALARM)obj).email_uid == email.uid);
                                    }
                                }

                                // Adds every parsed object, including ones of other types, which
                                // are not removed first.
                                _objList.AddRange(emailObjList);
                                break;
                            // Parses once and then routes on reserved1. Storage-service record
                            // events and camera-manager events return early. All other cases,
                            // including record-manager events, end in the generic clear, merge and
                            // fire steps at the bottom.
                            default:
                                List<VNP_BASE_UNIT> objList3 = new List<VNP_BASE_UNIT>();
                                List<VideoInfo> videoInfo3 = new List<VideoInfo>();
                                ParseXmlList(ref objList3, ref videoInfo3, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                // Only the fail, start and stop parameters take the record-list
                                // path. Any other reserved2 value continues to the generic
                                // handling.
                                if (evtHeader.reserved1 == (uint)VNPE_SUB_COMMAND_ID.CMD_SUB_STORAGE_SERVICE)
                                {
                                    VNPE_EVENT_PARAM eventParam = (VNPE_EVENT_PARAM)evtHeader.reserved2;
                                    switch (eventParam)
                                    {
                                        case VNPE_EVENT_PARAM.EVT_PARAM_SERVICE_FAIL:
                                        case VNPE_EVENT_PARAM.EVT_PARAM_RECORD_START:
                                        case VNPE_EVENT_PARAM.EVT_PARAM_RECORD_STOP:
                                            // The event carries the list returned by
                                            // UpdateRecordObjectList, not the raw parsed list, and
                                            // UpdateObjectList is not called for these events.
                                            objList3 = UpdateRecordObjectList(objList3);
                                            base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objList3 });
                                            return;
                                    }
                                }
                                // Replaces cached cameras and their type-50 children in place
                                // while holding _thisLock. No return follows, so these events also
                                // go through the generic merge at the end.
                                if (evtHeader.reserved1 == (uint)VNPE_SUB_COMMAND_ID.CMD_SUB_RECORD_MANAGER)
                                {
                                    List<VNP_BASE_UNIT> camerasr = objList3.FindAll((VNP_BASE_UNIT obj) => obj.type == 4);
                                    lock (_thisLock)
                                    {
                                        foreach (VNP_BASE_UNIT camera in camerasr)
                                        {
                                            // Only cameras whose event_type is 9 pass this test.
                                            if (camera.event_type != 7 && camera.event_type != 8 && camera.event_type == 9)
                                            {
                                                // A camera that is not already cached (negative
                                                // index) is not added here.
                                                int index = GetObjectIndex(camera.uid, camera.type, camera.sub_type);
                                                if (index >= 0)
                                                {
                                                    _objList[index] = camera;
                                                    // The camera's type-50 children are swapped
                                                    // wholesale: every cached one is removed and all of
                                                    // the parsed ones are added, so children missing
                                                    // from the event disappear.
                                                    _objList.RemoveAll((VNP_BASE_UNIT obj) => obj.parent_l_uid == camera.uid && obj.type == 50);
                                                    var softphds = objList3.FindAll((VNP_BASE_UNIT obj) => obj.parent_l_uid == camera.uid && obj.type == 50);
                                                    _objList.AddRange(softphds);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Camera-manager events pass their sub-command to UpdateObjectList
                                // and return before the activation-slot clearing below.
                                if (evtHeader.reserved1 == (uint)VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_MANAGER)
                                {
                                    UpdateObjectList(objList3, videoInfo3, (byte)VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_MANAGER);
                                    base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objList3 });
                                    return;
                                }


                                // Same slot clearing as the add and delete path, done before the
                                // merge so the event sees the cleared arrays.
                                List<VNP_BASE_UNIT> cameras1 = objList3.FindAll((VNP_BASE_UNIT obj) => obj.type == 4 && obj.event_type == 8);
                                if (cameras1.Count > 0)
                                {
                                    foreach (VNP_BASE_UNIT camera in cameras1)
                                    {
                                        VNP_NVR containingNvr = this.GetContainingStorageServer(camera.uid) as VNP_NVR;
                                        if (containingNvr != null)
                                        {
                                            int index = Array.FindIndex<uint>(containingNvr.camera_activate, (uint item) => item == camera.uid);
                                            if (index != -1)
                                            {
                                                containingNvr.camera_activate[index] = 0;
                                            }
                                        }
                                    }
                                }
                                UpdateObjectList(objList3, videoInfo3);
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, Data = objList3 });
                                break;
                        }
                        break;

                    // All four ids carry a log-item payload, so it is parsed once and the id only
                    // picks the event code.
                    case VNPE_EVENT_ID.EVENT_LOG:
                    case VNPE_EVENT_ID.EVENT_DISK_FULL:
                    case VNPE_EVENT_ID.EVENT_DISK_FAIL:
                    case VNPE_EVENT_ID.EVENT_DISK_SPACE_INSUFFICIENT:
                        List<VNP_LOG_ITEM> logList = new List<VNP_LOG_ITEM>();
                        ParseXmlLogList(ref logList, evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), evtPacket.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                        switch ((VNPE_EVENT_ID)evtHeader.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_LOG:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.SystemLogEvent, Data = logList });
                                break;

                            case VNPE_EVENT_ID.EVENT_DISK_FULL:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.DiskFull, Data = logList });
                                break;

                            case VNPE_EVENT_ID.EVENT_DISK_FAIL:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.DiskFailure, Data = logList });
                                break;

                            case VNPE_EVENT_ID.EVENT_DISK_SPACE_INSUFFICIENT:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.InsufficientDiskSpace, Data = logList });
                                break;
                        }
                        break;

                    case VNPE_EVENT_ID.EVENT_LICENSE_INVALID:
                        base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.InvalidLicense });
                        break;

                    // The payload is a single XML element whose status attribute is both cached
                    // and reported.
                    case VNPE_EVENT_ID.EVENT_NTP_SERVER:
                        if (!HasEventPayload(evtPacket, (long)evtHeader.length))
                        {
                            SolralixDebug.WriteLine("[SL][MCS][OnEvent] : length");
                            return;
                        }
                        // Same bounded copy as the video-info branch, so parsing starts at offset
                        // 0.
                        byte[] bNTP = new byte[evtHeader.length];
                        Array.Copy(evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), bNTP, 0, bNTP.Length);
                        XMLHelper xml = new XMLHelper(bNTP, 0);

                        VNP_NTP_SERVER ntpStatus = new VNP_NTP_SERVER();
                        ntpStatus.status = Convert.ToByte(xml.GetAttribute("status"));

                        // Only the first cached type-66 object is updated. With none cached, the
                        // status is still fired.
                        VNP_NTP ntpData = _objList.Find((VNP_BASE_UNIT obj) => obj.type == 66) as VNP_NTP;
                        if (ntpData != null)
                        {
                            ntpData.server_status = ntpStatus.status;
                        }

                        // Data is a fresh VNP_NTP_SERVER holding only the parsed status byte.
                        base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.NTPStatusEvent, Data = ntpStatus });
                        break;
                    case VNPE_EVENT_ID.EVENT_RET_ABS_SETUP_AUTH:
                        base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.SetupAuthEvent });
                        break;
                    // All three RAID ids share one payload layout, parsed into a list of drive
                    // groups. The id only picks the event code.
                    case VNPE_EVENT_ID.EVENT_RAID_STATUS_INFO:
                    case VNPE_EVENT_ID.EVENT_RAID_ERROR:
                    case VNPE_EVENT_ID.EVENT_RAID_REBUILD_FAILED:
                        // Rejects a declared payload length that does not fit the received buffer
                        // before copying.
                        if (!HasEventPayload(evtPacket, (long)evtHeader.length))
                        {
                            SolralixDebug.WriteLine("[SL][MCS][OnEvent] : length");
                            return;
                        }
                        byte[] raidStatus = new byte[evtHeader.length];
                        Array.Copy(evtPacket.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), raidStatus, 0, raidStatus.Length);
                        XMLHelper raidXml = new XMLHelper(raidStatus, 0);
                        List<RaidDriveGroupInfo> raid = new List<RaidDriveGroupInfo>();

                        // With no root element, an empty group list is still fired below.
                        XMLHelper raidNode = raidXml.GetRootXml();
                        if (raidNode != null)
                        {
                            // Each DISK_GROUP becomes one RaidDriveGroupInfo with its
                            // PHYSICAL_DISK and VIRTUAL_DISK children collected in document order.
                            foreach (XMLHelper disk_group in raidNode.GetXmlsByNames("DISK_GROUP"))
                            {
                                RaidDriveGroupInfo driveInfo = new RaidDriveGroupInfo();
                                driveInfo.m_nIndex = ObjectByteArrayConverter.ToInt32(disk_group.GetAttribute("index"));
                                driveInfo.m_nDeviceVendor = (RAID_CONTROLLER_VENDOR)ObjectByteArrayConverter.ToInt32(disk_group.GetAttribute("status"));

                                foreach (XMLHelper physical_disk in disk_group.GetXmlsByNames("PHYSICAL_DISK"))
                                {
                                    PhysicalDiskInfo phDiskInfo = new PhysicalDiskInfo();
                                    phDiskInfo.m_nSlotNumber = ObjectByteArrayConverter.ToInt32(physical_disk.GetAttribute("slot_number"));
                                    phDiskInfo.m_nStatus = (INTEL_RAID_PHYSICAL_STATUS)ObjectByteArrayConverter.ToInt32(physical_disk.GetAttribute("status"));

                                    driveInfo.m_lstPhysicalDisk.Add(phDiskInfo);
                                }

                                foreach (XMLHelper virtual_disk in disk_group.GetXmlsByNames("VIRTUAL_DISK"))
                                {
                                    VirtualDiskInfo virDiskInfo = new VirtualDiskInfo();
                                    virDiskInfo.m_strName = virtual_disk.GetAttribute("name");
                                    virDiskInfo.m_nTargetID = ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("target_id"));
                                    virDiskInfo.m_nStatus = (INTEL_RAID_VIRTUAL_STATUS)ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("status"));
                                    virDiskInfo.m_nTotalSpace = ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("total_space"));
                                    virDiskInfo.m_nUsedSpace = ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("used_space"));
                                    virDiskInfo.m_nFreeSpace = ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("free_space"));
                                    virDiskInfo.m_nUsedRatio = ObjectByteArrayConverter.ToInt32(virtual_disk.GetAttribute("used_ratio"));

                                    driveInfo.m_lstVirtualDisk.Add(virDiskInfo);
                                }

                                raid.Add(driveInfo);
                            }
                        }

                        // Every branch of this switch fires exactly one event with the same group
                        // list.
                        switch ((VNPE_EVENT_ID)evtHeader.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_RAID_STATUS_INFO:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusInfo, Data = raid });
                                break;
                            case VNPE_EVENT_ID.EVENT_RAID_ERROR:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusError, Data = raid });
                                break;
                            case VNPE_EVENT_ID.EVENT_RAID_REBUILD_FAILED:
                                base.FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusRebuildFailed, Data = raid });
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Checks that a declared payload of the given length lies wholly inside the bytes after
        /// the header. A null buffer fails.
        /// </summary>
        private static bool HasEventPayload(Packet<VNP_EVT_HEADER> packet, long length)
        {
            if (packet.PacketStream == null)
            {
                return false;
            }
            // The payload is assumed to start right after the marshalled header, as in OnEvent's
            // copies.
            int offset = Marshal.SizeOf(typeof(VNP_EVT_HEADER));
            // Takes the smaller of the reported stream length and the real array length, so
            // neither can overstate the data. For example, with a 20-byte header,
            // PacketStreamLength 100 and a 90-byte array, available is 90 - 20 = 70.
            long available = Math.Min((long)packet.PacketStreamLength, (long)packet.PacketStream.Length) - offset;
            // In that example a length of 70 passes and 71 fails. Negative lengths always fail,
            // and a zero length passes while available is not negative.
            return length >= 0 && length <= available;
        }

    }
}
