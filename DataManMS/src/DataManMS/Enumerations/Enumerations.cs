// Enumerations of the DataManMS client: the VNP wire numbers (command, sub-command, event, result and
// object type ids) and the codes DataManMS reports to its caller. The files are written against several
// spellings of the same wire field; a spelling naming the same thing as another is declared as an alias
// of it, so the name a request is sent under equals the name its reply is handled under.
namespace DataManMS.Enumerations
{
    /// <summary>
    /// Command ids of the VNP header (one byte on the wire); numbers as the gateway's own copy of the enum.
    /// </summary>
    public enum VNPE_COMMAND_ID : byte
    {
        CMD_NONE = 0, CMD_LOGIN = 1, CMD_LOGOUT = 2, CMD_GET_CAPACITY = 3, CMD_OBJECT_LIST = 4, CMD_GET_OBJECT = 5,
        CMD_ADD_OBJECT = 6, CMD_DELETE_OBJECT = 7, CMD_UPDATE_OBJECT = 8, CMD_DATA_SEARCH_TOKEN = 10, CMD_DATA_SEARCH = 11,
        CMD_MEDIA_REQUEST = 13, CMD_MEDIA_TALK_CONTROL = 14, CMD_MEDIA_CONTROL = 15, CMD_MENU = 17, CMD_PTZ = 18,
        CMD_PTZ_PWR = 19, CMD_PRESET = 20, CMD_AUTOPAN = 21, CMD_SCAN = 22, CMD_PATTERN = 23, CMD_MEDIA_LINK = 28,
        CMD_RECORD = 29, CMD_ALARM_OUT_CONTROL = 30, CMD_AUTO_SCAN = 31, CMD_IP_INSTALL = 32, CMD_CONFIG_IMPORT = 33,
        CMD_CONFIG_EXPORT = 34, CMD_SW_UPGRADE = 35, CMD_SYSTEM_INIT = 36, CMD_LOG_SEARCH = 37, CMD_BACKUP_CALCULATE = 38,
        CMD_BACKUP_MANUAL = 39, CMD_GET_INTERNET_TIME = 40, CMD_SYSTEM_SHUT_DOWN = 41, CMD_DELETE_RECORD_DATA = 42,
        CMD_BACKUP_FTP_TEST = 43, CMD_DDNS_TEST = 44, CMD_BACKUP_CANCEL = 45, CMD_AUTO_DISK_DIST = 46, CMD_DEVICE_CONNECT = 47,
        CMD_SERVICE_RESTART = 48, CMD_EMAIL_TEST = 49, CMD_HEARTBEAT = 50, CMD_WINDOWS_LOGON = 51, CMD_LOG_DELETE = 52,
        CMD_GET_IV_RULE = 53, CMD_PTZ_AREA_ZOOM = 54, CMD_PTZ_ZOOM_1x = 55, CMD_DEVICE_RECONNECT = 56,
        CMD_AREA_ZOOM_HISTORY = 57, CMD_PTZ_SWING = 58, CMD_PTZ_TOUR = 59, CMD_PANORAMA_GET = 60, CMD_PANORAMA_CREATE = 61,
        CMD_GET_TIMEZONE_INFO = 62, CMD_AREA_ZOOM_ABSOLUTE = 63, CMD_PTZ_IMAGE_GET = 64, CMD_NTP_SERVER_START = 65,
        CMD_NTP_SERVER_STOP = 66, CMD_GET_SETUP_AUTH = 67, CMD_RET_SETUP_AUTH = 68, CMD_GET_ABS_SETUP_AUTH = 69,
        CMD_GET_EXTERNAL_CONTROL_INFO = 70, CMD_EXTERNAL_CONTROL = 71, CMD_PTZ_AUTORUN = 72, CMD_PTZ_GET_POS = 73,
        CMD_PTZ_SET_POS = 74, CMD_DEVICE_POWER_RESTART = 75, CMD_PTZ_GET_POS_SPEED = 76, CMD_PTZ_SET_POS_SPEED = 77,
        CMD_OVERLAP_TRACK_NUM = 78, CMD_DAY_NIGHT_GET = 79, CMD_DAY_NIGHT_SET = 80, CMD_PTZ_GET_POS_SPEED_FOCUS = 81,
        CMD_PTZ_SET_POS_SPEED_FOCUS = 82, CMD_DEVICE_DISCONNECT = 83, CMD_GET_SNMP = 84, CMD_MG_CONNECT_COMPLETED = 85,
        CMD_IMAGE_ENHANCEMENTS_OPTION = 90, CMD_IMAGE_ENHANCEMENTS_GET = 91, CMD_IMAGE_ENHANCEMENTS_SET = 92,
        CMD_IMAGE_CAMERA_OPTIONS = 93, CMD_IMAGE_CAMERA_GET = 94, CMD_IMAGE_CAMERA_SET = 95, CMD_AUTOTRACKING_OPTIONS = 96,
        CMD_AUTOTRACKING_CONTROL = 97, CMD_AUTOTRACKING_GET = 98, CMD_AUTOTRACKING_SET = 99, CMD_IMAGE_FOCUS_OPTIONS = 100,
        CMD_IMAGE_FOCUS_CONTROL = 101, CMD_PTZ_GET_POS_NORMALIZE = 102, CMD_PTZ_SET_POS_NORMALIZE = 103, CMD_DEFOG = 104,
        CMD_GET_MONITORING_INFO = 110, CMD_CAMERA_CONFIG_IMPORT = 111, CMD_CAMERA_CONFIG_EXPORT = 112, CMD_ALARM_OUT_SETUP = 114,
        // Numbers of their own, after the last one the gateway's copy names (115).
        CMD_NAS_CONNECTION_CHECK = 116, CMD_SYSTEM_LOAD = 117,
        // The gateway's spelling of the object update (MediaServerConfig.m_nMsCommand).
        VNPE_COMMAND_SET = CMD_UPDATE_OBJECT,
    }

    /// <summary>
    /// Sub-command ids (header command_sub, event reserved1).
    /// </summary>
    public enum VNPE_SUB_COMMAND_ID : byte
    {
        CMD_SUB_NONE = 0, CMD_SUB_OBJECT_LIST = 1, CMD_SUB_STORAGE_INFO = 2, CMD_SUB_RECABLE_INFO = 3, CMD_SUB_CAMERA_INFO = 4,
        CMD_SUB_AUTH = 5, CMD_SUB_CAMERA_ACTIVATE = 6, CMD_SUB_VIDEO_INFO = 7, CMD_SUB_DISK_CHANGED = 8, CMD_SUB_CAMERA_EVENT = 9,
        CMD_SUB_DISK_LIST_CHANGED = 10, CMD_SUB_CAMERA_SCHEDULE = 13, CMD_SUB_EMAIL = 16, CMD_SUB_HOLIDAY = 19,
        CMD_SUB_SCHEDULE = 25, CMD_SUB_SCHEDULE_REMOTE_BACKUP = 26, CMD_SUB_SYSTEM_NTP = 29, CMD_SUB_USERGROUP = 32,
        CMD_SUB_VA_CAMERA_LIST = 36, CMD_SUB_ARCHIVING_SCHEDULE = 37, CMD_SUB_SSL_CONFIG = 38, CMD_SUB_DISCONNECT_OBJECT = 39,
        CMD_MEDIA_LINK_SUB = 59,
        // The gateway's spelling of the logout reason.
        VNPE_DISCONNECT = CMD_SUB_DISCONNECT_OBJECT,
        // Sub-commands of the gateway's media-server configuration (MediaServerConfig.m_nMsSubCommand).
        VNPE_SUB_GET_DASH_SCHEDULE = 12, VNPE_SUB_COMMAND_SET_MS_CAMERA1 = 56, VNPE_SUB_COMMAND_SET_MS_SSL_CFG = 70,
        VNPE_SUB_COMMAND_SET_INTERNAL_BITRATE_PROFILE = 71, VNPE_SUB_COMMAND_PTZ_DESPERADO = 72,
    }

    public enum VNPE_SEARCH_SUBCMD : byte { CALENDAR_SEARCH = 1, DAYTIME_SEARCH = 2, EVENT_SEARCH = 3 }

    /// <summary>
    /// Result codes of the header rescode (0 is success under every spelling).
    /// </summary>
    public enum VNPE_RESPONSE_CODE : uint
    {
        VNPE_OK = 0, VNPC_OK = VNPE_OK, eRESULT_OK = VNPE_OK,
        VNPE_FAILED = 1,
        RES_LOGIN_INVALID_ID = 0x1001, RES_LOGIN_INVALID_PASSWORD = 0x1002, RES_NOTCONNECT = 0x1008,
        RES_MEDIA_LINK_FAILED = 0x1009, RES_MEDIA_NO_SESSION = 0x1101,
        VNPE_RESULT_ACTION_BEING_DONE = 0x2001, VNPE_RESULT_ACTION_BEING_DONE_IMPORT_DUPLICATION_FAILED = 0x2002,
        VNPE_RESULT_IMPORT_OK_DUE_TO_KNOWN_MODEL = 0x2003,
        eRESULT_CANCELED = 0x3001, eRESULT_DOWNLOAD_IN_PROGRESS = 0x3002, eRESULT_EXCEPTION = 0x3003,
        eRESULT_INTERNAL_PROCESSING_ERROR = 0x3004, eRESULT_NOT_EXIST_BACKUP_SESSION = 0x3005, eRESULT_UPLOAD_FAIL = 0x3006,
        eRESULT_UPLOAD_TODO_LIST_HEADER_CREATE_FAIL = 0x3007,
    }

    public enum VNPE_EVENT_ID : byte
    {
        EVENT_NVR_AUTOSCAN = 1, EVENT_DEVICE_AUTOSCAN = 2, EVENT_DEVICE_IPINSTALL = 3, EVENT_MEDIA_INFO = 4, EVENT_IV_RULE_INFO = 5,
        EVENT_AREA_ZOOM_ID = 6, EVENT_PANORAMA_CREATED = 7, EVENT_SYSTEM_RESTART = 8, EVENT_LOGIN_USER_DELETED = 9,
        EVENT_HTTP_PORT_CHANGED = 10, EVENT_OBJECT_ADD = 11, EVENT_OBJECT_DELETE = 12, EVENT_OBJECT_UPDATE = 13, EVENT_LOG = 14,
        EVENT_DISK_FULL = 15, EVENT_DISK_FAIL = 16, EVENT_DISK_SPACE_INSUFFICIENT = 17, EVENT_LICENSE_INVALID = 18,
        EVENT_NTP_SERVER = 19, EVENT_RET_ABS_SETUP_AUTH = 20, EVENT_RAID_STATUS_INFO = 21, EVENT_RAID_ERROR = 22,
        EVENT_RAID_REBUILD_FAILED = 23, EVENT_CONNECT_FAIL = 24, EVENT_DISK_ADDED = 25, EVENT_DISK_REMOVED = 26,
        EVENT_MS_SERVICE_START = 27, EVENT_MS_SERVICE_STOP = 28, EVENT_MS_VIDEO_PROFILE_CHANGED = 29, EVENT_NETWORK_CONNECT = 30,
        EVENT_NETWORK_DISCONNECT = 31, EVENT_POWER_FAIL = 32, EVENT_RECORD_FAIL = 33, EVENT_SYSTEM_RESET = 34, EVENT_TIME_CHANGED = 35,
    }

    // Read from the same header byte as the object-update sub-commands, so its numbers stay clear of theirs.
    public enum VNPE_EVENT_PARAM : byte
    {
        EVT_PARAM_SERVICE_FAIL = 1, EVT_PARAM_RECORD_START = 2, EVT_PARAM_RECORD_STOP = 3, EVT_PARAM_RECORD_STATUS = 4,
        EVT_PARAM_DISCONNECT = 5, EVT_PARAM_RECONNECT = 11,
    }

    /// <summary>
    /// Object type ids of VNP_BASE_UNIT.type (the XML "type" attribute).
    /// </summary>
    public enum VNPE_DEVICE_TYPE
    {
        VNP_OTYPE_NONE = 0, VNP_OTYPE_ENCODER = 1, VNP_OTYPE_DVR = 2, VNP_OTYPE_IPDOME = 3, VNP_OTYPE_CAMERA = 4, VNP_OTYPE_NIW = 5,
        VNP_OTYPE_ALARM_IN = 6, VNP_OTYPE_ALARM_OUT = 7, VNP_OTYPE_CHANNEL = 8, VNP_OTYPE_LAYOUT = 9, VNP_OTYPE_SITE = 10,
        VNP_OTYPE_SCHEDULE = 11, VNP_OTYPE_SCHEDULE_LINE = 12,
        VNP_OTYPE_NVR = 32, VNP_OTYPE_USER = 33, VNP_OTYPE_USER_GROUP = 34, VNP_OTYPE_SYSTEM_ROOT = 35, VNP_OTYPE_SCHEDULE_ROOT = 36,
        VNP_OTYPE_USERGROUP_ROOT = 37, VNP_OTYPE_HOLIDAY = 38, VNP_OTYPE_NVR_DISK_INFO = 39, VNP_OTYPE_SYSTEM_SETTING = 40,
        VNP_OTYPE_NVR_RECORD_INFO = 41, VNP_OTYPE_NVR_NETWORK_INFO = 42, VNP_OTYPE_NVR_DDNS_INFO = 43, VNP_OTYPE_EMAIL_CAMERA = 44,
        VNP_OTYPE_EMAIL = 45, VNP_OTYPE_EMAIL_RECEIVER = 46, VNP_OTYPE_EMAIL_CC = 47, VNP_OTYPE_CAMERA_ALARM = 50,
        VNP_OTYPE_EMAIL_CAMERA_ALARM = 51, VNP_OTYPE_BACKUP_SCHEDULE = 52, VNP_OTYPE_BACKUP_COMMON = 53, VNP_OTYPE_BACKUP_REMOTE = 54,
        VNP_OTYPE_EVENT_SOUND = 55, VNP_OTYPE_EVENT_SOUND_FILE = 56, VNP_OTYPE_REG_DEVICE_SP = 57, VNP_OTYPE_REG_VENDOR = 58,
        VNP_OTYPE_SCHEDULE_REMOTE_BACKUP = 59, VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_LINE = 60, VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_ROOT = 61,
        VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_COMMON = 62, VNP_OTYPE_IP_FILTER = 63, VNP_OTYPE_NVR_SSL_CONFIG = 64, VNP_OTYPE_NTP = 66,
        VNP_OTYPE_AUTH_CAMERA = 67, VNP_OTYPE_CAM_RECV_BITRATE = 68, VNP_OTYPE_CAM_REC_EXP_HOUR = 69, VNP_OTYPE_ARCHIVING_SCHEDULE = 70,
    }

    // The same object type numbers under the spellings of the other files.
    public enum VNPE_OBJECT_TYPE
    {
        VNP_TYPE_CAMERA = 4, VNP_OBJECT_CAMERA = 4, VNP_OBJECT_ALARM_IN = 6, VNP_OBJECT_ALARM_OUT = 7, VNP_OBJECT_DO_ALARM = 7,
        VNP_OBJECT_VIDEO = 8, VNP_TYPE_STORAGE = 32, VNP_TYPE_DISK = 39, VNP_TYPE_RECAVLIABLITY = 69, SVR_NTP = 66, ARCHIVING = 70,
    }
    public enum VNPE_OBJ_TYPE
    {
        OBJ_TYPE_CAMERA = 4, OBJ_TYPE_CAMERA_OPTION = 50, OBJ_TYPE_CAMERA_ADDITIONAL_INFO = 8, OBJ_TYPE_STORAGE = 32,
        OBJ_TYPE_USER_GROUP = 34, OBJ_TYPE_DRIVE = 39, OBJ_TYPE_RAID = 41, OBJ_TYPE_EMAIL = 45, OBJ_TYPE_EMAIL_CAMERA_ALARM = 51,
        OBJ_TYPE_NTP = 66, OBJ_TYPE_AUTH_CAMERA = 67,
    }
    public enum VNPE_OBJECT_TYPE_ID
    {
        OBJECT_TYPE_CAMERA = 4, OBJECT_TYPE_SCHEDULE = 11, OBJECT_TYPE_SCHEDULE_WEEKLY = 12, OBJECT_TYPE_CAMERA_RECORD = 41,
        OBJECT_TYPE_EMAIL_CAMERA = 44, OBJECT_TYPE_EMAIL = 45, OBJECT_TYPE_EMAIL_TARGET = 46, OBJECT_TYPE_EMAIL_CONTENTS = 47,
        OBJECT_TYPE_EMAIL_CAMERA_ALARM = 51, OBJECT_TYPE_SCHEDULE_REMOTE_BACKUP = 59, OBJECT_TYPE_SCHEDULE_WEEKLY_REMOTE = 60,
        OBJECT_TYPE_ARCHIVING_SCHEDULE = 70, OBJECT_TYPE_ARCHIVING_DESTINATION = 71,
    }
    public enum OBJECT_TYPE { VD_CAMERA = 4, VD_STREAM = 8, VD_VIDEO = 8 }
    public enum VNPE_TYPE
    {
        OBJECT_TYPE_NVR = 32, OBJECT_TYPE_USER = 33, OBJECT_TYPE_NETWORK_INFO = 42, OBJECT_TYPE_SSL_CONFIG = 64,
        OBJECT_TYPE_RECV_BITRATE = 68,
    }
    public enum TYPE
    {
        Alarm = 6, AlarmDevice = 7, Video = 8, Layout = 9, Schedule = 11, ScheduleLine = 12, User = 33, UserGroup = 34,
        DiskInfo = 39, EmailCameraConfig = 44, Email = 45, EmailReceiver = 46, EmailCc = 47, EmailCameraAlarm = 51,
        BackupSchedule = 52, BackupCommon = 53, BackupRemote = 54, EventSound = 55, EventSoundFile = 56, DeviceSp = 57, Vendor = 58,
        RemoteBackupLine = 60, IpFilter = 63, CameraRecordingHour = 69,
    }

    /// <summary>
    /// Object event types (VNP_BASE_UNIT.event_type): 7 add, 8 delete, 9 update, under every spelling.
    /// </summary>
    public enum ObjectUpdateType { Add = 7, Remove = 8, Modify = 9 }
    public enum VNPE_EVENT_TYPE { EVENT_ADD_OBJECT = 7, EVENT_DELETE_OBJECT = 8, EVENT_UPDATE_OBJECT = 9 }
    public enum VNP_CAMERA_EVENT_TYPE { CIT_DELETE = 8, CIT_UPDATE = 9 }

    public enum OBJECT_INFO_STATUS : uint { VNPC_STATUS_NW_FILTER_ENABLE = 0x0400 }
    public enum OBJECT_STATUS : uint { SVR_ENABLE = 0x0004 }

    /// <summary>
    /// Media link types: 0 a control link, 1 the live link, 4 the search/backup link.
    /// </summary>
    public enum VNP_MREQ_MTYPE : byte { MREQ_BASIC = 0, MREQ_LIVE = 1, MREQ_BACKUP = 4 }
    public enum MediaType : byte { PRIMARY = 1, BACKUP = 4 }
    public enum VNPE_MREQ_CMD { MREQ_CMD_START = 1, MREQ_CMD_STOP = 2 }
    public enum VNPE_MODE : byte { MODE_NORMAL = 0, MODE_NETI = 1, MODE_MEDIA_GATEWAY = 2 }
    public enum XMLCommandSub : byte { SUB_PRESET_LIST = 5 }

    /// <summary>
    /// Byte 8 of a video oid names its source.
    /// </summary>
    public enum VideoSource : byte { Live = 0, Live2 = 1, Record = 2, Record2 = 3, Mobile = 4 }
    public enum ConnectType { Register, Connect, Event, Disconnect }
    public enum ControlCommand { AddObject = 6, DelObject = 7 }
    public enum MEDIA_CODEC_TYPE : byte { MEDIA_CODEC_UNKNOWN = 0 }
    public enum RAID_CONTROLLER_VENDOR { }
    public enum INTEL_RAID_PHYSICAL_STATUS { }
    public enum INTEL_RAID_VIRTUAL_STATUS { }

    /// <summary>
    /// Result codes DataManMS reports. The gateway's device module (Module1.OnResponse) switches on
    /// the numbers and groups them by handler: an X_OK / X_Failed pair shares one handler, so each code
    /// carries the number of the group that answers it. Codes without a group of their own take the
    /// numbers of the module's default case (the generic failure answer).
    /// </summary>
    public enum ResponseCode
    {
        Default = 0,
        Connect_OK = 1, Connect_Failed = 2, Authenticate_OK = 3, Authenticate_Failed = 4, Disconnect_OK = 5,
        // Default case of the module.
        Disconnect_Failed = 6, ObjectList_Failed = 7, StorageServerAutoScan_Failed = 8, EventSearch_Failed = 9,
        Get_TimeZoneInformation_Failed = 10, MGConnected_Failed = 11, SSLConfig_Failed = 12,
        ConfigImport_InProgress = 27,
        ConfigImport_OK = 29, ConfigImport_Failed = 30, ConfigExport_OK = 31, ConfigExport_Failed = 32,
        CreateObject_OK = 33, CreateObject_Failed = 34, DeleteObject_OK = 35, DeleteObject_Failed = 36,
        ChangeObject_OK = 37, ChangeObject_Failed = 38, ChangeVideoSettings_OK = 39, ChangeVideoSettings_Failed = 40,
        NTP_OK = 41, NTP_Failed = 42, InternetTime_OK = 43, InternetTime_Failed = 44,
        MediaOpen_OK = 84, MediaOpen_Failed = 85, MediaClose_OK = 86, MediaClose_Failed = 88, TimeSearch_OK = 90,
        ObjectList_OK = 94, Get_IV_Rule_OK = 98, Preset_OK = 99, SSLConfig_OK = 100, GetABSSetupAuth_OK = 101,
        Get_TimeZoneInformation_OK = 105, MGConnected_OK = 106, TimeSearch_Failed = 107, DaySearch_OK = 109,
        StorageServerAutoScan_OK = 119, ManualBackup_InProgress = 121, ManualBackup_Canceled = 123, DaySearch_Failed = 125,
        MediaInfo_OK = 127, DeviceIpInstall_OK = 129, DeviceIpInstall_Failed = 130, DeviceAutoScan_OK = 131,
        DeviceAutoScan_Failed = 132, MediaLink_OK = 133, RecExpHourInfo_OK = 139, RecExpHourInfo_Failed = 140,
        GetMonitoringInfo_OK = 141, GetMonitoringInfo_Fail = 142, CheckNasConnection_OK = 143, CheckNasConnection_Failed = 144,
        EventSearch_OK = 145, SystemInitialization_OK = 148, SystemInitialization_Failed = 149,
        FirmwareUpgrade_OK = 152, FirmwareUpgrade_Failed = 153, FirmwareUpgrade_InProgress = 154, ConfigExport_InProgress = 155,
        LogSearch_OK = 156, LogSearch_Failed = 157, DeleteLogSearchResults_OK = 158, DeleteLogSearchResults_Failed = 159,
        WindowsLogon_OK = 160, WindowsLogon_Failed = 161, TestEmail_OK = 162, TestEmail_Failed = 163,
        TestDDNS_OK = 164, TestDDNS_Failed = 165, TestFTPBackup_OK = 166, TestFTPBackup_Failed = 167,
        CalculateManualBackupSize_OK = 168, CalculateManualBackupSize_Failed = 169, ManualBackup_OK = 170, ManualBackup_Failed = 171,
        CancelManualBackup_OK = 172, CancelManualBackup_Failed = 173, DeleteRecordingFiles_OK = 174, DeleteRecordingFiles_Failed = 175,
        AutoDiskDistribution_OK = 176, AutoDiskDistribution_Failed = 177, DeviceConnection_OK = 178, DeviceConnection_Failed = 179,
        GetSetupAuth_OK = 180, GetSetupAuth_Failed = 181, PTZ_OK = 182, PTZ_Failed = 183, Recording_OK = 184, Recording_Failed = 185,
        RestartDevice_OK = 186, RestartDevice_Failed = 187,
        AddArchivingSchedule_OK = 188, AddArchivingSchedule_Failed = 189, UpdateArchivingSchedule_OK = 190,
        UpdateArchivingSchedule_Failed = 191, DeleteArchivingSchedule_OK = 192, DeleteArchivingSchedule_Failed = 193,
        ChangeVaMappingList_OK = 194, ChangeVaMappingList_Failed = 195, GetSSLConfig_OK = 196, GetSSLConfig_Failed = 197,
        DiskInfoList_OK = 198, DiskInfoList_Failed = 199,
        // The schedule list (get object, sub-command 12).
        GetDashSchedule_OK = 200, GetDashSchedule_Failed = 201,
        CameraRequest_OK = 220, CameraRequest_Failed = 221,
    }

    /// <summary>
    /// Event codes DataManMS raises, numbered as Module1.OnEvent switches on them (15 and 30, the
    /// link losses, are handled even before the module is initialized).
    /// </summary>
    public enum EventCode
    {
        EC_INITIALIZE = 0,
        ObjectEvent = 4, VideoInfoChangeEvent = 5, RecordDiskChangeEvent = 6, HttpPortChangeEvent = 7, MediaInfoChangeEvent = 8,
        DiskAdded = 9, DiskRemoved = 10, RecordFail = 11, TimeChanged = 12, MediaReadyEvent = 14, MasterServerReconnectStart = 15,
        MasterServerReconnectSuccess = 18, SystemLogEvent = 20, InvalidLicense = 22, NTPStatusEvent = 24, DeviceDisconnect = 30,
        MSServiceStart = 31, MSServiceStop = 32, PowerFailEvent = 33, SetupAuthEvent = 34, SystemReset = 35, SystemRestart = 36,
        NetworkConnectEvent = 37, NetworkDisconnectEvent = 38, DiskFull = 39, DiskFailure = 40, InsufficientDiskSpace = 41,
        RAIDStatusError = 42, RAIDStatusRebuildFailed = 43, RAIDStatusInfo = 44, ProfileChanged = 45,
    }

    public enum Description
    {
        Default = 0, Exception, InvalidPacket, UserNotFound, PasswordInvalid, NotConnected, ConnectionNotEstablished,
        GracefulShutdown, SocketFull, NetworkError, MediaLinkFailed, Failed,
    }
}
