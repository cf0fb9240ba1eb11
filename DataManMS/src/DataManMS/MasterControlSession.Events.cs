/*
 * Handles event packets pushed by the master control server. OnEvent reads the event header and
 * drops the packet unless its headerCRC field equals 1. It then dispatches on event_id, and for
 * object updates also on the sub-command held in reserved1. Most branches either parse the bytes
 * after the header into object and video-info lists and merge them into the session's shared
 * _objList, _videoInfoList and authCamera state, or read a small XML body through GetEventBody.
 * Each reports its outcome through FireEvent as a DeviceEventArgs with an EventCode and Data;
 * where a branch changes state, the change is made before the event that reports it fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using DataManMS.Diagnostics;
using DataManMS.EventArgs;
using DataManMS.Enumerations;
using DataManMS.Network;
using DataManMS.Structs;
using DataManMS.Utility;

namespace DataManMS
{
    /// <summary>
    /// Represents a session that handles communications with master control server.
    /// </summary>
    sealed partial class MasterControlSession : ControlSession
    {
        /// <summary>
        /// Invokes when a MCS event is received.
        /// </summary>
        /// <param name="state">Received state holding the event packet</param>
        private void OnEvent(StateObject state)
        {
            // Refreshed before any validation, so even a packet that is not an event, fails the
            // header check or carries an ignored event id still counts as recent traffic for the
            // session.
            UpdateLastRecvTick();

            // The state carries a generic packet; if the cast yields null (a packet with another
            // header type), handling ends silently with no log line.
            Packet<VNP_EVT_HEADER> monitor =
                state.Packet as Packet<VNP_EVT_HEADER>;

            // event packet
            if (monitor == null)
                return;

            // Every later decision reads this header: event_id picks the branch, reserved1 holds
            // either a sub-command or an event parameter, reserved2 holds a second parameter, and
            // length gives the body size used by GetEventBody.
            VNP_EVT_HEADER command = monitor.PacketHeader;

            // Only headers whose headerCRC field holds exactly 1 are processed; any other value is
            // logged and the whole event is dropped, with no state change and no event fired.
            if (command.headerCRC != 1)
            {
                NiwDebug.WriteLine(string.Format("[SL][MCS][OnEvent] : headerCRC"));
                return;
            }

            // Trace line that prints the ids as enum names; an id with no matching enum member
            // prints as its number, because enum ToString falls back to the numeric value.
            NiwDebug.WriteLine(
                string.Format("===== [{0}:{1}] OnEvt.MCS : evt = {2}, sub_evt = {3}, len = {4}",
                    Address, GetConnectPort(), ((VNPE_EVENT_ID)command.event_id).ToString(), ((VNPE_SUB_COMMAND_ID)command.reserved1).ToString(), command.length));

            // Event ids not listed in this switch fall out of it with no action, the same outcome
            // as the explicit no-op group below.
            switch ((VNPE_EVENT_ID)command.event_id)
            {
                // These ids are accepted and dropped: no state change and no notification beyond
                // the receive-tick refresh already done.
                case VNPE_EVENT_ID.EVENT_NVR_AUTOSCAN:
                case VNPE_EVENT_ID.EVENT_DEVICE_AUTOSCAN:
                case VNPE_EVENT_ID.EVENT_DEVICE_IPINSTALL:
                case VNPE_EVENT_ID.EVENT_MEDIA_INFO:
                case VNPE_EVENT_ID.EVENT_IV_RULE_INFO:
                case VNPE_EVENT_ID.EVENT_AREA_ZOOM_ID:
                case VNPE_EVENT_ID.EVENT_PANORAMA_CREATED:
                case VNPE_EVENT_ID.EVENT_LOGIN_USER_DELETED:
                    break;

                // No body is read; the event carries only its code.
                case VNPE_EVENT_ID.EVENT_HTTP_PORT_CHANGED:
                    FireEvent(new DeviceEventArgs() { EventCode = EventCode.HttpPortChangeEvent });
                    break;
                case VNPE_EVENT_ID.EVENT_OBJECT_ADD:
                    {
                        // Fresh lists for each event. ParseXmlList receives them by ref, together
                        // with the offset just past the header and the count of remaining bytes.
                        // With a 16-byte header and a PacketStreamLength of 100, for example, it
                        // gets offset 16 and length 84. Unlike GetEventBody, this path takes every
                        // byte after the header and does not use the header's length field.
                        List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                        List<VideoInfo> videoInfoList = new List<VideoInfo>();

                        ParseXmlList(ref objList, ref videoInfoList,
                            monitor.PacketStream,
                            Marshal.SizeOf(typeof(VNP_EVT_HEADER)),
                            monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                        // Merges the parsed objects into the session state before the
                        // notification, and the same objList instance is then handed out as the
                        // event Data.
                        UpdateObjectList(objList, videoInfoList);

                        // Command AddObject marks the notification as an addition; Data is the
                        // whole list that was just merged.
                        FireEvent(new DeviceEventArgs()
                        {
                            EventCode = EventCode.ObjectEvent,
                            Command = (int)ControlCommand.AddObject,
                            Data = objList
                        });
                        break;
                    }
                case VNPE_EVENT_ID.EVENT_OBJECT_DELETE:
                    {
                        List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                        List<VideoInfo> videoInfoList = new List<VideoInfo>();

                        ParseXmlList(ref objList, ref videoInfoList,
                            monitor.PacketStream,
                            Marshal.SizeOf(typeof(VNP_EVT_HEADER)),
                            monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                        // Only camera entries flagged CIT_DELETE are treated as removals here;
                        // every other object in the same packet passes straight to
                        // UpdateObjectList.
                        var deletedCameraList = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA && obj.event_type == (byte)VNP_CAMERA_EVENT_TYPE.CIT_DELETE; });

                        if (deletedCameraList.Count > 0)
                        {
                            VNP_NVR oldNetworkVideoRecorder;
                            // For each removed camera, the storage server returned by
                            // GetContainingStorageServer has the first slot in its camera_activate
                            // array that holds the camera's uid reset to 0. For example, {5, 8, 9}
                            // becomes {5, 0, 9} when camera 8 is deleted. This runs before
                            // UpdateObjectList applies the parsed list. A camera with no
                            // containing server, or with a container that is not a VNP_NVR, is
                            // skipped.
                            foreach (VNP_BASE_UNIT camera in deletedCameraList)
                            {
                                oldNetworkVideoRecorder = GetContainingStorageServer(camera.uid) as VNP_NVR;

                                if (oldNetworkVideoRecorder != null)
                                {
                                    // cameraList is the same array instance as camera_activate, so
                                    // the index found here addresses the array written on the next
                                    // lines.
                                    uint[] cameraList = oldNetworkVideoRecorder.camera_activate;
                                    int index = Array.FindIndex(cameraList, item => { return item == camera.uid; });
                                    if (index != -1)
                                        oldNetworkVideoRecorder.camera_activate[index] = 0;
                                }
                            }
                        }

                        UpdateObjectList(objList, videoInfoList);

                        // Command DelObject separates this notification from AddObject; Data is
                        // the full parsed list, not only the deleted cameras.
                        FireEvent(new DeviceEventArgs()
                        {
                            EventCode = EventCode.ObjectEvent,
                            Command = (int)ControlCommand.DelObject,
                            Data = objList
                        });
                        
                        break;
                    }
                case VNPE_EVENT_ID.EVENT_OBJECT_UPDATE:
                    {
                        // reserved1 is read here as a sub-command; the default branch reinterprets
                        // the same field as a VNPE_EVENT_PARAM.
                        switch ((VNPE_SUB_COMMAND_ID)command.reserved1)
                        {
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                                {
                                    // A null body means the declared length did not fit the
                                    // packet. The break leaves the inner switch, and the outer
                                    // break then ends OnEvent with no update and no event.
                                    byte[] xmlByte = GetEventBody(monitor);
                                    if (xmlByte == null)
                                        break;

                                    // The XML is parsed from offset 0 of the copied body; without
                                    // a root element nothing is stored and nothing is fired.
                                    XMLHelper rootXmlHelper = new XMLHelper(xmlByte, 0);

                                    if (rootXmlHelper.GetRootXml() != null)
                                    {

                                        // Builds a complete replacement entry: the uid attribute
                                        // becomes VideoID, the root element is mapped onto
                                        // VNP_VIDEO_INFO, and the optional CODEC_INFO child then
                                        // fills the codec details.
                                        VideoInfo findedVideoInfo = new VideoInfo();
                                        findedVideoInfo.VideoID = ObjectByteArrayConverter.ToUInt32(rootXmlHelper.GetRootXml().GetAttribute("uid"));
                                        findedVideoInfo.Data = rootXmlHelper.GetRootXml().XmlToObj<VNP_VIDEO_INFO>();

                                        XMLHelper codecInfoXmlHelper = rootXmlHelper.GetRootXml().GetXmlByNames("CODEC_INFO");

                                        if (codecInfoXmlHelper != null)
                                        {
                                            // sCodecInfo is replaced by the object mapped from
                                            // CODEC_INFO, and only then are the RESOLUTION and
                                            // FRAMERATE children appended to its lists. Those
                                            // lists therefore start from what XmlToObj produced,
                                            // not from any earlier entry for the same video.
                                            findedVideoInfo.Data.sCodecInfo = codecInfoXmlHelper.XmlToObj<VNP_CODEC_INFO>();

                                            List<XMLHelper> resolutionXmlHelpers = codecInfoXmlHelper.GetXmlsByNames("RESOLUTION");
                                            foreach (XMLHelper resolutionXmlHelper in resolutionXmlHelpers)
                                                findedVideoInfo.Data.sCodecInfo.resolutionList.Add(resolutionXmlHelper.XmlToObj<VNP_RESOLUTION_INFO>());

                                            List<XMLHelper> framerateXmlHelpers = codecInfoXmlHelper.GetXmlsByNames("FRAMERATE");
                                            foreach (XMLHelper xmlHelper in framerateXmlHelpers)
                                            {
                                                // FRAMERATE nodes that map to null are skipped, and
                                                // only the framerate field of each mapped structure
                                                // is kept.
                                                VNP_FRAMERATE structure = xmlHelper.XmlToObj<VNP_FRAMERATE>();
                                                if (structure != null)
                                                    findedVideoInfo.Data.sCodecInfo.framerateList.Add(structure.framerate);
                                            }

                                            XMLHelper sensorResXmlHelper = codecInfoXmlHelper.GetXmlByNames("SENSOR_RESOLUTION");
                                            // A CODEC_INFO node without SENSOR_RESOLUTION leaves
                                            // the sensor resolution at its parsed default.
                                            if (sensorResXmlHelper != null)
                                                findedVideoInfo.Data.sCodecInfo.sensorResolution = sensorResXmlHelper.XmlToObj<VNP_SENSOR_RESOLUTION_INFO>();
                                        }

                                        // Upsert by VideoID: the first stored entry with the same
                                        // id is replaced whole rather than merged; if there is
                                        // none, the new entry is appended.
                                        int index = _videoInfoList.FindIndex(obj => { return obj.VideoID == findedVideoInfo.VideoID; });
                                        if (index >= 0)
                                            _videoInfoList[index] = findedVideoInfo;
                                        else
                                            _videoInfoList.Add(findedVideoInfo);

                                        // Data is only the VideoID; the full entry is left in
                                        // _videoInfoList.
                                        FireEvent(new DeviceEventArgs()
                                        {
                                            EventCode = EventCode.VideoInfoChangeEvent,
                                            Data = findedVideoInfo.VideoID
                                        });
                                    }
                                    break;
                                }
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_ACTIVATE:
                                {
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();

                                    ParseXmlList(ref objList, ref videoInfoList,
                                        monitor.PacketStream,
                                        Marshal.SizeOf(typeof(VNP_EVT_HEADER)),
                                        monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                    // Only the first storage object and the first camera-option
                                    // object in the packet are picked. The "as VNP_NVR" below
                                    // yields null for a storage object of any other type, which
                                    // skips the renumbering.
                                    object objectNetworkVideoRecorder = objList.Find(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_STORAGE; });
                                    VNP_BASE_UNIT cameraOption = objList.Find(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA_OPTION; });

                                    VNP_NVR found = objectNetworkVideoRecorder as VNP_NVR;
                                    if (found != null)
                                    {
                                        // Renumbers cameras from the received server's activation
                                        // order: the camera at position i gets activate_index i +
                                        // 1. For camera_activate = {12, 0, 30}, camera 12 gets 1
                                        // and camera 30 gets 3. A uid that GetObject does not
                                        // resolve to a VNP_CAMERA is skipped.
                                        for (int i = 0; i < found.camera_activate.Length; ++i)
                                        {
                                            uint cameraID = found.camera_activate[i];
                                            VNP_CAMERA camera = GetObject(cameraID) as VNP_CAMERA;
                                            if (camera != null)
                                                camera.activate_index = (byte)(i + 1);
                                        }
                                    }

                                    // The same removal handling as EVENT_OBJECT_DELETE, applied to
                                    // cameras that this activation packet marks as deleted.
                                    var deletedCameraList = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA && obj.event_type == (byte)VNP_CAMERA_EVENT_TYPE.CIT_DELETE; });

                                    if (deletedCameraList.Count > 0)
                                    {
                                        VNP_NVR oldNetworkVideoRecorder;
                                        foreach (VNP_BASE_UNIT camera in deletedCameraList)
                                        {
                                            oldNetworkVideoRecorder = GetContainingStorageServer(camera.uid) as VNP_NVR;

                                            if (oldNetworkVideoRecorder != null)
                                            {
                                                uint[] cameraList = oldNetworkVideoRecorder.camera_activate;
                                                int index = Array.FindIndex(cameraList, item => { return item == camera.uid; });
                                                if (index != -1)
                                                    oldNetworkVideoRecorder.camera_activate[index] = 0;
                                            }
                                        }
                                    }

                                    // No event is fired for an activation change; the new indexes
                                    // and merged objects exist only in the session state.
                                    UpdateObjectList(objList, videoInfoList);

                                    break;
                                }
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_CHANGED:
                                {
                                    // Disk changes take the same parse-and-merge path as object
                                    // events, but are reported with their own code,
                                    // RecordDiskChangeEvent, carrying the parsed list.
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();
                                    ParseXmlList(ref objList, ref videoInfoList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                    UpdateObjectList(objList, videoInfoList);

                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.RecordDiskChangeEvent,
                                        Data = objList
                                    });
                                    break;
                                }
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_USERGROUP:
                                {
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();

                                    ParseXmlList(ref objList, ref videoInfoList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                    // authCamera is keyed by user-group uid and holds the uids of
                                    // the OBJ_TYPE_AUTH_CAMERA objects received with that group.
                                    var foundUserGroupList = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_USER_GROUP; });
                                    var cameraAuthList = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_AUTH_CAMERA; });

                                    // Only the first user group in the packet is used, and its
                                    // camera list is rebuilt from every auth-camera entry in the
                                    // packet. A packet with a group but no auth cameras therefore
                                    // leaves that group with an empty list. With no user group,
                                    // the auth-camera entries are not added to the map, though
                                    // they still reach UpdateObjectList.
                                    if (foundUserGroupList.Count > 0)
                                    {
                                        VNP_BASE_UNIT userGroup = foundUserGroupList[0];

                                        // Both branches end with the same contents. An existing
                                        // List instance is cleared and refilled rather than
                                        // replaced, so any other reference to that instance sees
                                        // the new contents.
                                        if (authCamera.ContainsKey(userGroup.uid))
                                        {
                                            authCamera[userGroup.uid].Clear();
                                            cameraAuthList.ForEach(obj => { authCamera[userGroup.uid].Add(obj.uid); });
                                        }
                                        else
                                        {
                                            authCamera.Add(userGroup.uid, new List<uint>());
                                            cameraAuthList.ForEach(obj => { authCamera[userGroup.uid].Add(obj.uid); });
                                        }
                                    }

                                    UpdateObjectList(objList, videoInfoList);

                                    break;
                                }
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                                {
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();

                                    ParseXmlList(ref objList, ref videoInfoList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                    // Where is lazy, so Count() and the foreach below each re-run
                                    // the filter over objList; the results match because objList
                                    // is not changed in between.
                                    var emailList = objList.Where(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_EMAIL; });
                                    var emailCount = emailList.Count();
                                    if (emailCount > 0)
                                    {
                                        foreach (var email in emailList)
                                        {
                                            // For each received email object, this removes from
                                            // the session the old email itself, every object whose
                                            // parent_l_uid points at it, and every email camera
                                            // alarm whose email_uid points at it. The cast in the
                                            // third filter is reached only for
                                            // OBJ_TYPE_EMAIL_CAMERA_ALARM objects, because &&
                                            // short-circuits.
                                            _objList.RemoveAll(obj => { return obj.uid == email.uid; });
                                            _objList.RemoveAll(obj => { return obj.parent_l_uid == email.uid; });
                                            _objList.RemoveAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_EMAIL_CAMERA_ALARM && ((VNP_EMAIL_CAMERA_ALARM)obj).email_uid == email.uid; });
                                        }
                                    }

                                    // The whole parsed list is then added through AddRangeObject
                                    // instead of UpdateObjectList, so the email and its dependents
                                    // return as a fresh set. With no email objects nothing is
                                    // removed, but everything parsed is still added.
                                    AddRangeObject(objList);

                                    break;
                                }
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_LIST_CHANGED:
                                {
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();

                                    // This sub-command parses the bytes after the header with
                                    // ParseList rather than ParseXmlList.
                                    ParseList(ref objList, ref videoInfoList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));
                                    if (objList.Count > 0)
                                    {
                                        // The first parsed object is taken as the server, and its
                                        // uid selects which RAID object to remove. Drive objects
                                        // are removed for every server, not only this one.
                                        uint serverID = objList[0].uid;
                                        // Both RemoveAll calls run inside _thisLock, so other code
                                        // that takes the same lock sees them as one step; the
                                        // merge that follows runs outside the lock.
                                        lock (_thisLock)
                                        {
                                            _objList.RemoveAll(item => { return item.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_DRIVE; });
                                            _objList.RemoveAll(item => { return item.uid == serverID && item.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_RAID; });
                                        }

                                        UpdateObjectList(objList, videoInfoList);
                                    }
                                    // Fired even when the parsed list is empty, in which case
                                    // nothing was changed. SubCommand marks this ObjectEvent as a
                                    // disk-list change.
                                    FireEvent(new DeviceEventArgs() { EventCode = EventCode.ObjectEvent, SubCommand = (int)VNPE_SUB_COMMAND_ID.CMD_SUB_DISK_LIST_CHANGED, Data = objList });

                                    break;
                                }

                            default:
                                {
                                    List<VNP_BASE_UNIT> objList = new List<VNP_BASE_UNIT>();
                                    List<VideoInfo> videoInfoList = new List<VideoInfo>();
                                    // Any other sub-command is parsed as an object list, and
                                    // reserved1 is then reread as a VNPE_EVENT_PARAM to choose
                                    // special handling before the common merge below.
                                    ParseXmlList(ref objList, ref videoInfoList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)), monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                                    switch ((VNPE_EVENT_PARAM)command.reserved1)
                                    {
                                        // For record status, reserved2 selects the recording
                                        // change. Service fail, start and stop return early:
                                        // objList is replaced by what UpdateRecordObjectList
                                        // returns, one ObjectEvent is fired with it, and the
                                        // delete handling, UpdateObjectList and video-info steps
                                        // below are skipped. Any other reserved2 value falls
                                        // through to the common path, which also refreshes video
                                        // info.
                                        case VNPE_EVENT_PARAM.EVT_PARAM_RECORD_STATUS:
                                            switch ((VNPE_EVENT_PARAM)command.reserved2)
                                            {
                                                // recording events
                                                case VNPE_EVENT_PARAM.EVT_PARAM_SERVICE_FAIL:
                                                case VNPE_EVENT_PARAM.EVT_PARAM_RECORD_START:
                                                case VNPE_EVENT_PARAM.EVT_PARAM_RECORD_STOP:
                                                    objList = UpdateRecordObjectList(objList);

                                                    FireEvent(new DeviceEventArgs()
                                                    {
                                                        EventCode = EventCode.ObjectEvent,
                                                        Data = objList
                                                    });

                                                    return;
                                            }
                                            break;

                                        case VNPE_EVENT_PARAM.EVT_PARAM_DISCONNECT:
                                            // Under _thisLock, each camera flagged CIT_UPDATE that
                                            // GetObjectIndex finds by uid, type and sub_type
                                            // overwrites the stored object at that index. Its
                                            // OBJ_TYPE_CAMERA_ADDITIONAL_INFO children are then
                                            // swapped for the ones in this packet. Cameras that
                                            // are not found are not inserted here, and the common
                                            // path below still passes the whole list to
                                            // UpdateObjectList.
                                            List<VNP_BASE_UNIT> cameraList = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA; });
                                            lock (_thisLock)
                                            {
                                                foreach (VNP_BASE_UNIT camera in cameraList)
                                                {
                                                    if (camera.event_type == (byte)VNP_CAMERA_EVENT_TYPE.CIT_UPDATE)
                                                    {
                                                        int findIndex = GetObjectIndex(camera.uid, camera.type, camera.sub_type);
                                                        if (findIndex >= 0)
                                                        {
                                                            // The stored camera is replaced at the index found
                                                            // before RemoveAll shifts the list; removing the
                                                            // children afterwards cannot move the slot that was
                                                            // already written.
                                                            _objList[findIndex] = camera;
                                                            _objList.RemoveAll(obj => { return obj.parent_l_uid == camera.uid && obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA_ADDITIONAL_INFO; });

                                                            List<VNP_BASE_UNIT> cameraAdditionalInfo = objList.FindAll(obj => { return obj.parent_l_uid == camera.uid && obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA_ADDITIONAL_INFO; });
                                                            AddRangeObject(cameraAdditionalInfo);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        case VNPE_EVENT_PARAM.EVT_PARAM_RECONNECT:
                                            // Reconnect passes the reconnect parameter through to
                                            // UpdateObjectList, fires once, and returns without
                                            // the delete handling or the second merge of the
                                            // common path.
                                            UpdateObjectList(objList, videoInfoList, (byte)VNPE_EVENT_PARAM.EVT_PARAM_RECONNECT);
                                            FireEvent(new DeviceEventArgs()
                                            {
                                                EventCode = EventCode.ObjectEvent,
                                                Data = objList
                                            });
                                            return;
                                        default:
                                            break;
                                    }

                                    // Common path for every other case: removed cameras are
                                    // cleared from their storage server's camera_activate array,
                                    // as in EVENT_OBJECT_DELETE, before the parsed list is merged
                                    // and fired as a plain ObjectEvent.
                                    var cameraList2 = objList.FindAll(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_CAMERA && obj.event_type == (byte)VNP_CAMERA_EVENT_TYPE.CIT_DELETE; });

                                    if (cameraList2.Count > 0)
                                    {
                                        VNP_NVR oldNetworkVideoRecorder;
                                        foreach (VNP_BASE_UNIT camera in cameraList2)
                                        {
                                            oldNetworkVideoRecorder = GetContainingStorageServer(camera.uid) as VNP_NVR;

                                            if (oldNetworkVideoRecorder != null)
                                            {
                                                uint[] cameraList = oldNetworkVideoRecorder.camera_activate;
                                                int index = Array.FindIndex(cameraList, item => { return item == camera.uid; });
                                                if (index != -1)
                                                    oldNetworkVideoRecorder.camera_activate[index] = 0;
                                            }
                                        }
                                    }

                                    UpdateObjectList(objList, videoInfoList);

                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.ObjectEvent,
                                        Data = objList
                                    });

                                    // Only record-status events that reach this point also upsert
                                    // each parsed VideoInfo by VideoID, firing one
                                    // VideoInfoChangeEvent per entry after the ObjectEvent above.
                                    // For other parameters, this loop upserts nothing.
                                    if ((VNPE_EVENT_PARAM)command.reserved1 == VNPE_EVENT_PARAM.EVT_PARAM_RECORD_STATUS)
                                    {
                                        foreach (VideoInfo info in videoInfoList)
                                        {
                                            int findIndex = _videoInfoList.FindIndex(obj => { return obj.VideoID == info.VideoID; });
                                            if (findIndex >= 0)
                                                _videoInfoList[findIndex] = info;
                                            else
                                                _videoInfoList.Add(info);

                                            FireEvent(new DeviceEventArgs()
                                            {
                                                EventCode = EventCode.VideoInfoChangeEvent,
                                                Data = info.VideoID
                                            });
                                        }
                                    }

                                    break;
                                }
                        }

                        break;
                    }
                case VNPE_EVENT_ID.EVENT_LOG:
                case VNPE_EVENT_ID.EVENT_DISK_FULL:
                case VNPE_EVENT_ID.EVENT_DISK_FAIL:
                case VNPE_EVENT_ID.EVENT_DISK_SPACE_INSUFFICIENT:
                    {
                        // The four log-style events share ParseXmlLogList over every byte after
                        // the header; the inner switch then picks what to report.
                        List<VNP_LOG_ITEM> logList = new List<VNP_LOG_ITEM>();

                        ParseXmlLogList(ref logList, monitor.PacketStream, Marshal.SizeOf(typeof(VNP_EVT_HEADER)),
                            monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                        switch ((VNPE_EVENT_ID)command.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_MEDIA_INFO:
                                break;

                            // generated log
                            case VNPE_EVENT_ID.EVENT_LOG:
                                // The full parsed list is passed on, even when it is empty.
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.SystemLogEvent, Data = logList });
                                break;

                            // disk full event
                            case VNPE_EVENT_ID.EVENT_DISK_FULL:
                                // Only the first log entry's description is reported. With no
                                // entries, DiskFull still fires with null Data and is logged as
                                // NoDrive.
                                if (logList.Count > 0)
                                {
                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.DiskFull,
                                        Data = logList[0].description
                                    });

                                    NiwDebug.WriteLine(string.Format("[{0}:{1}] OnEvent : evt = {2}, Drive = {3}",
                                        Address, GetConnectPort(), ((VNPE_COMMAND_ID)command.event_id).ToString(), logList[0].description));
                                }
                                else
                                {
                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.DiskFull,
                                        Data = null
                                    });

                                    NiwDebug.WriteLine(string.Format("[{0}:{1}] OnEvent : evt = {2}, NoDrive",
                                        Address, GetConnectPort(), ((VNPE_COMMAND_ID)command.event_id).ToString()));
                                }
                                break;

                            // disk fail event
                            case VNPE_EVENT_ID.EVENT_DISK_FAIL:
                                // Same shape as disk full: the first description, or null Data and
                                // a NoDrive log line when the list is empty.
                                if (logList.Count > 0)
                                {
                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.DiskFailure,
                                        Data = logList[0].description
                                    });

                                    NiwDebug.WriteLine(string.Format("[{0}:{1}] OnEvent : evt = {2}, Drive = {3}",
                                        Address, GetConnectPort(), ((VNPE_COMMAND_ID)command.event_id).ToString(), logList[0].description));
                                }
                                else
                                {
                                    FireEvent(new DeviceEventArgs()
                                    {
                                        EventCode = EventCode.DiskFailure,
                                        Data = null
                                    });

                                    NiwDebug.WriteLine(string.Format("[{0}:{1}] OnEvent : evt = {2}, NoDrive",
                                        Address, GetConnectPort(), ((VNPE_COMMAND_ID)command.event_id).ToString()));
                                }
                                break;

                            // disk insufficient space event
                            case VNPE_EVENT_ID.EVENT_DISK_SPACE_INSUFFICIENT:
                                // Unlike disk full and disk fail, the whole log list is passed
                                // rather than only the first description.
                                FireEvent(new DeviceEventArgs()
                                {
                                    EventCode = EventCode.InsufficientDiskSpace,
                                    Data = logList
                                });
                                break;
                        }
                        break;
                    }

                // license invalid event
                case VNPE_EVENT_ID.EVENT_LICENSE_INVALID:
                    FireEvent(new DeviceEventArgs() { EventCode = EventCode.InvalidLicense });
                    break;

                case VNPE_EVENT_ID.EVENT_NTP_SERVER:
                    {
                        // A null body skips both the NTP status update and the event.
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper xmlHelper = new XMLHelper(body, 0);

                        VNP_NTP_SERVER ntpStatus = new VNP_NTP_SERVER();
                        // Only the status attribute of the body is read, and it is converted to a
                        // byte.
                        ntpStatus.status = Convert.ToByte(xmlHelper.GetAttribute("status"));

                        // Only the first NTP object in _objList gets the new server_status, and
                        // the event fires whether or not one was found.
                        VNP_NTP foundNTP = _objList.Find(obj => { return obj.type == (int)VNPE_OBJ_TYPE.OBJ_TYPE_NTP; }) as VNP_NTP;
                        if (foundNTP != null)
                            foundNTP.server_status = ntpStatus.status;

                        FireEvent(new DeviceEventArgs() { EventCode = EventCode.NTPStatusEvent, Data = ntpStatus });
                        break;
                    }

                case VNPE_EVENT_ID.EVENT_RET_ABS_SETUP_AUTH:
                    FireEvent(new DeviceEventArgs() { EventCode = EventCode.SetupAuthEvent });
                    break;

                case VNPE_EVENT_ID.EVENT_POWER_FAIL:
                case VNPE_EVENT_ID.EVENT_NETWORK_CONNECT:
                case VNPE_EVENT_ID.EVENT_NETWORK_DISCONNECT:
                case VNPE_EVENT_ID.EVENT_MS_SERVICE_START:
                case VNPE_EVENT_ID.EVENT_MS_SERVICE_STOP:
                    {
                        // These five events share one body layout: an event_datetime attribute on
                        // the root element, read as an int and passed as Data. A missing root
                        // leaves the value at 0, and 0 is sent as is.
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);

                        int eventDateTime = 0;
                        if (rootXmlHelper.GetRootXml() != null)
                            eventDateTime = ObjectByteArrayConverter.ToInt32(rootXmlHelper.GetRootXml().GetAttribute("event_datetime"));

                        // Each id of the outer group maps to exactly one code here, and all five
                        // carry the same eventDateTime value.
                        switch ((VNPE_EVENT_ID)command.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_POWER_FAIL:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.PowerFailEvent, Data = eventDateTime });
                                break;
                            case VNPE_EVENT_ID.EVENT_NETWORK_CONNECT:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.NetworkConnectEvent, Data = eventDateTime });
                                break;
                            case VNPE_EVENT_ID.EVENT_NETWORK_DISCONNECT:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.NetworkDisconnectEvent, Data = eventDateTime });
                                break;
                            case VNPE_EVENT_ID.EVENT_MS_SERVICE_START:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.MSServiceStart, Data = eventDateTime });
                                break;
                            case VNPE_EVENT_ID.EVENT_MS_SERVICE_STOP:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.MSServiceStop, Data = eventDateTime });
                                break;
                        }
                        break;
                    }

                case VNPE_EVENT_ID.EVENT_RAID_STATUS_INFO:
                case VNPE_EVENT_ID.EVENT_RAID_ERROR:
                case VNPE_EVENT_ID.EVENT_RAID_REBUILD_FAILED:
                    {
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);

                        // A body with no root element gives an empty group list, and the event
                        // below still fires with it.
                        List<RaidDriveGroupInfo> diskGroupInfoList = new List<RaidDriveGroupInfo>();

                        XMLHelper tempNode = rootXmlHelper.GetRootXml();

                        if (tempNode != null)
                        {
                            // Each DISK_GROUP node becomes one RaidDriveGroupInfo holding its
                            // PHYSICAL_DISK and VIRTUAL_DISK children in document order. The
                            // group's status attribute is cast to RAID_CONTROLLER_VENDOR and
                            // stored in m_nDeviceVendor.
                            List<XMLHelper> diskGroupNodeList = tempNode.GetXmlsByNames("DISK_GROUP");

                            foreach (XMLHelper diskGroupNode in diskGroupNodeList)
                            {
                                RaidDriveGroupInfo diskGroupInfo = new RaidDriveGroupInfo();
                                diskGroupInfo.m_nIndex = ObjectByteArrayConverter.ToInt32(diskGroupNode.GetAttribute("index"));
                                diskGroupInfo.m_nDeviceVendor = (RAID_CONTROLLER_VENDOR)ObjectByteArrayConverter.ToInt32(diskGroupNode.GetAttribute("status"));

                                List<XMLHelper> physicalNodeList = diskGroupNode.GetXmlsByNames("PHYSICAL_DISK");

                                foreach (XMLHelper physicalNode in physicalNodeList)
                                {
                                    PhysicalDiskInfo physicalDiskInfo = new PhysicalDiskInfo();
                                    // Attribute strings go through
                                    // ObjectByteArrayConverter.ToInt32 and are cast to the status
                                    // enums; C# allows that cast even for values with no matching
                                    // member.
                                    physicalDiskInfo.m_nSlotNumber = ObjectByteArrayConverter.ToInt32(physicalNode.GetAttribute("slot_number"));
                                    physicalDiskInfo.m_nStatus = (INTEL_RAID_PHYSICAL_STATUS)ObjectByteArrayConverter.ToInt32(physicalNode.GetAttribute("status"));
                                    diskGroupInfo.m_lstPhysicalDisk.Add(physicalDiskInfo);
                                }

                                List<XMLHelper> virtualNodeList = diskGroupNode.GetXmlsByNames("VIRTUAL_DISK");

                                foreach (XMLHelper virtualNode in virtualNodeList)
                                {
                                    VirtualDiskInfo virtualDiskInfo = new VirtualDiskInfo();
                                    virtualDiskInfo.m_strName = virtualNode.GetAttribute("name");
                                    virtualDiskInfo.m_nTargetID = ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("target_id"));
                                    virtualDiskInfo.m_nStatus = (INTEL_RAID_VIRTUAL_STATUS)ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("status"));
                                    // Space figures and the used ratio are stored as the ints
                                    // received, with no unit conversion here.
                                    virtualDiskInfo.m_nTotalSpace = ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("total_space"));
                                    virtualDiskInfo.m_nUsedSpace = ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("used_space"));
                                    virtualDiskInfo.m_nFreeSpace = ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("free_space"));
                                    virtualDiskInfo.m_nUsedRatio = ObjectByteArrayConverter.ToInt32(virtualNode.GetAttribute("used_ratio"));
                                    diskGroupInfo.m_lstVirtualDisk.Add(virtualDiskInfo);
                                }

                                diskGroupInfoList.Add(diskGroupInfo);
                            }
                        }

                        // The three RAID ids differ only in the event code; all of them carry the
                        // same parsed list.
                        switch ((VNPE_EVENT_ID)command.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_RAID_STATUS_INFO:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusInfo, Data = diskGroupInfoList });
                                break;
                            case VNPE_EVENT_ID.EVENT_RAID_ERROR:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusError, Data = diskGroupInfoList });
                                break;
                            case VNPE_EVENT_ID.EVENT_RAID_REBUILD_FAILED:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.RAIDStatusRebuildFailed, Data = diskGroupInfoList });
                                break;
                        }
                        break;
                    }

                case VNPE_EVENT_ID.EVENT_DISK_ADDED:
                case VNPE_EVENT_ID.EVENT_DISK_REMOVED:
                    {
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);

                        // diskName stays null when the body has no root element, and is then sent
                        // as null Data.
                        string diskName = null;
                        if (rootXmlHelper.GetRootXml() != null)
                            diskName = rootXmlHelper.GetRootXml().GetAttribute("name").ToString();

                        switch ((VNPE_EVENT_ID)command.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_DISK_ADDED:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.DiskAdded, Data = diskName });
                                break;
                            case VNPE_EVENT_ID.EVENT_DISK_REMOVED:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.DiskRemoved, Data = diskName });
                                break;
                        }

                        // Logged after the event for both ids.
                        NiwDebug.WriteLine(string.Format("[{0}:{1}] OnEvent : evt = {2}, Drive = {3}",
                                        Address, GetConnectPort(), ((VNPE_COMMAND_ID)command.event_id).ToString(), diskName));
                        break;
                    }

                case VNPE_EVENT_ID.EVENT_TIME_CHANGED:
                    {
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);

                        // time stays 0 when there is no root element, and that 0 is sent as Data.
                        int time = 0;
                        if (rootXmlHelper.GetRootXml() != null)
                            time = ObjectByteArrayConverter.ToInt32(rootXmlHelper.GetRootXml().GetAttribute("time"));

                        FireEvent(new DeviceEventArgs() { EventCode = EventCode.TimeChanged, Data = time });
                        break;
                    }

                case VNPE_EVENT_ID.EVENT_SYSTEM_RESTART:
                case VNPE_EVENT_ID.EVENT_SYSTEM_RESET:
                    // No body is read for restart or reset; the id alone selects the code.
                    switch ((VNPE_EVENT_ID)command.event_id)
                    {
                        case VNPE_EVENT_ID.EVENT_SYSTEM_RESET:
                            FireEvent(new DeviceEventArgs() { EventCode = EventCode.SystemReset });
                            break;
                        case VNPE_EVENT_ID.EVENT_SYSTEM_RESTART:
                            FireEvent(new DeviceEventArgs() { EventCode = EventCode.SystemRestart });
                            break;
                    }
                    break;
                case VNPE_EVENT_ID.EVENT_MS_VIDEO_PROFILE_CHANGED:
                    {
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        // A new VNP_CAMERA that carries only the changed fields: live_video_source
                        // from VIDEO_PROFILE_CHANGED and uid from CAMERA. It is not looked up in
                        // or written to _objList, and a missing node leaves its field at the
                        // default.
                        VNP_CAMERA profileModifiedCamera = new VNP_CAMERA();

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);
                        XMLHelper eventXmlHelper = rootXmlHelper.GetRootXml();
                        if (eventXmlHelper != null)
                        {
                            XMLHelper profileXmlHelper = eventXmlHelper.GetXmlByNames("VIDEO_PROFILE_CHANGED");

                            if (profileXmlHelper != null)
                                profileModifiedCamera.live_video_source = ObjectByteArrayConverter.ToByte(profileXmlHelper.GetAttribute("video_profile"));

                            XMLHelper cameraXmlHelper = eventXmlHelper.GetXmlByNames("CAMERA");

                            if (cameraXmlHelper != null)
                                profileModifiedCamera.uid = ObjectByteArrayConverter.ToUInt32(cameraXmlHelper.GetAttribute("uid"));
                        }

                        // This switch has one case, matching the only id that reaches it.
                        switch ((VNPE_EVENT_ID)command.event_id)
                        {
                            case VNPE_EVENT_ID.EVENT_MS_VIDEO_PROFILE_CHANGED:
                                FireEvent(new DeviceEventArgs() { EventCode = EventCode.ProfileChanged, Data = profileModifiedCamera });
                                break;
                        }
                    }
                    break;
                case VNPE_EVENT_ID.EVENT_RECORD_FAIL:
                    {
                        byte[] body = GetEventBody(monitor);
                        if (body == null)
                            break;

                        XMLHelper rootXmlHelper = new XMLHelper(body, 0);

                        // The reason attribute is read as an int and stays 0 when there is no root
                        // element.
                        int recordFaliReason = 0;

                        if (rootXmlHelper.GetRootXml() != null)
                            recordFaliReason = ObjectByteArrayConverter.ToInt32(rootXmlHelper.GetRootXml().GetAttribute("reason"));

                        FireEvent(new DeviceEventArgs() { EventCode = EventCode.RecordFail, Data = recordFaliReason });

                        break;
                    }
                case VNPE_EVENT_ID.EVENT_CONNECT_FAIL:
                    {
                        // The parsed list is both merged into the session and passed as the Data
                        // of DeviceDisconnect; the inner block only scopes videoInfoList.
                        List<VNP_BASE_UNIT> storageServer = new List<VNP_BASE_UNIT>();

                        {
                            List<VideoInfo> videoInfoList = new List<VideoInfo>();

                            ParseXmlList(ref storageServer, ref videoInfoList, monitor.PacketStream,
                                Marshal.SizeOf(typeof(VNP_EVT_HEADER)),
                                monitor.PacketStreamLength - Marshal.SizeOf(typeof(VNP_EVT_HEADER)));

                            UpdateObjectList(storageServer, videoInfoList);

                            FireEvent(new DeviceEventArgs()
                            {
                                EventCode = EventCode.DeviceDisconnect,
                                Data = storageServer
                            });
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Copies the event body that follows the event header, or returns null when the
        /// header length does not fit inside the received packet.
        /// </summary>
        private static byte[] GetEventBody(Packet<VNP_EVT_HEADER> monitor)
        {
            // The header size comes from Marshal.SizeOf, so it follows the marshalled struct
            // layout used to read the header.
            int headerSize = Marshal.SizeOf(typeof(VNP_EVT_HEADER));
            // Widened to long so that the sums with headerSize below cannot overflow int before
            // they are compared.
            long bodyLength = (long)monitor.PacketHeader.length;

            // The body is rejected when the stream is missing, the length is negative, or header
            // plus body runs past either the packet's reported length or the array itself. With a
            // 16-byte header and a length of 40, a PacketStreamLength of 50 fails (56 > 50), while
            // 60 passes.
            if (monitor.PacketStream == null || bodyLength < 0 ||
                headerSize + bodyLength > (long)monitor.PacketStreamLength ||
                headerSize + bodyLength > monitor.PacketStream.Length)
            {
                NiwDebug.WriteLine(string.Format("[SL][MCS][OnEvent] : length"));
                return null;
            }

            // Exactly bodyLength bytes starting just after the header are copied, and any bytes
            // after them are ignored. A length of 0 yields an empty array rather than null, so
            // callers go on to parse an empty buffer.
            byte[] body = new byte[bodyLength];
            Array.Copy(monitor.PacketStream, headerSize, body, 0, body.Length);
            return body;
        }
    }
}
