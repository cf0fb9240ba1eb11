/*
 * Wraps one MasterControlSession for the rest of the library: it mirrors the credentials,
 * reconfigures and reconnects the session, and exposes the session's cached object queries.
 * Responses come back through OnResponse, which updates the logged-in flag and the server time
 * zone before passing them to the base class. Request methods check that flag, so nothing is sent
 * between Connect and Authenticate_OK. Object commands serialize the object into an OBJECT_LIST
 * XML body. Calls that take no sequence number draw one from Seq.Increment().
 */
using System;
using System.Collections.Generic;
using DataManMS.EventArgs;
using DataManMS.Structs;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.Utility;

namespace DataManMS
{
    /// <summary>
    /// Thin wrapper over one MasterControlSession: connection and request calls are forwarded, and
    /// requests are dropped (false) while not logged in.
    /// </summary>
    internal sealed class MasterServer : Server
    {
        /// <summary>
        /// The one session, created in the constructor; Connect reconfigures it rather than
        /// replacing it.
        /// </summary>
        MasterControlSession _controlSession;

        /// <summary>
        /// Set on Authenticate_OK and cleared when Connect starts, on Disconnect, on
        /// Authenticate_Failed, on Connect_Failed and on Disconnect_OK.
        /// </summary>
        bool _IsConnected = false;

        public List<VNP_BASE_UNIT> ObjectList { get { return _controlSession.ObjectList; } }

        public override string UserID
        {
            get { return _controlSession.UserID; }
            set { _controlSession.UserID = value; }
        }

        public override string Password
        {
            get { return _controlSession.Password; }
            set { _controlSession.Password = value; }
        }

        /// <summary>
        /// The reason the next Disconnect sends with its logout.
        /// </summary>
        public VNPE_SUB_COMMAND_ID DisconnectType { get; set; }

        public bool IsConnected
        {
            // Both conditions must hold: the link is up and the login was accepted. While a login
            // is pending, this is false.
            get { return _controlSession.IsConnect && _IsConnected; }
        }

        public MasterServer(string address, int controlPort, int controlSSLPort, bool useSSL, string userID, string password, VNPE_MODE clientMode, bool useSsl)
        {
            // TLS is enabled when either SSL flag is true. The session's events are subscribed
            // once, here.
            _controlSession = new MasterControlSession(address, controlPort, controlSSLPort, userID, password, clientMode, useSSL || useSsl);
            _controlSession.Event += OnEvent;
            _controlSession.Response += OnResponse;
        }

        /// <summary>
        /// (Re)connects to controlPort, or with TLS to controlSSLPort when sslInfo.use_ssl is 1.
        /// </summary>
        public override void Connect(string address, int controlPort, int controlSSLPort, VNP_SSL_CONFIG sslInfo, string userID, string password, byte[] objectid)
        {
            // Cleared first so requests are refused until the new login succeeds.
            _IsConnected = false;
            _controlSession.Address = address;
            _controlSession.SetPort(controlPort);
            _controlSession.SetSSLPort(controlSSLPort);
            // Only use_ssl == 1 selects TLS; any other value gives plain TCP, whatever the
            // constructor flags were.
            _controlSession.UseSSL = sslInfo.use_ssl == 1;
            _controlSession.UserID = userID;
            _controlSession.Password = password;
            // A null objectid is allowed; the login then omits the oid attribute.
            _controlSession.ObjectID = objectid;
            _controlSession.Connect(sslInfo);
        }

        public override void Disconnect()
        {
            _IsConnected = false;
            _controlSession.Disconnect(DisconnectType);
        }

        public override void OnResponse(DeviceEventArgs e)
        {
            // The flag and time zone are updated before base.OnResponse runs, so that call already
            // sees the new state.
            switch (e.ResponseCode)
            {
                case ResponseCode.Authenticate_OK:
                    _IsConnected = true;
                    // Login data is read as an object[] whose element 1 holds the time zone. If
                    // Data is not an array or that element has another type, the time zone stays
                    // as it was.
                    object[] login = e.Data as object[];
                    VNP_RES_TIMEZONE_INFO tz = login == null ? null : login[1] as VNP_RES_TIMEZONE_INFO;
                    if (tz != null)
                    {
                        Timezone = tz.timezone;
                        Daylight = tz.is_daylight;
                    }
                    break;
                case ResponseCode.Get_TimeZoneInformation_OK:
                    VNP_RES_TIMEZONE_INFO info = e.Data as VNP_RES_TIMEZONE_INFO;
                    Timezone = info.timezone;
                    Daylight = info.is_daylight;
                    break;
                case ResponseCode.Authenticate_Failed:
                case ResponseCode.Connect_Failed:
                case ResponseCode.Disconnect_OK:
                    _IsConnected = false;
                    break;
            }
            base.OnResponse(e);
        }

        #region Requests
        public bool RequestXml(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            // Each request returns false without sending while not logged in; true means only that
            // it was handed to the session, not that the server accepted it.
            if (!IsConnected) return false;
            _controlSession.RequestXml(cmdID, seq);
            return true;
        }

        public bool RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            if (!IsConnected) return false;
            _controlSession.RequestXml(cmdID, subCmdID, seq);
            return true;
        }

        public bool RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            if (!IsConnected) return false;
            _controlSession.RequestXml(cmdID, body, seq);
            return true;
        }

        public bool RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            if (!IsConnected) return false;
            _controlSession.RequestXml(cmdID, subCmdID, body, seq);
            return true;
        }

        public bool RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            if (!IsConnected) return false;
            _controlSession.RequestXml(cmdID, subCmdID, body, data, seq);
            return true;
        }

        /// <summary>
        /// The body of an object command: OBJECT_LIST holding the object as one element (attributes = its fields).
        /// </summary>
        private static byte[] ObjectBody(object obj)
        {
            XMLHelper xml = new XMLHelper("OBJECT_LIST");
            // The element name is the object's type name without "VNP_". For example, a VNP_CAMERA
            // becomes a CAMERA element.
            xml.BeginNode(obj.GetType().Name.Replace("VNP_", ""), obj);
            return xml.XmlToArray();
        }

        public bool ChangeObject(object obj, byte subType, ushort seq)
        {
            // subType is passed through as the raw sub-command byte.
            return RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, (VNPE_SUB_COMMAND_ID)subType, ObjectBody(obj), seq);
        }

        public bool ChangeObject(object obj, byte subType, byte[] stream, ushort seq)
        {
            // stream is sent after the XML body, and the header length counts both.
            return RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, (VNPE_SUB_COMMAND_ID)subType, ObjectBody(obj), stream, seq);
        }

        public bool ChangeObject(byte[] objStruct, byte subType)
        {
            return RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, (VNPE_SUB_COMMAND_ID)subType, objStruct, Seq.Increment());
        }

        public bool ChangeArchivingSchedule(byte[] buf, ushort seq)
        {
            return RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_ARCHIVING_SCHEDULE, buf, seq);
        }

        public void ChangeVideoSettings(byte[] videoSettingStructs, VideoSource source)
        {
            // The bytes are sent as the body unchanged, with a fresh sequence number.
            RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO, videoSettingStructs, Seq.Increment());
        }

        /// <summary>
        /// Changes the settings of the camera's video that serves the source (oid byte 8).
        /// </summary>
        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
        {
            VNP_CAMERA camera = GetObject(videoSetting.uid) as VNP_CAMERA;
            // Live2, Record, Record2 and Mobile pick their own camera field; any other source uses
            // live_video_source.
            byte streamType = camera == null ? (byte)0 : videoSource == VideoSource.Live2 ? camera.live_video_source2 : videoSource == VideoSource.Record ? camera.record_video_source : videoSource == VideoSource.Record2 ? camera.record_video_source2 : videoSource == VideoSource.Mobile ? camera.mobile_video_source : camera.live_video_source;
            // Picks the camera's video whose oid byte at index 8 equals the chosen source value.
            // When the camera or video is not cached, nothing is sent and no response follows.
            VNP_VIDEO video = camera == null ? null : GetAllVideos(camera.uid).Find(v => ((VNP_VIDEO)v).oid[8] == streamType) as VNP_VIDEO;
            if (video != null)
                ChangeVideoSettings(videoSetting, video.uid, Seq.Increment());
        }

        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, uint videoUID, ushort seq)
        {
            XMLHelper xml = new XMLHelper("VIDEO_SETTING");
            XMLHelperEx.WriteFields(xml, videoSetting);
            // The uid attribute is written last and set to the video's uid, while videoSetting.uid
            // is the camera's uid in the overload above.
            xml.SetAttribute("uid", videoUID);
            RequestXml(VNPE_COMMAND_ID.CMD_UPDATE_OBJECT, VNPE_SUB_COMMAND_ID.CMD_SUB_VIDEO_INFO, xml.XmlToArray(), seq);
        }

        public void RequestWindowsLogon(byte[] systemSettingStruct)
        {
            // Sent without a sub-command, so the header carries 0.
            RequestXml(VNPE_COMMAND_ID.CMD_WINDOWS_LOGON, systemSettingStruct, Seq.Increment());
        }

        public void TestFTPBackup<T>(T obj, byte subType)
        {
            // The object is serialized like any object command, with the type name minus "VNP_" as
            // the element name.
            RequestXml(VNPE_COMMAND_ID.CMD_BACKUP_FTP_TEST, (VNPE_SUB_COMMAND_ID)subType, ObjectBody(obj), Seq.Increment());
        }

        public void RequestDeleteObject(VNP_BASE_UNIT obj, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            RequestXml(VNPE_COMMAND_ID.CMD_DELETE_OBJECT, subCmdID, ObjectBody(obj), seq);
        }
        #endregion

        #region Object cache
        /// <summary>
        /// Cache queries are forwarded without a connection check, so after a disconnect they still
        /// return what the cache last held.
        /// </summary>
        public VNP_BASE_UNIT GetObject(uint objectID) { return _controlSession.GetObject(objectID); }
        public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType) { return _controlSession.GetObject(objectID, type, subType); }
        public VNP_BASE_UNIT GetObject(byte[] objectID2) { return _controlSession.GetObject(objectID2); }
        public VNP_BASE_UNIT GetContainingDevice(uint objectID) { return _controlSession.GetContainingDevice(objectID); }
        public VNP_NVR GetNVR() { return _controlSession.GetNVR(); }
        public VNP_BASE_UNIT GetContainingStorageServer(uint objectID) { return _controlSession.GetContainingStorageServer(objectID); }
        public List<VNP_BASE_UNIT> GetAllStorageServers() { return _controlSession.GetAllStorageServers(); }
        public List<VNP_BASE_UNIT> GetAllDevices() { return _controlSession.GetAllDevices(); }
        public List<VNP_BASE_UNIT> GetAllCameras() { return _controlSession.GetAllCameras(); }
        public List<VNP_BASE_UNIT> GetAllCameras(uint deviceID) { return _controlSession.GetAllCameras(deviceID); }
        public List<VNP_BASE_UNIT> GetAllVideos(uint cameraID) { return _controlSession.GetAllVideos(cameraID); }
        public VNP_BASE_UNIT GetNtpServer() { return _controlSession.GetNtpServer(); }
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint deviceID) { return _controlSession.GetAllAlarmIns(deviceID); }
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, byte type) { return _controlSession.GetAllAlarmIns(cameraID, type); }
        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, uint emailID, byte type) { return _controlSession.GetAllAlarmIns(cameraID, emailID, type); }
        public List<uint> GetAllAuthCamera(uint userGroupUID) { return _controlSession.GetAllAuthCamera(userGroupUID); }
        public List<VNP_BASE_UNIT> GetAllAlarmOuts() { return _controlSession.GetAllAlarmOuts(); }
        public List<VNP_BASE_UNIT> GetAllAlarmOuts(uint deviceID) { return _controlSession.GetAllAlarmOuts(deviceID); }
        public List<VNP_BASE_UNIT> GetAllLayouts() { return _controlSession.GetAllLayouts(); }
        public List<VNP_BASE_UNIT> GetAllSchedules() { return _controlSession.GetAllSchedules(); }
        public List<VNP_BASE_UNIT> GetAllScheduleLines(uint scheduleID) { return _controlSession.GetAllScheduleLines(scheduleID); }
        public List<VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(uint scheduleID) { return _controlSession.GetAllScheduleRemoteBackupLines(scheduleID); }
        public List<VNP_BASE_UNIT> GetAllEmails() { return _controlSession.GetAllEmails(); }
        public List<VNP_BASE_UNIT> GetAllEmailReceivers(uint emailID) { return _controlSession.GetAllEmailReceivers(emailID); }
        public List<VNP_BASE_UNIT> GetAllEmailCCs(uint emailID) { return _controlSession.GetAllEmailCCs(emailID); }
        public List<VNP_BASE_UNIT> GetAllEmailCameras(uint emailID) { return _controlSession.GetAllEmailCameras(emailID); }
        public List<VNP_BASE_UNIT> GetAllEmailCameraAlrams(uint emailID) { return _controlSession.GetAllEmailCameraAlrams(emailID); }
        public List<VNP_BASE_UNIT> GetAllBackupCommon() { return _controlSession.GetAllBackupCommon(); }
        public List<VNP_BASE_UNIT> GetAllBackupSchedules() { return _controlSession.GetAllBackupSchedules(); }
        public List<VNP_BASE_UNIT> GetAllBackupRemotes() { return _controlSession.GetAllBackupRemotes(); }
        public List<VNP_BASE_UNIT> GetAllUserGroups() { return _controlSession.GetAllUserGroups(); }
        public List<VNP_BASE_UNIT> GetAllUsers(uint userGroupID) { return _controlSession.GetAllUsers(userGroupID); }
        public List<VNP_BASE_UNIT> GetAllDiskInfos() { return _controlSession.GetAllDiskInfos(); }
        public List<VNP_BASE_UNIT> GetAllIpFilters() { return _controlSession.GetAllIpFilters(); }
        public List<VNP_BASE_UNIT> GetAllDeviceSps() { return _controlSession.GetAllDeviceSps(); }
        public List<VNP_BASE_UNIT> GetAllVendors() { return _controlSession.GetAllVendors(); }
        public List<VNP_BASE_UNIT> GetAllEventSounds() { return _controlSession.GetAllEventSounds(); }
        public List<VNP_BASE_UNIT> GetAllEventSoundFiles() { return _controlSession.GetAllEventSoundFiles(); }
        public List<VNP_BASE_UNIT> GetAllCamRecExpHour() { return _controlSession.GetAllCamRecExpHour(); }
        public List<VNP_BASE_UNIT> GetAllArchivingSchedules() { return _controlSession.GetAllArchivingSchedules(); }
        public VNP_VIDEO_INFO GetVideoInfo(uint cameraID, VideoSource source) { return _controlSession.GetVideoInfo(cameraID, source); }
        public VNP_VIDEO_INFO GetVideoInfo(uint videoID) { return _controlSession.GetVideoInfo(videoID); }
        public List<VNP_CODEC_INFO> GetCodecType(uint cameraUid) { return _controlSession.GetCodecType(cameraUid); }
        #endregion
    }
}
