/*
 * Answers read-only queries over the session's in-memory object list _objList, where each entry is
 * a VNP_BASE_UNIT tagged with a byte type and linked to other entries through uid, parent_l_uid
 * and parent_p_uid. Most methods filter by one TYPE value, sometimes with a parent or uid key, and
 * return a new list that is empty, not null, when nothing matches. GetAllAlarmIns chains two
 * passes: it first picks email-camera-alarm link entries, then the Alarm objects they point to.
 * The video methods join Video entries under a camera to the separate _videoInfoList by VideoID to
 * reach stream and codec details. In this file, only GetCodecType takes _thisLock while reading
 * _objList.
 */
using System.Collections.Generic;
using System.Linq;
using DataManMS.Structs;
using DataManMS.Enumerations;

namespace DataManMS
{
    /// <summary>
    /// MasterControlSession
    /// </summary>
    internal sealed partial class MasterControlSession : ControlSession
    {
        #region Methods : Public

        /// <summary>
        /// Alarm IN 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, uint emailID, byte type)
        {
            // First pass collects the link entries that belong to the camera (parent_l_uid) and
            // carry the caller's type byte.
            List<VNP_EMAIL_CAMERA_ALARM> lstCameraAlram = new List<VNP_EMAIL_CAMERA_ALARM>();
            foreach (DataManMS.Structs.VNP_BASE_UNIT obj in _objList)
            {
                if (obj.parent_l_uid == cameraID && obj.type == type)
                {
                    // The as-cast silently skips entries that pass the key and type test but are
                    // not VNP_EMAIL_CAMERA_ALARM instances.
                    VNP_EMAIL_CAMERA_ALARM lstCam = obj as VNP_EMAIL_CAMERA_ALARM;
                    if (lstCam != null) lstCameraAlram.Add(lstCam);
                }
            }
            // Second pass keeps only links for the requested email and resolves each one to the
            // Alarm-type objects that share its uid. For example, with cameraID 5 and emailID 9, a
            // link under camera 5 whose email_uid is 9 and whose uid is 12 adds every Alarm object
            // with uid 12.
            List<DataManMS.Structs.VNP_BASE_UNIT> lstCameraIn = new List<DataManMS.Structs.VNP_BASE_UNIT>();
            {
                foreach (VNP_EMAIL_CAMERA_ALARM cameraAlarm in lstCameraAlram)
                {
                    if (cameraAlarm.email_uid == emailID)
                    {
                        // Two links carrying the same uid add the same Alarm objects twice,
                        // because results are appended per link and not deduplicated.
                        lstCameraIn.AddRange(_objList.FindAll(obj => obj.uid == cameraAlarm.uid && obj.type == (byte)DataManMS.Enumerations.TYPE.Alarm));
                    }
                }
            }
            // Empty when no link matches both the camera and the email.
            return lstCameraIn;
        }

        /// <summary>
        /// Alarm OUT 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllAlarmOuts()
        {
            // Returns every AlarmDevice entry regardless of parent; the overload below narrows the
            // result by parent_p_uid.
            List<DataManMS.Structs.VNP_BASE_UNIT> lstCameraIn = _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.AlarmDevice);
            return lstCameraIn;
        }

        /// <summary>
        /// Alarm OUT 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllAlarmOuts(uint deviceID)
        {
            List<DataManMS.Structs.VNP_BASE_UNIT> lstCameraIn = _objList.FindAll(obj => obj.parent_p_uid == deviceID && obj.type == (byte)DataManMS.Enumerations.TYPE.AlarmDevice);
            return lstCameraIn;
        }

        /// <summary>
        /// Layout 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllLayouts()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.Layout);
        }
        
        /// <summary>
        /// Schedule 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllSchedules()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.Schedule);
        }

        /// <summary>
        /// Schedule Line 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllScheduleLines(uint scheduleID)
        {
            return _objList.FindAll(obj => obj.parent_l_uid == scheduleID && obj.type == (byte)DataManMS.Enumerations.TYPE.ScheduleLine);
        }

        /// <summary>
        /// Remote Backup - Schedule Line 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(uint scheduleID)
        {
            // Matches on the entry's own uid, not on a parent key, so the schedule ID is compared
            // with uid here.
            return _objList.FindAll(obj => obj.uid == scheduleID && obj.type == (byte)DataManMS.Enumerations.TYPE.RemoteBackupLine);
        }

        /// <summary>
        /// Email 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEmails()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.Email);
        }

        /// <summary>
        /// Email을 받을사람 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEmailReceivers(uint emailID)
        {
            // Where plus ToList gives the same result as the FindAll form used by the sibling
            // methods: a new list in _objList order.
            IEnumerable<DataManMS.Structs.VNP_BASE_UNIT> lstEmailRecv = _objList.Where(obj => obj.parent_l_uid == emailID && obj.type == (byte)DataManMS.Enumerations.TYPE.EmailReceiver);
            return lstEmailRecv.ToList();
        }

        /// <summary>
        /// Email을 받을사람 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEmailCCs(uint emailID)
        {
            // Same parent_l_uid filter as GetAllEmailReceivers, applied to EmailCc entries
            // instead.
            return _objList.FindAll(obj => obj.parent_l_uid == emailID && obj.type == (byte)DataManMS.Enumerations.TYPE.EmailCc);
        }

        /// <summary>
        /// Email/CameraAlarm 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEmailCameras(uint emailID)
        {
            // Like GetAllScheduleRemoteBackupLines, this filters on uid rather than a parent key.
            return _objList.FindAll(obj => obj.uid == emailID && obj.type == (byte)DataManMS.Enumerations.TYPE.EmailCameraConfig);
        }

        /// <summary>
        /// 카메라에 Email 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEmailCameraAlrams(uint emailID)
        {
            // Camera-alarm links are found here by their parent_l_uid, whereas GetAllAlarmIns
            // looks them up by camera through the same field and then checks email_uid.
            return _objList.FindAll(obj => obj.parent_l_uid == emailID && obj.type == (byte)DataManMS.Enumerations.TYPE.EmailCameraAlarm);
        }

        /// <summary>
        /// Backup-Common 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllBackupCommon()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.BackupCommon);
        }

        /// <summary>
        /// Backup-Schedule 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllBackupSchedules()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.BackupSchedule);
        }

        /// <summary>
        /// Backup-Remote 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllBackupRemotes()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.BackupRemote);
        }

        /// <summary>
        /// User Group 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllUserGroups()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.UserGroup);
        }

        /// <summary>
        /// User 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllUsers(uint userGroupID)
        {
            // Users are grouped by parent_l_uid, so an ID that matches no user group yields an
            // empty list.
            return _objList.FindAll(obj => obj.parent_l_uid == userGroupID && obj.type == (byte)(DataManMS.Enumerations.TYPE.User));
        }

        /// <summary>
        /// DiskInfo 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllDiskInfos()
        {
            return _objList.FindAll(obj => obj.type == (byte)DataManMS.Enumerations.TYPE.DiskInfo);
        }

        /// <summary>
        /// IpFilter 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllIpFilters()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.IpFilter));
        }

        /// <summary>
        /// DeviceSp 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllDeviceSps()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.DeviceSp));
        }

        /// <summary>
        /// Vendor 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllVendors()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.Vendor));
        }

        /// <summary>
        /// EventSound 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEventSounds()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.EventSound));
        }

        /// <summary>
        /// EventSoundFile 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllEventSoundFiles()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.EventSoundFile));
        }

        /// <summary>
        /// CamRecExpHour 정보를 모두 가져온다.
        /// </summary>
        public List<DataManMS.Structs.VNP_BASE_UNIT> GetAllCamRecExpHour()
        {
            return _objList.FindAll(obj => obj.type == (byte)(DataManMS.Enumerations.TYPE.CameraRecordingHour));
        }

        /// <summary>
        /// Returns null when the ID is not a camera, when the source is not one of the five handled
        /// values, or when no matching video has an entry in _videoInfoList.
        /// </summary>
        public DataManMS.Structs.VNP_VIDEO_INFO GetVideoInfo(uint cameraID, VideoSource source)
        {
            // GetObject's result is cast with as, so an ID that belongs to a non-camera object
            // yields null here just as a missing ID does.
            DataManMS.Structs.VNP_CAMERA camera = GetObject(cameraID) as DataManMS.Structs.VNP_CAMERA;
            if (camera == null) return null;
            // The switch below sets this value in each handled case; the default case returns
            // before it is read.
            byte streamType = camera.live_video_source;
            switch (source)
            {
                case VideoSource.Live:
                    streamType = camera.live_video_source;
                    break;
                case VideoSource.Live2:
                    streamType = camera.live_video_source2;
                    break;
                case VideoSource.Mobile:
                    streamType = camera.mobile_video_source;
                    break;
                case VideoSource.Record:
                    // For example, Record with record_video_source equal to 2 makes the loop below
                    // look for a video whose oid[8] is 2.
                    streamType = camera.record_video_source;
                    break;
                case VideoSource.Record2:
                    streamType = camera.record_video_source2;
                    break;
                default:
                    return null;
            }
            if (camera != null)
            {
                // Videos are children of the camera through parent_p_uid.
                List<DataManMS.Structs.VNP_BASE_UNIT> lstVideo = _objList.FindAll(obj => obj.parent_p_uid == camera.uid && obj.type == (byte)DataManMS.Enumerations.TYPE.Video);
                // The foreach casts each Video-type entry to VNP_VIDEO, so every such entry must
                // be a VNP_VIDEO instance or the loop throws InvalidCastException.
                foreach (VNP_VIDEO video in lstVideo)
                {
                    // The byte at index 8 of the video's oid is compared with the chosen stream
                    // byte, so oid must hold at least nine bytes.
                    if (video.oid[8] == streamType)
                    {
                        VideoInfo vi = _videoInfoList.Find(item => item.VideoID == video.uid);
                        // A matching video with no info entry does not end the search; the loop
                        // moves to the next video, and the first match in _objList order wins.
                        if (vi != null) return vi.Data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the info up directly by video uid, skipping the camera and stream-type resolution
        /// of the overload above.
        /// </summary>
        public DataManMS.Structs.VNP_VIDEO_INFO GetVideoInfo(uint videoID)
        {
            VideoInfo vi = _videoInfoList.Find(item => item.VideoID == videoID);
            if (vi != null) return vi.Data;
            return null;
        }

        public List<DataManMS.Structs.VNP_CODEC_INFO> GetCodecType(uint cameraUid)
        {
            DataManMS.Structs.VNP_CAMERA camera = GetObject(cameraUid) as DataManMS.Structs.VNP_CAMERA;
            // An unknown camera ID returns this empty list, never null.
            List<DataManMS.Structs.VNP_CODEC_INFO> lstCodecInfo = new List<DataManMS.Structs.VNP_CODEC_INFO>();
            if (camera != null)
            {
                List<DataManMS.Structs.VNP_BASE_UNIT> lstVideo;
                // Only the FindAll snapshot is taken under the lock; the loop below runs over the
                // copy, and _videoInfoList is searched without holding the lock.
                lock (_thisLock)
                {
                    lstVideo = _objList.FindAll(obj => obj.parent_p_uid == camera.uid && obj.type == (byte)DataManMS.Enumerations.TYPE.Video);
                }
                for (int i = 0; i < lstVideo.Count; i++)
                {
                    VideoInfo vi = _videoInfoList.Find(item => item.VideoID == lstVideo[i].uid);
                    // Videos that lack an info entry, or whose entry holds null Data, are left
                    // out, so the list may be shorter than the camera's video count.
                    if (vi != null && vi.Data != null)
                        lstCodecInfo.Add(vi.Data.sCodecInfo);
                }
            }
            // Holds one codec entry per camera video that has info, in _objList order.
            return lstCodecInfo;
        }

        #endregion
    }
}
