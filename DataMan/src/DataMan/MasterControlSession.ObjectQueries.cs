/*
 * Answers read-only queries over the session's shared in-memory unit list `_objList` and builds
 * XML requests from those units. Most queries filter `_objList` by a `UnitType` byte plus a `uid`
 * or `parent_l_uid` link and return a new list, so callers can change the result without touching
 * the stored list. `GetVideoInfo` and `GetCodecType` go from a camera to its VIDEO units by
 * `parent_p_uid`, then to the matching entries in `_videoInfoList`. `GetXMLHelper` turns an object
 * or a mixed list of units into an `XMLHelper` tree whose shape depends on the sub-command byte;
 * for most NVR-group sub-commands it also reads the NVR unit from `_objList`. `GetCodecType` takes
 * `_thisLock` while scanning `_objList`, and the other members read it without taking that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataMan.Utility;
using DataMan.Structs;
using DataMan.Enumerations;

namespace DataMan
{
    internal sealed partial class MasterControlSession: ControlSession
    {
        #region public function

        /// <summary>
        /// Two passes over `_objList`: first the units whose `parent_l_uid` is the camera and whose
        /// type equals `type`, then, for each of those, every ALARM_IN unit with the same `uid`.
        /// Each first-pass match adds its own copy of the second-pass matches, so two links with
        /// uid 7 put the ALARM_IN with uid 7 in the result twice. No matches gives an empty list.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, byte type)
        {
            List<VNP_BASE_UNIT> cameraAlarmList = _objList.FindAll
               (obj => obj.parent_l_uid == cameraID && obj.type == type);
            List<VNP_BASE_UNIT> alarmIns = new List<VNP_BASE_UNIT>();
            foreach (VNP_BASE_UNIT cameraAlarm in cameraAlarmList)
            {
                // The second pass matches on `uid`, not on a parent link, so the first-pass unit
                // and the alarm input share one identifier.
                alarmIns.AddRange(_objList.FindAll
                    (obj => obj.uid == cameraAlarm.uid && obj.type == (byte)global::DataMan.Enumerations.UnitType.ALARM_IN));
            }
            return alarmIns;
        }

        /// <summary>
        /// Same two passes as the overload above, but only first-pass units that are
        /// `VNP_EMAIL_CAMERA_ALARM` are kept. Units of the requested type that fail the `as` cast
        /// are dropped silently, and the kept ones are then narrowed to those whose `email_uid`
        /// equals `emailID`.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, uint emailID, byte type)
        {
            List<VNP_EMAIL_CAMERA_ALARM> cameraAlarmList = new List<VNP_EMAIL_CAMERA_ALARM>();
            foreach (VNP_BASE_UNIT camera in _objList)
            {
                if (camera.parent_l_uid == cameraID && camera.type == type)
                {
                    VNP_EMAIL_CAMERA_ALARM cameraAlarm = camera as VNP_EMAIL_CAMERA_ALARM;
                    if (cameraAlarm != null)
                        cameraAlarmList.Add(cameraAlarm);
                }
            }

            List<VNP_BASE_UNIT> alarmIns = new List<VNP_BASE_UNIT>();
            foreach (VNP_EMAIL_CAMERA_ALARM cameraAlarm in cameraAlarmList)
            {
                // For example, with emailID 3, a camera alarm whose email_uid is 4 contributes
                // nothing even though its camera matched.
                if (cameraAlarm.email_uid == emailID)
                {
                    alarmIns.AddRange(_objList.FindAll
                        (obj => obj.uid == cameraAlarm.uid && obj.type == (byte) global::DataMan.Enumerations.UnitType.ALARM_IN));
                }
            }
            return alarmIns;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmOuts()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.ALARM_OUT);
        }

        public List<VNP_BASE_UNIT> GetAllLayouts()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.LAYOUT);
        }

        public List<VNP_BASE_UNIT> GetAllSchedules()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.SCHEDULE);
        }

        /// <summary>
        /// Schedule lines are found by `uid` equal to the schedule's id rather than by a parent
        /// link, so a schedule and its lines share one uid.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllScheduleLines(uint scheduleID)
        {
            return _objList.FindAll(obj => obj.uid == scheduleID && obj.type == 
                (byte)global::DataMan.Enumerations.UnitType.SCHEDULE_LINE);
        }

        public List<VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(uint scheduleID)
        {
            return _objList.FindAll(obj => obj.uid == scheduleID && obj.type ==
                (byte)global::DataMan.Enumerations.UnitType.SCHEDULE_REMOTE_BACKUP_LINE);
        }

        public List<VNP_BASE_UNIT> GetAllHolidays()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.HOLIDAY);
        }

        public List<VNP_BASE_UNIT> GetAllEmails()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.EMAIL);
        }

        /// <summary>
        /// `Where(...).ToList()` gives the same new list, in the same order, as the `FindAll` calls
        /// used elsewhere.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllEmailReceivers(uint emailID)
        {
            return _objList.Where(obj => obj.parent_l_uid == emailID
                && obj.type == (byte)global::DataMan.Enumerations.UnitType.EMAIL_RECEIVER).ToList();
        }

        public List<VNP_BASE_UNIT> GetAllEmailCCs(uint emailID)
        {
            return _objList.FindAll(obj => obj.parent_l_uid == emailID
                && obj.type == (byte)global::DataMan.Enumerations.UnitType.EMAIL_CC);
        }

        public List<VNP_BASE_UNIT> GetAllEmailCameras(uint emailID)
        {
            // Email cameras are matched by `uid` equal to the email id, whereas receivers, CCs and
            // camera alarms are matched by `parent_l_uid`.
            return _objList.FindAll(obj => obj.uid == emailID
                && obj.type == (byte)global::DataMan.Enumerations.UnitType.EMAIL_CAMERA);
        }

        public List<VNP_BASE_UNIT> GetAllEmailCameraAlrams(uint emailID)
        {

            // Filters only on `parent_l_uid`, so this returns the alarms of every camera linked to
            // the email, not those of one camera.
            return _objList.FindAll(obj => obj.parent_l_uid == emailID
                && obj.type == (byte)global::DataMan.Enumerations.UnitType.EMAIL_CAMERA_ALARM);
        }

        public List<VNP_BASE_UNIT> GetAllBackupCommon()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.BACKUP_COMMON);
        }

        public List<VNP_BASE_UNIT> GetAllBackupSchedules()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.BACKUP_SCHEDULE);
        }

        public List<VNP_BASE_UNIT> GetAllBackupRemotes()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.BACKUP_REMOTE);
        }

        public List<VNP_BASE_UNIT> GetAllUserGroups()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.USER_GROUP);
        }

        /// <summary>
        /// Users belong to a group through `parent_l_uid`, so users with no matching group id are
        /// never returned.
        /// </summary>
        public List<VNP_BASE_UNIT> GetAllUsers(uint userGroupID)
        {
            return _objList.FindAll
                (obj => obj.parent_l_uid == userGroupID && obj.type == (byte)global::DataMan.Enumerations.UnitType.USER);
        }

        public List<VNP_BASE_UNIT> GetAllDiskInfos()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.DISK);
        }

        public List<VNP_BASE_UNIT> GetAllIpFilters()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.IP_FILTER);
        }

        public List<VNP_BASE_UNIT> GetAllDeviceSps()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.DEVICE_SP);
        }

        public List<VNP_BASE_UNIT> GetAllVendors()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.VENDOR);
        }

        public List<VNP_BASE_UNIT> GetAllEventSounds()
        {
            return _objList.FindAll(obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.EVENT_SOUND);
        }

        public List<VNP_BASE_UNIT> GetAllEventSoundFiles()
        {
            return _objList.FindAll
                (obj => obj.type == (byte)global::DataMan.Enumerations.UnitType.EVENT_SOUND_FILE);
        }

        /// <summary>
        /// Returns null when the id is not a `VNP_CAMERA`, when `source` is not Live, Live2 or
        /// Record, or when no VIDEO unit of the camera has stored info. Otherwise it returns the
        /// `Data` of the first matching video, in `_objList` order.
        /// </summary>
        public VNP_VIDEO_INFO GetVideoInfo(uint cameraID, VideoSource source)
        {
            VNP_CAMERA camera = GetObject(cameraID) as VNP_CAMERA;
            if (camera == null)
                return null;
            // Every reachable case overwrites this value, because the default case returns before
            // it is used.
            byte sourceByte = camera.live_video_source;
            switch (source)
            {
                case VideoSource.Live:
                    sourceByte = camera.live_video_source;
                    break;
                case VideoSource.Live2:
                    sourceByte = camera.live_video_source2;
                    break;
                case VideoSource.Record:
                    sourceByte = camera.record_video_source;
                    break;
                default: return null;
            }
            if (camera != null)
            {
                // Videos hang off the camera through `parent_p_uid`, not through `parent_l_uid` as
                // alarms do.
                List<VNP_BASE_UNIT> videos = _objList.FindAll(obj => obj.parent_p_uid == camera.uid
                    && obj.type == (byte)global::DataMan.Enumerations.UnitType.VIDEO);
                for (int i = 0; i < videos.Count; i++)
                {
                    // The cast assumes every VIDEO-typed unit is a `VNP_VIDEO`; any other object
                    // here throws `InvalidCastException`.
                    VNP_VIDEO video = (VNP_VIDEO)videos[i];
                    // Byte 8 of the video's `oid` must equal the camera's chosen source byte. For
                    // example, Live2 with `live_video_source2` = 2 selects the video whose
                    // `oid[8]` is 2, and `oid` must hold at least nine bytes or this indexer
                    // throws.
                    if (video.oid[8] == sourceByte)
                    {
                        VideoInfo videoInfo = _videoInfoList.Find(item => item.VideoID == video.uid);
                        // A video that matches but has no `VideoInfo` entry does not end the
                        // search, and the loop goes on to the next video.
                        if (videoInfo != null)
                            return videoInfo.Data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one codec entry per VIDEO unit of the camera that has a `VideoInfo` with
        /// non-null `Data`, in `_objList` order. An unknown camera or a camera with no videos gives
        /// an empty list, never null.
        /// </summary>
        public List<VNP_CODEC_INFO> GetCodecType(uint cameraUid)
        {
            VNP_CAMERA camera = GetObject(cameraUid) as VNP_CAMERA;
            List<VNP_CODEC_INFO> codecInfoList = new List<VNP_CODEC_INFO>();

            if (camera != null)
            {
                List<VNP_BASE_UNIT> videos = null;
                // Only the scan of `_objList` is under `_thisLock`. The `_videoInfoList` lookups
                // below run after the lock is released.
                lock (_thisLock)
                {
                    videos = _objList.FindAll(obj => obj.parent_p_uid == camera.uid
                    && obj.type == (byte) global::DataMan.Enumerations.UnitType.VIDEO);
                }

                for (int i = 0; i < videos.Count; i++)
                {
                    VideoInfo videoInfo = _videoInfoList.Find(item => item.VideoID == videos[i].uid);
                    if (videoInfo != null && videoInfo.Data != null)
                    {
                        codecInfoList.Add(videoInfo.Data.sCodecInfo);
                    }
                }
            }
            return codecInfoList;
        }
        #endregion public function

        #region GetXMLHelper

        /// <summary>
        /// Maps a sub-command byte and its payload to an `XMLHelper` tree. Unlisted sub-commands
        /// return null. An NVR-group sub-command also returns null when `obj` is a `VNP_NVR` but
        /// the sub-command is neither NVR_REGISTER nor CAMERA_ACTIVATE. Callers must therefore
        /// handle a null result.
        /// </summary>
        private XMLHelper GetXMLHelper(object obj, byte subType)
        {
            XMLHelper xmlHelper = null;

            switch ((VNPE_SUB_COMMAND_ID)subType)
            {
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

                    // When the payload is the NVR itself, it becomes the root. Only the register
                    // and camera-activate cases produce output here.
                    if (obj is VNP_NVR)
                    {
                        VNP_NVR nvr = obj as VNP_NVR;
                        switch ((VNPE_SUB_COMMAND_ID)subType)
                        {
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_REGISTER:
                                xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                break;
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_ACTIVATE:
                                xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                // Adds one ACTIVATE_CAMERA node per array slot, with its index and
                                // the value of that slot. No slot is skipped, so [5, 0] yields
                                // index 0 with uid 5 and index 1 with uid 0.
                                uint[] cameraActivate = nvr.camera_activate;
                                for (int i = 0; i <  cameraActivate.Length; i++)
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
                        // Otherwise the NVR root comes from the first NVR-typed unit in
                        // `_objList`, and the payload is nested under it as a named child node.
                        VNP_NVR nvr = _objList.Find(obj1 => obj1.type ==
                            (byte)global::DataMan.Enumerations.UnitType.NVR) as VNP_NVR;
                        switch ((VNPE_SUB_COMMAND_ID)subType)
                        {
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_SETTING:
                            case VNPE_SUB_COMMAND_ID.CMD_SUB_SYSTEM_LOG:
                                // SYSTEM_LOG is serialized exactly like SYSTEM_SETTING. The
                                // payload must be a `VNP_SYSTEM_SETTING`, because the loop below
                                // dereferences it.
                                VNP_SYSTEM_SETTING systemSetting = obj as VNP_SYSTEM_SETTING;
                                xmlHelper = XMLHelperEx.ObjToXml(nvr, "NVR");
                                xmlHelper.BeginNode("SYSTEM_SETTING", systemSetting);

                                int startPos = 0;
                                // `allowed_ip` is read as up to ten fixed 129-byte slots starting
                                // at offset 0, 129, 258 and so on. If the third slot (offset 258)
                                // converts to an empty string, only two ALLOWED_IP nodes are
                                // written. `Array.Copy` throws if the buffer ends before a slot
                                // that is reached.
                                for (int i = 0; i < 10; i++)
                                {
                                    byte[] allowedIp = new byte[129];
                                    Array.Copy(systemSetting.allowed_ip, startPos, allowedIp, 0, allowedIp.Length);
                                    string allowedIpString = ObjectByteArrayConverter.ByteArrayToString(allowedIp);

                                    if (allowedIpString.Length <= 0)
                                        break;

                                    xmlHelper.BeginNode("ALLOWED_IP");
                                    xmlHelper.SetAttribute("allowed_ip", allowedIpString);
                                    xmlHelper.EndNode();
                                    // The offset advances only after a non-empty slot, because an
                                    // empty slot has already ended the loop.
                                    startPos += 129;
                                }

                                break;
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
                    break;

                // Device payloads, for both sub-commands, are serialized directly as a DEVICE root
                // with no wrapper.
                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_DEVICE_REGISTER:
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "DEVICE");
                    break;

                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA:
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "CAMERA");
                    break;

                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_AV:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_REC_EVENT:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_SCHEDULE:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_EVENT:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_RECORD:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_CAMERA_DISK:
                    // In list form, each CAMERA unit becomes a CAMERA node, and its children are
                    // the ALARM_IN units whose `parent_l_uid` equals that camera's `uid`. Units of
                    // any other type in the list are ignored.
                    if (obj is List<VNP_BASE_UNIT>)
                    {
                        List<VNP_BASE_UNIT> cameraList = obj as List<VNP_BASE_UNIT>;
                        List<VNP_BASE_UNIT> cameras
                            = cameraList.FindAll(obj1 => obj1.type == (byte)global::DataMan.Enumerations.UnitType.CAMERA);
                        xmlHelper = new XMLHelper("CAMERA_LIST");
                        foreach (var camera in cameras)
                        {
                            // Each CAMERA node is closed after its alarms, as in the e-mail branch.
                            xmlHelper.BeginNode("CAMERA", camera);
                            List<VNP_BASE_UNIT> alarms = cameraList.FindAll(obj2 => obj2.type == (byte)global::DataMan.Enumerations.UnitType.ALARM_IN &&
                            obj2.parent_l_uid == camera.uid);
                            foreach (var alarm in alarms)
                            {
                                xmlHelper.BeginNode("ALARM", alarm);
                                xmlHelper.EndNode();
                            }
                            xmlHelper.EndNode();
                        }
                    }
                    else
                    {
                        // A single non-list payload becomes one CAMERA node under CAMERA_LIST,
                        // with no alarm children.
                        xmlHelper = new XMLHelper("CAMERA_LIST");
                        xmlHelper.BeginNode("CAMERA", obj);
                    }
                    break;

                case VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO:
                    xmlHelper = new XMLHelper("VIDEO_INFO");
                    // The payload is placed unchanged under a VIDEO_INFO root.
                    xmlHelper.BeginNode("VIDEO_SETTING", obj);
                    break;

                case VNPE_SUB_COMMAND_ID.CMD_SUB_EVENT_ALARM_PRESET:

                    xmlHelper = new XMLHelper("ALARM_PRESET");
                    // The payload is written as one ALARM_IN node under an ALARM_PRESET root.
                    xmlHelper.BeginNode("ALARM_IN", obj);
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_NVR_DISK_ALLOC:
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "DISK_INFO");
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_SCHEDULE:
                    // In list form, the first SCHEDULE unit becomes the root. Every SCHEDULE_LINE
                    // unit in the list is added as a child, whatever its uid, so the caller must
                    // pass only the lines of that schedule.
                    if (obj is List<VNP_BASE_UNIT>)
                    {
                        List<VNP_BASE_UNIT> scheduleList = obj as List<VNP_BASE_UNIT>;
                        VNP_BASE_UNIT schedule = (obj as List<VNP_BASE_UNIT>).Find(obj1 =>
                            obj1.type == (byte)global::DataMan.Enumerations.UnitType.SCHEDULE);
                        List<VNP_BASE_UNIT> scheduleLines = scheduleList.FindAll(obj1 => 
                            obj1.type == (byte)global::DataMan.Enumerations.UnitType.SCHEDULE_LINE);
                        xmlHelper = XMLHelperEx.ObjToXml(schedule, "SCHEDULE");
                        foreach (var scheduleLine in scheduleLines)
                        {
                            xmlHelper.BeginNode("SCHEDULE_LINE", scheduleLine);
                            xmlHelper.EndNode();
                        }
                    }
                    else
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "SCHEDULE");
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_HOLIDAY:
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "HOLIDAY");
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_EMAIL:
                    // In list form, the first EMAIL unit is the root, and its children follow in a
                    // fixed order: receivers, CCs, then cameras. Each camera node holds the
                    // EMAIL_CAMERA_ALARM units whose `parent_l_uid` equals that camera's `uid`.
                    if (obj is List<VNP_BASE_UNIT>)
                    {
                        List<VNP_BASE_UNIT> emailList = obj as List<VNP_BASE_UNIT>;
                        VNP_BASE_UNIT email = emailList.Find(obj1 => obj1.type == 
                            (byte)global::DataMan.Enumerations.UnitType.EMAIL);
                        List<VNP_BASE_UNIT> receivers = emailList.FindAll(obj1 => obj1.type ==
                            (byte)global::DataMan.Enumerations.UnitType.EMAIL_RECEIVER);
                        List<VNP_BASE_UNIT> ccs = emailList.FindAll(obj1 => obj1.type ==
                            (byte)global::DataMan.Enumerations.UnitType.EMAIL_CC);
                        List<VNP_BASE_UNIT> cameras = emailList.FindAll(obj1 => obj1.type ==
                            (byte)global::DataMan.Enumerations.UnitType.EMAIL_CAMERA);
                        xmlHelper = XMLHelperEx.ObjToXml(email, "EMAIL");

                        foreach (var receiver in receivers)
                        {
                            xmlHelper.BeginNode("RECEIVER", receiver);
                            xmlHelper.EndNode();
                        }
                        foreach (var cc in ccs)
                        {
                            xmlHelper.BeginNode("CC", cc);
                            xmlHelper.EndNode();
                        }
                        foreach (var camera in cameras)
                        {
                            xmlHelper.BeginNode("CAMERA", camera);
                            // Here alarms are tied to a camera, while `GetAllEmailCameraAlrams`
                            // ties them to the email id, so the list passed in must link alarms to
                            // camera uids.
                            List<VNP_BASE_UNIT> alarms = emailList.FindAll(obj2 => obj2.type 
                                == (byte)global::DataMan.Enumerations.UnitType.EMAIL_CAMERA_ALARM &&
                            obj2.parent_l_uid == camera.uid);
                            foreach (var alarm in alarms)
                            {
                                xmlHelper.BeginNode("ALARM", alarm);
                                xmlHelper.EndNode();
                            }
                            xmlHelper.EndNode();
                        }
                    }
                    else
                        xmlHelper = XMLHelperEx.ObjToXml(obj, "EMAIL");
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_BACKUP_SCHEDULE:
                    // The payload must be a `VNP_BACKUP_SCHEDULE`, because `cam_uid` is enumerated
                    // without a null check.
                    VNP_BACKUP_SCHEDULE  backupSchedule = obj as VNP_BACKUP_SCHEDULE;
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "BACKUP_SCHEDULE");
                    foreach (var camUid in backupSchedule.cam_uid)
                    {
                        // Each camera id is wrapped in a new `VNP_CAMERA` with only `uid` set, so
                        // its other fields are written with their default values.
                        VNP_CAMERA camera = new VNP_CAMERA();
                        camera.uid = camUid;
                        xmlHelper.BeginNode("CAMERA", camera);
                        xmlHelper.EndNode();
                    }
                    break;
                case VNPE_SUB_COMMAND_ID.CMD_SUB_USERGROUP:
                case VNPE_SUB_COMMAND_ID.CMD_SUB_USER:
                    // User and user-group payloads both use a USER_GROUP root, so the element name
                    // does not tell which of the two was sent.
                    xmlHelper = XMLHelperEx.ObjToXml(obj, "USER_GROUP");
                    break;
            }

            return xmlHelper;
        }
        
        #endregion GetXMLHelper
    }
}
