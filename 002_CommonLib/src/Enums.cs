using System;

namespace CommonLib
{
    /// <summary>
    /// Kind of object carried in a request, event or register.
    /// </summary>
    public enum DATA_TYPE : uint
    {
        NONE = 0,
        CHANNEL,
        COMPONENT,
        ENTITY,
        CONFIG,
        COMMAND,
        DATA_NODE,
        DATA_DEVICE,
        DATA_CHANNEL,
    }

    public enum CHANNEL_TYPE : uint
    {
        NONE = 0,
        CAMERA = 0x2001,
        RECORDER = 0x1001,
        MEDIA_GATEWAY = 0x1002,
        MANAGEMENT_SERVER = 0x1003,
        RELAY = 0x2003,
        EPOS = 0x2004,
    }

    public enum RECORDER_TYPE : uint
    {
        NONE = 0,
        NVR,
        DVR,
        VIRTUAL,
    }

    /// <summary>
    /// The five video profile slots of a camera.
    /// </summary>
    public enum PROFILE_TYPE : uint
    {
        MAIN = 0,
        SUB1,
        SUB2,
        SUB3,
        EVENT_SUB,
        PROFILE_01 = MAIN,
        PROFILE_02 = SUB1,
        PROFILE_03 = SUB2,
        PROFILE_04 = SUB3,
        PROFILE_05 = EVENT_SUB,
    }

    public enum ADDRESS_TYPE : uint
    {
        NONE = 0,
        DEVICE_CONTROL,
        PUBLIC,
        EXT,
        HTTPS,
        ADDRESS_TYPE_NET = DEVICE_CONTROL,
    }

    public enum LOG_TYPE : int
    {
        NONE = 0,
        ERROR,
        WARNING,
        INFO,
        DEBUG,
        COMM,
        MSG_MP_MONITOR,
        SETTING,
        // Event log types of the client's event viewer: 1xxx user, 2xxx system, 3xxx device
        // (35xx agent video analytics), as EventViewerEventMap groups them.
        LOG_TYPE_USER_LOGIN = 1001,
        USER_NEW = 1003,
        USER_RIGHT_MODIFY = 1004,
        LOG_TYPE_LOCAL_DEV_LOGIN = 2001,
        LOG_TYPE_LOCAL_DEV_LOGOUT = 2002,
        LOG_TYPE_REMOTE_DEV_LOGIN = 2003,
        LOG_TYPE_REMOTE_DEV_LOGIN_ = 2004,
        LOG_TYPE_REMOTE_DEV_LOGOUT = 2005,
        LOG_TYPE_ST_SERVER_TIME_SETTING = 2006,
        LOG_TYPE_ST_AUTO_UPDATE_GUID_SETTING = 2007,
        LOG_TYPE_ST_NETWORK_SETTING = 2008,
        LOG_TYPE_ST_PPPOE = 2009,
        LOG_TYPE_ST_DDNS = 2010,
        LOG_TYPE_ST_NTP = 2011,
        LOG_TYPE_ST_FILTER_IP = 2012,
        LOG_TYPE_ST_SMTP = 2013,
        LOG_TYPE_ST_POS_CHANGE = 2014,
        LOG_TYPE_PTZ_SETTING = 2015,
        LOG_TYPE_START_ALERT = 2016,
        LOG_TYPE_STORAGE_EVENT_ALERT = 2017,
        LOG_TYPE_SLEEP_EVENT_ALERT = 2018,
        LOG_TYPE_ST_SD_BACK_BEGIN = 2019,
        LOG_TYPE_ST_SD_BACK_END = 2020,
        LOG_TYPE_TSM_PW_SUCC = 2101,
        LOG_TYPE_TSM_PW_FAIL = 2102,
        LOG_TYPE_TSM_TSMBASE_OPEN = 2103,
        LOG_TYPE_TSM_TSMBASE_CLOSE = 2104,
        LOG_TYPE_TSM_START = 2105,
        LOG_TYPE_TSM_END = 2106,
        LOG_TYPE_TSM_REBOOT = 2107,
        LOG_TYPE_TSM_DB_RELOAD = 2108,
        LOG_TYPE_TSM_REBOOTTM = 2109,
        LOG_TYPE_STS_POS_RECONNECT = 2110,
        LOG_TYPE_STS_POS_DISCONNECT = 2111,
        PRODUCT_SSM_START_DONE = 2201,
        EVT_TYPE_PRODUCT_VCA_ENGINE_EXIT = 2202,
        MA_PRODUCT_CHANNEL_ERROR = 2203,
        PRODUCT_SSM_PERIODIC_STATUS = 2204,
        MA_PRODUCT_SSM_PERIODIC_STATUS = 2205,
        NOT_ENOUGH_FREE_SPACE = 2206,
        FR_SET = 2207,
        FR_USER_ERROR = 2208,
        FR_ERROR = 2209,
        CHEMICAL_ERROR = 2210,
        LOG_TYPE_MOTION_DETECTION = 3301,
        LOG_TYPE_VIDEO_LOSS = 3302,
        LOG_TYPE_MAX_ADDR = 3303,
        LOG_TYPE_ALRAM_OUT_START = 3304,
        LOG_TYPE_ALRAM_OUT_END = 3305,
        LOG_TYPE_IV_PASSING = 3306,
        LOG_TYPE_IV_ENTERING = 3307,
        LOG_TYPE_IV_EXITING = 3308,
        LOG_TYPE_IV_APPEARING = 3309,
        LOG_TYPE_IV_DISAPPEARING = 3310,
        LOG_TYPE_IV_SCENE_CHANGING = 3311,
        LOG_TYPE_ABNORMAL_DETECTION = 3312,
        LOG_TYPE_IV_EVENT_START = 3313,
        LOG_TYPE_IV_EVENT_END = 3314,
        LOG_TYPE_IV_LOG_CODE_TAMPERING_EVENT = 3315,
        LOG_TYPE_IV_LOG_CODE_DEFOCUSED_EVENT_BEGIN = 3316,
        LOG_TYPE_IV_LOG_CODE_DEFOCUSED_EVENT_END = 3317,
        LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_BEGIN = 3318,
        LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_END = 3319,
        LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_REMOVE = 3320,
        LOG_TYPE_IV_ARFIELD_EVENT_BEGIN = 3321,
        LOG_TYPE_IV_ARFIELD_EVENT_END = 3322,
        LOG_TYPE_IV_FACE_EVENT = 3323,
        LOG_TYPE_IV_TRACKING = 3324,
        LOG_TYPE_IV_LOG_CODE_DIRECTION_EVENT_BEGIN = 3325,
        LOG_TYPE_IV_LOG_CODE_DIRECTION_EVENT_END = 3326,
        LOG_TYPE_IV_LOG_CODE_LOITERING_EVENT = 3327,
        LOG_TYPE_IV_LOG_CODE_REMOVED_EVENT = 3328,
        LOG_TYPE_IV_LOG_CODE_ENTRY_ALLOW_EVENT = 3329,
        LOG_TYPE_POS2ALRAM = 3330,
        LOG_TYPE_POS2REC = 3331,
        LOG_TYPE_CAMERA_CONNECTED = 3332,
        LOG_TYPE_CAMERA_DISCONNECTED = 3333,
        LOG_TYPE_STREAM_CONNECTED = 3334,
        LOG_TYPE_STREAM_DISCONNECTED = 3335,
        LOG_TYPE_CAM_StreamSwitching = 3336,
        LOG_TYPE_CAM_COMMUNICATION_ERROR = 3337,
        LOG_TYPE_CAM_REBOOT = 3338,
        LOG_TYPE_CAM_CONNECT_TIMEOUT = 3339,
        LOG_TYPE_CAM_SDK_PORT_CHANGE = 3340,
        LOG_TYPE_CAM_SDK_VER_INFO_CHANGE = 3341,
        LOG_TYPE_CAM_CHANGE_MODE = 3342,
        LOG_TYPE_CAM_NIGHT_MODE_CHANGE = 3343,
        LOG_TYPE_CAM_SDK_COMMAND_INFORM = 3344,
        LOG_TYPE_COMPRESSION_PROTOCOL = 3345,
        LOG_TYPE_NIGHT_MODE_CHANGE_FROM_CAM = 3346,
        LOG_TYPE_TEMPERATURE_TOO_HIGH = 3347,
        LOG_TYPE_TEMPGRADIENT_EXCESS_LOG = 3348,
        LOG_TYPE_POS_CONNECT_OK = 3349,
        LOG_TYPE_CAM_DEFOCUSED = 3350,
        PRODUCT_CAMERA_CONNECTED = 3401,
        PRODUCT_CAMERA_DISCONNECTED = 3402,
        PRODUCT_CAM_LOST = 3403,
        MA_PRODUCT_CAM_LOST = 3404,
        MA_PRODUCT_CAMERA_SYSTEM_ERROR = 3405,
        PRODUCT_TIME_MOVE_CHNAGED = 3406,
        CAMERA_CONNECTED = 3407,
        CAMERA_DISCONNECTED = 3408,
        VIDEO_SIGNAL_INPUT_RECOVERY = 3409,
        VIDEO_SIGNAL_INPUT_LOSS = 3410,
        VIDEO_SIGNAL_INPUT_NORMAL = 3411,
        MOTION_DETECTION_START = 3412,
        MOTION_DETECTION_END = 3413,
        MD_EVENT = 3414,
        MD_EVENT_ZONE = 3415,
        VA_EVENT_ENTERING = 3416,
        VA_EVENT_EXITING = 3417,
        VA_EVENT_APPEARING = 3418,
        VA_EVENT_DISAPPEARING = 3419,
        VA_EVENT_PASSING = 3420,
        VA_EVENT_LOITERING = 3421,
        VA_EVENT_ABANDONED = 3422,
        VA_EVENT_SCENE_CHANGE = 3423,
        VA_EVENT_TRACKING = 3424,
        FACE_DETECTION_ENTERING = 3501,
        FACE_DETECTION_EXITING = 3502,
        FACE_DETECTION_PASSING = 3503,
        FACE_DETECTION_APPEARING = 3504,
        FACE_DETECTION_DISAPPEARING = 3505,
        AUDIO_TEXT_DETECTION = 3506,
        RFID_TEXT_DETECTION = 3507,
        IV_DETECTION_ENTERING = 3508,
        IV_DETECTION_EXITING = 3509,
        IV_DETECTION_APPEARING = 3510,
        IV_DETECTION_DISAPPEARING = 3511,
        IV_DETECTION_PASSING = 3512,
        IOEVENT_USB_NOTIFY = 3513,
        CHH_NUMBER_PLATE_RECOGNITION = 3514,
        BOX_NUMBER_PLATE_RECOGNITION = 3515,
    }

    public enum MODEL_TYPE : uint
    {
        MODEL_GENERAL = 0,
        CM,
        MP,
    }

    /// <summary>
    /// Kind of a session or stream: the control session, then the media streams.
    /// </summary>
    public enum STREAM_TYPE : uint
    {
        CONTROL = 0,
        VIDEO,
        AUDIO,
        BACKUP,
        PLAYBACK,
        AUDIO_OUT,
        BIG_VIDEO,
        STREAM_BACKUP_END,
        STREAM_SYNC_SYNC,
        STREAM_SYNC_ASYNC,
        LIVE = VIDEO,
        DTYPE_RECORDED = PLAYBACK,
        STREAM_PLAYBACK = PLAYBACK,
    }

    public enum SERVICE_STATUS : uint
    {
        STOPPED = 0,
        STARTING,
        STARTED,
        CLOSING,
        SERVICE_RUNNING = STARTED,
        SERVICE_STOP_PENDING = CLOSING,
    }

    /// <summary>
    /// Who a request, reply or event belongs to; each manager has one.
    /// </summary>
    public enum MAN_TYPE : uint
    {
        NONE = 0,
        MG_MAN,
        DM_MAN,
        MD_MAN,
        PROXY_MAN,
        SM_MAN,
        MAN_SERVER,
        // Names the files use for the same managers.
        MAN_SYSTEM = MG_MAN,
        DATACENTER_SERVER = MG_MAN,
        ADAPTOR_SERVER = MAN_SERVER,
        // Managers of the client (console) side.
        ENTRY = 100,
        LOGIN = 101,
        MAIN = 102,
        LIVE = 103,
        EVENT = 104,
        SEARCH = 105,
        MAP = 106,
        PLUGIN = 107,
        ANLS_INDEX = 108,
        LAB_TYPE_SETTING = 109,
        PARTICLE_SETTING = 110,
        PARTICLE_SETTING_REVIEW = 111,
        IMAGELOG = 112,
        MEMORY_SEARCH = 113,
        PARTICLE_IMAGE = 114,
        MAN_TYPE_MAIN = MAIN,
    }

    /// <summary>
    /// Commands carried by a RequestObj; the numbers of the VNPE commands are those of
    /// VNPE_COMMAND_ID.
    /// </summary>
    public enum REQ_TYPE : uint
    {
        NONE = 0,
        CMD_LOGIN = 1,
        CMD_LOGOUT = 2,
        CMD_GET_CAPACITY = 3,
        CMD_OBJECT_LIST = 4,
        CMD_GET_OBJECT = 5,
        CMD_ADD_OBJECT = 6,
        CMD_DELETE_OBJECT = 7,
        CMD_UPDATE_OBJECT = 8,
        CMD_EXOBJECT_LIST = 9,
        CMD_DATA_SEARCH_TOKEN = 10,
        CMD_DATA_SEARCH = 11,
        CMD_MEDIA_INFO = 12,
        CMD_MEDIA_REQUEST = 13,
        CMD_MEDIA_TALK_CONTROL = 14,
        CMD_MEDIA_CONTROL = 15,
        CMD_DEVICE_EVENT = 16,
        CMD_MENU = 17,
        CMD_PTZ = 18,
        CMD_PTZ_PWR = 19,
        CMD_PRESET = 20,
        CMD_AUTOPAN = 21,
        CMD_SCAN = 22,
        CMD_PATTERN = 23,
        CMD_OSD_TEXT = 24,
        CMD_OSD_IMAGE = 25,
        CMD_HTTP_DOWNLOAD = 26,
        CMD_GET_OBJECT_INFO = 27,
        CMD_MEDIA_LINK = 28,
        CMD_RECORD = 29,
        CMD_ALARM_OUT_CONTROL = 30,
        CMD_AUTO_SCAN = 31,
        CMD_IP_INSTALL = 32,
        CMD_CONFIG_IMPORT = 33,
        CMD_CONFIG_EXPORT = 34,
        CMD_SW_UPGRADE = 35,
        CMD_SYSTEM_INIT = 36,
        CMD_LOG_SEARCH = 37,
        CMD_BACKUP_CALCULATE = 38,
        CMD_BACKUP_MANUAL = 39,
        CMD_GET_INTERNET_TIME = 40,
        CMD_SYSTEM_SHUT_DOWN = 41,
        CMD_DELETE_RECORD_DATA = 42,
        CMD_BACKUP_FTP_TEST = 43,
        CMD_DDNS_TEST = 44,
        CMD_BACKUP_CANCEL = 45,
        CMD_AUTO_DISK_DIST = 46,
        CMD_DEVICE_CONNECT = 47,
        CMD_SERVICE_RESTART = 48,
        CMD_EMAIL_TEST = 49,
        CMD_HEARTBEAT = 50,
        CMD_WINDOWS_LOGON = 51,
        CMD_LOG_DELETE = 52,
        CMD_GET_IV_RULE = 53,
        CMD_PTZ_AREA_ZOOM = 54,
        CMD_PTZ_ZOOM_1x = 55,
        CMD_DEVICE_RECONNECT = 56,
        CMD_AREA_ZOOM_HISTORY = 57,
        CMD_PTZ_SWING = 58,
        CMD_PTZ_TOUR = 59,
        CMD_PANORAMA_GET = 60,
        CMD_PANORAMA_CREATE = 61,
        CMD_GET_TIMEZONE_INFO = 62,
        CMD_AREA_ZOOM_ABSOLUTE = 63,
        CMD_PTZ_IMAGE_GET = 64,
        CMD_NTP_SERVER_START = 65,
        CMD_NTP_SERVER_STOP = 66,
        CMD_GET_SETUP_AUTH = 67,
        CMD_RET_SETUP_AUTH = 68,
        CMD_GET_ABS_SETUP_AUTH = 69,
        CMD_GET_EXTERNAL_CONTROL_INFO = 70,
        CMD_EXTERNAL_CONTROL = 71,
        CMD_PTZ_AUTORUN = 72,
        CMD_PTZ_GET_POS = 73,
        CMD_PTZ_SET_POS = 74,
        CMD_DEVICE_POWER_RESTART = 75,
        CMD_PTZ_GET_POS_SPEED = 76,
        CMD_PTZ_SET_POS_SPEED = 77,
        CMD_OVERLAP_TRACK_NUM = 78,
        CMD_DAY_NIGHT_GET = 79,
        CMD_DAY_NIGHT_SET = 80,
        CMD_PTZ_GET_POS_SPEED_FOCUS = 81,
        CMD_PTZ_SET_POS_SPEED_FOCUS = 82,
        CMD_DEVICE_DISCONNECT = 83,
        CMD_GET_SNMP = 84,
        CMD_MG_CONNECT_COMPLETED = 85,
        CMD_SYSTEM_INIT_RES_OK = 86,
        CMD_CONFIG_IMPORT_RES_OK = 87,
        CMD_FORENSIC_SEARCH = 88,
        CMD_MEDIA_REQUEST2 = 89,
        CMD_IMAGE_ENHANCEMENTS_OPTION = 90,
        CMD_IMAGE_ENHANCEMENTS_GET = 91,
        CMD_IMAGE_ENHANCEMENTS_SET = 92,
        CMD_IMAGE_CAMERA_OPTIONS = 93,
        CMD_IMAGE_CAMERA_GET = 94,
        CMD_IMAGE_CAMERA_SET = 95,
        CMD_AUTOTRACKING_OPTIONS = 96,
        CMD_AUTOTRACKING_CONTROL = 97,
        CMD_AUTOTRACKING_GET = 98,
        CMD_AUTOTRACKING_SET = 99,
        CMD_IMAGE_FOCUS_OPTIONS = 100,
        CMD_IMAGE_FOCUS_CONTROL = 101,
        CMD_PTZ_GET_POS_NORMALIZE = 102,
        CMD_PTZ_SET_POS_NORMALIZE = 103,
        CMD_DEFOG = 104,
        CMD_ADD_BOOKMARK = 105,
        CMD_UPDATE_BOOKMARK = 106,
        CMD_DELETE_BOOKMARK = 107,
        CMD_GET_BOOKMARK = 108,
        CMD_THUMBNAIL = 109,
        CMD_GET_MONITORING_INFO = 110,
        CMD_CAMERA_CONFIG_IMPORT = 111,
        CMD_CAMERA_CONFIG_EXPORT = 112,
        CMD_CAMERA_CONFIG_IMPORT_RES_OK = 113,
        CMD_ALARM_OUT_SETUP = 114,
        CMD_GET_THUMBNAIL_LIST = 115,
        SERVICE_START = 1000,
        SERVICE_STOP = 1001,
        MEDIA_OPEN = 1002,
        MEDIA_CLOSE = 1003,
        ASSIGN_SYSTEM_MANAGER = 1004,
        DATACENTER_SELECT = 1005,
        LOG_OUT_MEDIA_SESSION = 1006,
        REQ_ACTIVATE_OFFLINE_EVENT = 1007,
        REQ_BACKUPVIEW_START = 1008,
        REQ_BACKUPVIEW_STOP = 1009,
        REQ_BACKUP_START = 1010,
        REQ_BKUP_GET_PROGRESS = 1011,
        REQ_CHANGE_RECORDING_MODE = 1012,
        REQ_CLOSE_PLAY_LIVE = 1013,
        REQ_CONFIG_CHANGED = 1014,
        REQ_DEACTIVATE_OFFLINE_EVENT = 1015,
        REQ_DIGITAL_ZOOM = 1016,
        REQ_GET_ASSIGN_SYSTEM_MANAGER = 1017,
        REQ_GET_AUTOMAPPING_FAIL = 1018,
        REQ_GET_CAPABILITY = 1019,
        REQ_GET_CONFIGHISTORY_INFO = 1020,
        REQ_GET_CONFIGHISTORY_LAST_INFO = 1021,
        REQ_GET_CONFIG_EXPORT = 1022,
        REQ_GET_CONFIG_IMPORT = 1023,
        REQ_GET_LIVE_VIEW_LAST_CH = 1024,
        REQ_GET_LOG = 1025,
        REQ_GET_LOGGED_LOG_FILTER = 1026,
        REQ_GET_MEDIA_CONFIG = 1027,
        REQ_GET_METASERVERDB_INFO = 1028,
        REQ_GET_NODE_CHANNEL_INFO = 1029,
        REQ_GET_NODE_DEVICE_CHANNEL_INFO = 1030,
        REQ_GET_NODE_STATUS = 1031,
        REQ_GET_NODE_STATUS_LIGHT = 1032,
        REQ_GET_SERVER_CONFIG = 1033,
        REQ_GET_SERVER_STATUS = 1034,
        REQ_GET_SITE_INFO = 1035,
        REQ_GET_SITE_MAKER_INFO = 1036,
        REQ_GET_SITE_MODEL_INFO = 1037,
        REQ_GET_STATUS = 1038,
        REQ_GET_THUMBNAIL = 1039,
        REQ_GET_USER_FORMAT_FILTER = 1040,
        REQ_GET_USER_INFO = 1041,
        REQ_IMPORT_NODE_INFO = 1042,
        REQ_IO_CONTROL = 1043,
        REQ_LIVE_GET_SOURCE = 1044,
        REQ_LIVE_OPEN_PAI = 1045,
        REQ_LIVE_OPEN_PU = 1046,
        REQ_LIVE_PLAYER_OPTION_CHANGED = 1047,
        REQ_LIVE_TRANSCODE = 1048,
        REQ_PAI_PROFILE_SAVE = 1049,
        REQ_PAI_SAVE = 1050,
        REQ_PAI_START = 1051,
        REQ_PAI_STOP = 1052,
        REQ_PLAYBACK_GET_SOURCE = 1053,
        REQ_PLAY_CLOSE = 1054,
        REQ_PLAY_OPEN = 1055,
        REQ_PTZ_AUTO_PATROL = 1056,
        REQ_PTZ_CONTROL = 1057,
        REQ_PTZ_GET_POSITION = 1058,
        REQ_PTZ_PRESET_CONTROL = 1059,
        REQ_PTZ_PRIVACYMASK_CONTROL = 1060,
        REQ_PTZ_SET_POSITION = 1061,
        REQ_PU_PAPROFILE_CHANGED = 1062,
        REQ_PU_PROFILELIST_SAVE = 1063,
        REQ_RESET_PASSWORD = 1064,
        REQ_SAVE_USER_FORMAT_FILTER = 1065,
        REQ_SEARCH_PLAY = 1066,
        REQ_SERV_LIVE_START = 1067,
        REQ_SERV_LIVE_STOP = 1068,
        REQ_SERV_UNREGIST_MEDIA_SRC = 1069,
        REQ_SITE_LOGIN = 1070,
        REQ_TALK_SESSION_END = 1071,
        REQ_TALK_SESSION_START = 1072,
        REQ_TIME_SYNC = 1073,
        REQ_UPGRADE_SM = 1074,
        // Names the files use for the same commands.
        LOG_IN = CMD_LOGIN,
        REQ_LOGIN = CMD_LOGIN,
        REQ_SERV_REGIST_MEDIA_SRC = CMD_LOGIN,
        LOG_OUT_SESSION = CMD_LOGOUT,
        REQ_LOGOUT = CMD_LOGOUT,
        REQ_SERV_LISTENER_DISCONNECTED = LOG_OUT_MEDIA_SESSION,
        REQ_ASSIGN_SYSTEM_MANAGER = ASSIGN_SYSTEM_MANAGER,
        REQ_HEARTBEAT = CMD_HEARTBEAT,
        ADD_OBJECT = CMD_ADD_OBJECT,
        DELETE_OBJECT = CMD_DELETE_OBJECT,
        UPDATE_OBJECT = CMD_UPDATE_OBJECT,
        GET_SNMP = CMD_GET_SNMP,
        // Requests between the client's own managers.
        REQ_SHOW_VIEWER = 1075,
        REQ_STREAM_NEW = 1076,
        REQ_TYPE_BLOCK_DRAG_MOVE = 1077,
    }

    /// <summary>
    /// Events carried by an EventObj.
    /// </summary>
    public enum EVENT_TYPE : uint
    {
        NONE = 0,
        PTZ,
        BOOKMARK_ADD,
        BOOKMARK_DEL,
        BOOKMARK_CHG,
        REMOTE_CONTROL,
        EVENT_NODE_STATE,
        EVENT_CHANNEL_STATE,
        EVENT_RECORD_STATE,
        EVENT_OFFLINE_TIME_RULE_EVENT,
        EVENT_CONFIG_CHANGED,
        EVENT_ALARM_IN,
        EVENT_ALARM_OUT,
        RES_TIME_SYNC,
        RES_CHANGE_RECORDING_MODE,
        RES_SERVER_STATE_CHANGED,
        RES_MEDIA_CONFIG_CHANGED,
        RES_MEDIA_CONFIG_DELETED,
        RES_MEDIA_CONFIG_SYNC_START,
        RES_MEDIA_CONFIG_SYNC_END,
        RES_MEDIA_SERVER_CONNECTED,
        RES_MEDIA_SERVER_DISCONNECTED,
        RES_MEDIA_SERVER_STATE,
    }

    public enum SUB_EVENT_TYPE : uint
    {
        NONE = 0,
    }

    public enum ENTITY_STATUS : uint
    {
        NO_STATUS = 0,
        NORMAL,
        CONNECTED,
    }

    [Flags]
    public enum ENTITY_CAPABILITY : uint
    {
        NONE = 0,
    }

    public enum CODEC_TYPE : uint
    {
        NONE = 0,
        H264,
        H265,
        MJPEG,
        MPEG4,
        G711_ULAW,
        G711_ALAW,
        G726_16,
        G726_24,
        G726_32,
        G726_40,
        G722,
        AAC,
        PCM,
        CODEC_TYPE_INVALID = 0xFFFF,
        CODEC_H264 = H264,
        CODEC_TYPE_H264 = H264,
        CODEC_H265 = H265,
        CODEC_TYPE_H265 = H265,
        CODEC_JPEG = MJPEG,
        CODEC_TYPE_MJPEG = MJPEG,
        CODEC_ULAW_PCM = G711_ULAW,
        CODEC_TYPE_ULAW = G711_ULAW,
        CODEC_G711U = G711_ULAW,
        CODEC_ALAW_PCM = G711_ALAW,
        CODEC_TYPE_ALAW = G711_ALAW,
        CODEC_TYPE_G711A = G711_ALAW,
    }

    public enum MEDIA_TYPE : uint
    {
        NONE = 0,
        VIDEO,
        AUDIO,
        METADATA,
        SUBTITLE,
        END,
        MEDIATYPE_VIDEO = VIDEO,
        MEDIA_TYPE_VIDEO = VIDEO,
        MDTYPE_VIDEO = VIDEO,
        MEDIATYPE_AUDIO = AUDIO,
        MEDIA_TYPE_AUDIO = AUDIO,
        MEDIA_AUDIO = AUDIO,
        MEDIATYPE_METADATA = METADATA,
        MEDIATYPE_SUBTITLE = SUBTITLE,
        MEDIATYPE_END = END,
    }

    public enum FRAME_TYPE : uint
    {
        NONE = 0,
        FRAME_TYPE_I,
        FRAME_TYPE_P,
        FRAME_TYPE_INTRA = FRAME_TYPE_I,
        VIDEO_FRAME_TYPE_I = FRAME_TYPE_I,
        FT_I_FRAME = FRAME_TYPE_I,
    }

    [Flags]
    public enum RECORD_TYPE : uint
    {
        NONE = 0,
        SNAPSHOT = 0x01,
        SCHEDULED = 0x02,
        MANUAL_RECORD = 0x04,
        EVENT = 0x08,
        RECORD_TYPE_CONTINUOUS = 0x10,
        RECORD_TYPE_MOTION = 0x20,
        RECORD_TYPE_ALARM = 0x40,
        RECORD_TYPE_IV = 0x80,
        RECORD_TYPE_VLOSS = 0x100,
        RECORD_TYPE_AUDIO_DETECTION = 0x200,
        RECORD_TYPE_EDGE_STORAGE_BACKUP_USE = 0x400,
        RECORD_TYPE_ENCRYPTED = 0x800,
        RECORD_TYPE_JPEG = 0x1000,
        RECORD_TYPE_AD = 0x2000,
        RECORD_TYPE_ALERT = 0x4000,
        RECORD_TYPE_LOST = 0x8000,
        RECORD_TYPE_EMMC_JPEG = 0x10000,
        RECORD_TYPE_EMMC_H264 = 0x20000,
        RECORD_TYPE_NONE = NONE,
        RECORD_TYPE_SCHEDULE = SCHEDULED,
        RECORD_TYPE_MANUAL = MANUAL_RECORD,
    }

    public enum CONFIGURATION_TYPE : uint
    {
        NONE = 0,
        BACKUP_SCHEDULE,
        EMAIL,
        FEDERATION_SITE,
        FEDERATION_REQUEST,
        GIS_SERVER,
        LDAP_SERVER,
    }

    public enum SCHEDULE_CYCLE_TYPE : uint
    {
        NONE = 0,
        DAILY,
        WEEKLY,
    }

    public enum FederationStatus : uint
    {
        Defederated = 0,
        Federated,
        Requested,
    }

    public enum METADATA_TYPE : uint
    {
        NONE = 0,
    }

    public enum TRANSCODER_PROFILE_TYPE : uint
    {
        NONE = 0,
    }

    public enum MEDIA_PROTOCOL_TYPE : uint
    {
        TCP = 0,
        UDP,
        UDP_MULTICAST,
        SSL,
        UNKNOWN = 0xFF,
        MULTICAST = UDP_MULTICAST,
    }

    public enum CAMERA_VIEW_MODE : byte
    {
        VIEW_MODE_FULL = 0,
    }

    /// <summary>
    /// Fixed values of the gateway: default ports of the console link and of discovery.
    /// </summary>
    public enum DEF_VALUE : int
    {
        DEFAULT_REMOTE_PORT = 4510,
        DEFAULT_REMOTE_SSL_PORT = 4513,
        AUTOSCAN_SERVER_MG_PORT = 4516,
        AUTOSCAN_CLIENT_MG_PORT = 4517,
    }

    public enum MEDIA_CONTROL : uint
    {
        NONE = 0,
        TALK_START,
        TALK_STOP,
    }

    public enum PTZ_COMMAND : uint
    {
        NONE = 0,
    }

    public enum PTZ_ACTION : uint
    {
        NONE = 0,
    }

    public enum IV_EVENT_TYPE : uint
    {
        NONE = 0,
        IV_EVENT_TYPE_DETECT_FACE = 1,
        IV_EVENT_TYPE_TRACKING_OBJECT = 2,
        IV_EVENT_TYPE_PASSING = 3,
        IV_EVENT_TYPE_ENTERING = 4,
        IV_EVENT_TYPE_EXITING = 5,
        IV_EVENT_TYPE_APPEARING = 6,
        IV_EVENT_TYPE_DISAPPEARING = 7,
        IV_EVENT_TYPE_SCENE_CHANGING = 8,
        IV_EVENT_TYPE_ABNORMAL_DETECTION = 9,
    }
}
