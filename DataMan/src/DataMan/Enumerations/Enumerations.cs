// Enumerations of the DataMan client: the VNP wire numbers (command, sub-command, event, result and
// object type ids) and the codes DataMan reports to its caller. The files are written against several
// spellings of the same wire field; a spelling naming the same thing as another is declared as an alias
// of it, so the name a request is sent under equals the name its reply is handled under.
namespace DataMan.Enumerations
{
    /// <summary>
    /// Command ids of the VNP header (one byte on the wire).
    /// </summary>
    public enum VNPE_COMMAND_ID : byte
    {
        /// <summary>
        /// Values are explicit because they are header bytes. Bytes 9, 12, 16, 24 to 27 and 83 have
        /// no member, so casting one of them gives an unnamed value. Because the underlying type is
        /// byte, a value above 255 would not compile.
        /// </summary>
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
        CMD_PTZ_SET_POS_SPEED_FOCUS = 82, CMD_GET_SNMP = 84,

        // Master-interface spellings of the same commands (their replies are handled under the names above).
        CMD_MASINTF_GET_OBJECT = CMD_GET_OBJECT,
        /// <summary>
        /// Each alias has the value of an existing member, so ToString or Enum.GetName on that byte
        /// may return either spelling. Compare values, not names.
        /// </summary>
        CMD_MASINTF_CHANGE_OBJECT = CMD_UPDATE_OBJECT,
        CMD_MASINTF_SET_WINDOWS_LOGON = CMD_WINDOWS_LOGON,
        CMD_MASINTF_FTPUPLOAD = CMD_BACKUP_FTP_TEST,
        /// <summary>
        /// COMMAND_ID_SYSTEM_INTERNET_TIME is the byte 40, the same as CMD_GET_INTERNET_TIME.
        /// </summary>
        COMMAND_ID_SYSTEM_INTERNET_TIME = CMD_GET_INTERNET_TIME,
    }

    /// <summary>
    /// Sub-command ids (header command_sub, event reserved1).
    /// </summary>
    public enum VNPE_SUB_COMMAND_ID : byte
    {
        /// <summary>
        /// Sub-command bytes 0 to 35 run without gaps.
        /// </summary>
        CMD_SUB_NONE = 0, CMD_SUB_OBJECT_LIST = 1, CMD_SUB_DISK_INFO_LIST = 2, CMD_SUB_STANDALONE_SERVER = 3, CMD_SUB_DEVICE = 4,
        CMD_SUB_CAMERA = 5, CMD_SUB_CAMERA_ACTIVATE = 6, CMD_SUB_CAMERA_AV = 7, CMD_SUB_CAMERA_DISK = 8, CMD_SUB_CAMERA_EVENT = 9,
        CMD_SUB_CAMERA_MANAGER = 10, CMD_SUB_CAMERA_RECORD = 11, CMD_SUB_CAMERA_REC_EVENT = 12, CMD_SUB_CAMERA_SCHEDULE = 13,
        CMD_SUB_DEVICE_REGISTER = 14, CMD_SUB_DISK_CHANGED = 15, CMD_SUB_EMAIL = 16, CMD_SUB_EVENT_ALARM_PRESET = 17,
        CMD_SUB_EVENT_SOUND = 18, CMD_SUB_HOLIDAY = 19, CMD_SUB_NVR_DDNS = 20, CMD_SUB_NVR_NETWORK = 21, CMD_SUB_NVR_RECORD = 22,
        CMD_SUB_NVR_REGISTER = 23, CMD_SUB_RECORD_MANAGER = 24, CMD_SUB_SCHEDULE = 25, CMD_SUB_SCHEDULE_REMOTE_BACKUP = 26,
        CMD_SUB_STORAGE_SERVICE = 27, CMD_SUB_SYSTEM_LOG = 28, CMD_SUB_SYSTEM_NTP = 29, CMD_SUB_SYSTEM_SETTING = 30,
        CMD_SUB_USER = 31, CMD_SUB_USERGROUP = 32, CMD_SUB_VIDEO_INFO = 33, CMD_SUB_BACKUP_COMMON = 34, CMD_SUB_BACKUP_SCHEDULE = 35,
        /// <summary>
        /// CMD_MEDIA_LINK_SUB stands alone at 59; nothing from 36 to 58 has a name.
        /// </summary>
        CMD_MEDIA_LINK_SUB = 59,

        // Request spellings of the sub-commands the reply switch handles.
        CMD_SUB_ALL_OBJ_LIST = CMD_SUB_OBJECT_LIST,
        /// <summary>
        /// These aliases are the same constants as 2 and 3, so one switch cannot list both an alias
        /// and its original as separate case labels; C# rejects the duplicate case.
        /// </summary>
        CMD_SUB_NVR_DISK_ALLOC = CMD_SUB_DISK_INFO_LIST,
        CMD_SUB_NVR = CMD_SUB_STANDALONE_SERVER,
    }

    /// <summary>
    /// The search sub-commands are their own byte set, so 1 to 3 here do not mean the sub-commands
    /// 1 to 3 of VNPE_SUB_COMMAND_ID.
    /// </summary>
    public enum VNPE_SEARCH_SUBCMD : byte { CALENDAR_SEARCH = 1, DAYTIME_SEARCH = 2, EVENT_SEARCH = 3 }

    /// <summary>
    /// Result codes of the header rescode (0 is success).
    /// </summary>
    public enum VNPE_RESPONSE_CODE : uint
    {
        /// <summary>
        /// RES_OK is 0 and RES_MEDIA_ALIVE is 0xFE, both below the 0x1000 block.
        /// </summary>
        RES_OK = 0, RES_MEDIA_ALIVE = 0xFE,
        /// <summary>
        /// The login results run 0x1001 to 0x1007 in order, followed by RES_NOTCONNECT at 0x1008.
        /// 0x1009 has no name, and neither do the gaps between the blocks.
        /// </summary>
        RES_LOGIN_INVAILID_ID = 0x1001, RES_LOGIN_INVAILID_PASSWORD = 0x1002, RES_LOGIN_FULL = 0x1003, RES_LOGIN_CONFLICT = 0x1004,
        RES_LOGIN_PERMISSION_FAIL = 0x1005, RES_LOGIN_IPFILTER = 0x1006, RES_LOGIN_COM_VERSION_FAIL = 0x1007, RES_NOTCONNECT = 0x1008,
        /// <summary>
        /// The codes group by their third hex digit: 0x1010 for the setting permission, 0x1020 to
        /// 0x1022 for configuration files and their progress, and 0x1030 for a needed
        /// initialization.
        /// </summary>
        RES_LICENSE_ACTIVATION_INVALID = 0x100A, RES_SET_INVALID_PERMISSION = 0x1010, RES_CONFIG_INVALID_FILE = 0x1020,
        /// <summary>
        /// The import and export progress codes are non-zero, so a test that treats every non-zero
        /// rescode as a failure also catches them.
        /// </summary>
        RES_CONFIG_IMPORT_PROGRESS = 0x1021, RES_CONFIG_EXPORT_PROGRESS = 0x1022, RES_SYSTEM_INITIALIZATION_NEED = 0x1030,
    }

    /// <summary>
    /// Event ids are one byte and run 1 to 23 without gaps.
    /// </summary>
    public enum VNPE_EVENT_ID : byte
    {
        EVENT_NVR_AUTOSCAN = 1, EVENT_DEVICE_AUTOSCAN = 2, EVENT_DEVICE_IPINSTALL = 3, EVENT_MEDIA_INFO = 4, EVENT_IV_RULE_INFO = 5,
        EVENT_AREA_ZOOM_ID = 6, EVENT_PANORAMA_CREATED = 7, EVENT_SYSTEM_RESTART = 8, EVENT_LOGIN_USER_DELETED = 9,
        /// <summary>
        /// Object add, delete and update events are 11, 12 and 13 here. ObjectEventType uses 7, 8
        /// and 9 for a unit's event_type, so the two sets must not be mixed.
        /// </summary>
        EVENT_HTTP_PORT_CHANGED = 10, EVENT_OBJECT_ADD = 11, EVENT_OBJECT_DELETE = 12, EVENT_OBJECT_UPDATE = 13, EVENT_LOG = 14,
        EVENT_DISK_FULL = 15, EVENT_DISK_FAIL = 16, EVENT_DISK_SPACE_INSUFFICIENT = 17, EVENT_LICENSE_INVALID = 18,
        EVENT_NTP_SERVER = 19, EVENT_RET_ABS_SETUP_AUTH = 20, EVENT_RAID_STATUS_INFO = 21, EVENT_RAID_ERROR = 22,
        EVENT_RAID_REBUILD_FAILED = 23,
    }

    public enum VNPE_EVENT_PARAM : byte { EVT_PARAM_SERVICE_FAIL = 1, EVT_PARAM_RECORD_START = 2, EVT_PARAM_RECORD_STOP = 3 }

    /// <summary>
    /// Object type ids of VNP_BASE_UNIT.type. The raw numbers the files test (4 camera, 32 NVR, 33 user,
    /// 34 user group, 41 record info, 42 network info, 45 e-mail, 50 camera alarm, 51 e-mail camera alarm,
    /// 66 NTP, 68 receive bitrate) are these values.
    /// </summary>
    public enum VNPE_DEVICE_TYPE
    {
        /// <summary>
        /// The device kinds fill 0 to 13, the server and configuration objects start at 32, and 14
        /// to 31 are unnamed.
        /// </summary>
        VNP_OTYPE_NONE = 0, VNP_OTYPE_ENCODER = 1, VNP_OTYPE_DVR = 2, VNP_OTYPE_IPDOME = 3, VNP_OTYPE_CAMERA = 4, VNP_OTYPE_NIW = 5,
        VNP_OTYPE_ALARM_IN = 6, VNP_OTYPE_ALARM_OUT = 7, VNP_OTYPE_CHANNEL = 8, VNP_OTYPE_LAYOUT = 9, VNP_OTYPE_SITE = 10,
        VNP_OTYPE_SCHEDULE = 11, VNP_OTYPE_SCHEDULE_LINE = 12, VNP_OTYPE_SCH_ALARM_IN = 13,
        /// <summary>
        /// Every number from 32 to 63 is named. 64, 65 and 67 are not, leaving NTP at 66 and the
        /// receive bitrate at 68.
        /// </summary>
        VNP_OTYPE_NVR = 32, VNP_OTYPE_USER = 33, VNP_OTYPE_USER_GROUP = 34, VNP_OTYPE_SYSTEM_ROOT = 35, VNP_OTYPE_SCHEDULE_ROOT = 36,
        VNP_OTYPE_USERGROUP_ROOT = 37, VNP_OTYPE_HOLIDAY = 38, VNP_OTYPE_NVR_DISK_INFO = 39, VNP_OTYPE_SYSTEM_SETTING = 40,
        VNP_OTYPE_NVR_RECORD_INFO = 41, VNP_OTYPE_NVR_NETWORK_INFO = 42, VNP_OTYPE_NVR_DDNS_INFO = 43, VNP_OTYPE_EMAIL_CAMERA = 44,
        VNP_OTYPE_EMAIL = 45, VNP_OTYPE_EMAIL_RECEIVER = 46, VNP_OTYPE_EMAIL_CC = 47, VNP_OTYPE_EMAIL_ALARM = 48,
        VNP_OTYPE_ACTION_RULE = 49, VNP_OTYPE_CAMERA_ALARM = 50, VNP_OTYPE_EMAIL_CAMERA_ALARM = 51, VNP_OTYPE_BACKUP_SCHEDULE = 52,
        VNP_OTYPE_BACKUP_COMMON = 53, VNP_OTYPE_BACKUP_REMOTE = 54, VNP_OTYPE_EVENT_SOUND = 55, VNP_OTYPE_EVENT_SOUND_FILE = 56,
        VNP_OTYPE_REG_DEVICE_SP = 57, VNP_OTYPE_REG_VENDOR = 58, VNP_OTYPE_SCHEDULE_REMOTE_BACKUP = 59,
        VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_LINE = 60, VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_ROOT = 61,
        VNP_OTYPE_SCHEDULE_REMOTE_BACKUP_COMMON = 62, VNP_OTYPE_IP_FILTER = 63, VNP_OTYPE_NTP = 66, VNP_OTYPE_CAM_RECV_BITRATE = 68,
        /// <summary>
        /// VNP_OTYPE_ALARM_INPUT is 6, the same as VNP_OTYPE_ALARM_IN, so both spellings match the
        /// same type byte.
        /// </summary>
        VNP_OTYPE_ALARM_INPUT = VNP_OTYPE_ALARM_IN,
    }

    /// <summary>
    /// The same object types under the server-item spelling; the *_INDEX and PURE4700 kinds are setup-only.
    /// </summary>
    public enum VNPE_ITEM_TYPE
    {
        /// <summary>
        /// Where the kinds overlap, the item types share the object type numbers: camera 4, storage
        /// server 32 (the NVR there), user group 34 and NTP 66. A cast between the two enums keeps
        /// the meaning for these.
        /// </summary>
        SERVER_ITEM_TYPE_ALL = 0, SERVER_ITEM_TYPE_VIDEO_ENCODER = 1, SERVER_ITEM_TYPE_NDVR = 2, SERVER_ITEM_TYPE_VIDEO_DEVICE = 3,
        SERVER_ITEM_TYPE_CAMERA = 4, SERVER_ITEM_TYPE_ALARM_IN = 6, SERVER_ITEM_TYPE_ALARM_OUT = 7, SERVER_ITEM_TYPE_VIDEO = 8,
        SERVER_ITEM_TYPE_STORAGE_SERVER = 32, SERVER_ITEM_TYPE_USER_GROUP = 34, SERVER_ITEM_TYPE_NTP_SERVER = 66,
        /// <summary>
        /// 80 to 82 and 90 to 99 have no member in VNPE_DEVICE_TYPE, so casting them there gives
        /// unnamed values.
        /// </summary>
        SERVER_ITEM_TYPE_PURE4700 = 80, SERVER_ITEM_TYPE_PURE4700_SENSOR = 81, SERVER_ITEM_TYPE_PURE4700_PTZ = 82,
        SERVER_ITEM_TYPE_COM_INDEX = 90, SERVER_ITEM_TYPE_VIDEO_EVENT_INDEX = 91, SERVER_ITEM_TYPE_SENSOR_INDEX = 92,
        SERVER_ITEM_TYPE_TEXT_INDEX = 93, SERVER_ITEM_TYPE_DIDO_INDEX = 94, SERVER_ITEM_TYPE_PTZ_INDEX = 95,
        SERVER_ITEM_TYPE_WIPER_INDEX = 96, SERVER_ITEM_TYPE_HEATER_INDEX = 97, SERVER_ITEM_TYPE_IDF_INDEX = 98,
        SERVER_ITEM_TYPE_VVI_INDEX = 99,
    }

    /// <summary>
    /// UnitType is a byte enum holding some of the same numbers, for example CAMERA 4 and NVR 32.
    /// The 50, 59, 61 and 62 of VNPE_DEVICE_TYPE have no member here.
    /// </summary>
    public enum UnitType : byte
    {
        CAMERA = 4, ALARM_IN = 6, ALARM_OUT = 7, VIDEO = 8, LAYOUT = 9, SCHEDULE = 11, SCHEDULE_LINE = 12, NVR = 32, USER = 33,
        USER_GROUP = 34, HOLIDAY = 38, DISK = 39, EMAIL_CAMERA = 44, EMAIL = 45, EMAIL_RECEIVER = 46, EMAIL_CC = 47,
        EMAIL_CAMERA_ALARM = 51, BACKUP_SCHEDULE = 52, BACKUP_COMMON = 53, BACKUP_REMOTE = 54, EVENT_SOUND = 55,
        EVENT_SOUND_FILE = 56, DEVICE_SP = 57, VENDOR = 58, SCHEDULE_REMOTE_BACKUP_LINE = 60, IP_FILTER = 63,
    }

    /// <summary>
    /// DM_OBJECT reuses a few of the type numbers (DVR 2, camera 4, NVR 32, DDNS 43). It adds
    /// USER_AUTHORIZE at 67, which VNPE_DEVICE_TYPE leaves unnamed.
    /// </summary>
    public enum DM_OBJECT
    {
        DM_OBJ_DVR = 2, DM_OBJ_IPCAMERA = 3, DM_OBJ_CAMERA = 4, DM_OBJ_VIDEO = 8, DM_OBJ_NVR = 32, DM_OBJ_USER = 33,
        DM_OBJ_USER_AUTHORIZE = 67, DM_OBJ_DDNS = 43,
    }

    /// <summary>
    /// VNP_TYPE_CHANNEL and VNP_TYPE_VIDEO are both 8, so the value cannot tell them apart and
    /// ToString may give either.
    /// </summary>
    public enum ObjectType : uint { VNP_TYPE_CAMERA = 4, VNP_TYPE_CHANNEL = 8, VNP_TYPE_VIDEO = 8 }

    /// <summary>
    /// Each value matches a VNPE_DEVICE_TYPE number under a different name. For example, 47 is
    /// EMAIL_CC there and EMAIL_FROM here, and 50 is CAMERA_ALARM there and PAF_EVENT_FILTER here.
    /// </summary>
    public enum VNPE_OBJECT_TYPE
    {
        NVSE_OBJECT_TYPE_DEVICE = 3, VNPE_OBJECT_CAMERA = 4, NVSE_OBJECT_TYPE_STORAGE_SERVER = 32, NVSE_OBJECT_TYPE_DISK = 39,
        VNPE_OBJECT_CAMERA_RECORDING = 41, VNPE_OBJECT_EMAIL_CAMERA = 44, VNPE_OBJECT_EMAIL_SMTP_SERVER = 45,
        VNPE_OBJECT_EMAIL_TO = 46, VNPE_OBJECT_EMAIL_FROM = 47, VNPE_OBJECT_EMAIL_NOTIFY = 51,
        /// <summary>
        /// The members are not in numeric order, since the recording schedule 11 follows 59. The
        /// order they are declared in does not change any value.
        /// </summary>
        VNPE_OBJECT_REMOTE_BACKUP_CONFIG = 53, VNPE_OBJECT_REMOTE_BACKUP_SCHEDULE = 59, VNPE_OBJECT_RECORDING_SCHEDULE = 11,
        VNPE_OBJECT_PAF_EVENT_FILTER = 50, OBJECT_SYSTEM_NTP = 66,
    }

    /// <summary>
    /// Object event types (VNP_BASE_UNIT.event_type): 7 add, 8 delete, 9 update, under every spelling.
    /// </summary>
    public enum ObjectEventType : uint { VNP_COL_ADD = 7, VNP_COL_DELETE = 8, VNP_COL_UPDATE = 9 }
    /// <summary>
    /// These are the same 7, 8 and 9 as ObjectEventType, so a cast between the two keeps add,
    /// delete and update.
    /// </summary>
    public enum VNPE_EVENT_TYPE { EVENT_ADD_OBJECT = 7, EVENT_DELETE_OBJECT = 8, EVENT_UPDATE_OBJECT = 9 }
    /// <summary>
    /// DM_EVENT_TYPE reuses 7, 8 and 9 with other meanings, so a cast from the object event types
    /// turns an add into DM_EVENT_CONNECTED.
    /// </summary>
    public enum DM_EVENT_TYPE { DM_EVENT_CONNECTED = 7, DM_EVENT_DISCONNECTED = 8, DM_EVENT_UPDATE = 9 }

    /// <summary>
    /// Only GEN_RESULT_OK is given a value; each later member counts up by one.
    /// GEN_RESULT_OK_SHOULD_BE_RESTARTED is 1 and GEN_RESULT_ERR_USER_NOT_EXIST is 2, so inserting
    /// a member anywhere but the end shifts every later value.
    /// </summary>
    public enum ErrorCode
    {
        GEN_RESULT_OK = 0, GEN_RESULT_OK_SHOULD_BE_RESTARTED, GEN_RESULT_ERR_USER_NOT_EXIST, GEN_RESULT_ERR_WRONG_PASSWORD,
        GEN_RESULT_ERR_EXCEED_USER, GEN_RESULT_ERR_DUPLICATE_USER, GEN_RESULT_ERR_DATA_NOT_EXIST, GEN_RESULT_ERR_NOT_CONNECTED,
        GEN_RESULT_ERR_NOT_ALLOW, GEN_RESULT_ERR_WRONG_PARAM, GEN_RESULT_ERR_PROTOCOL_VERSION_MISMATCH,
        GEN_RESULT_ERR_SENSOR_IP_CHANGED, GEN_RESULT_ERR_ALREADY_EXIST_SAME_NAME, GEN_RESULT_ERR_DUPLICATE_OBJECT,
        GEN_RESULT_ERR_DB_OPERATION_FAIL, GEN_RESULT_ERR_NOT_OWNED_OBJECT, GEN_RESULT_ERR_DEVICE_FULL,
        GEN_RESULT_ERR_USER_GROUP_FULL, GEN_RESULT_ERR_USER_FULL, GEN_RESULT_ERR_DHCP_ENABLE, GEN_RESULT_ERR_MAC_MISMATCH,
        GEN_RESULT_ERR_FAIL_TO_SEND, GEN_RESULT_ERR_FAIL_TO_RECV, GEN_RESULT_ERR_BAN_USER, GEN_RESULT_ERR_WINDOWS_LOGON_FAILED,
        GEN_RESULT_ERR_MIN_DISK_SPACE_INSUFFICIENT, GEN_RESULT_ERR_WARN_DISK_NO_MORE_FREE_SPACE,
        GEN_RESULT_ERR_WARN_INVALID_DRIVE_PATH, GEN_RESULT_ERR_WARN_USB_HDD, GEN_RESULT_ERR_WARN_INVALID_NETWORK_DRIVE,
        /// <summary>
        /// The last member, GEN_RESULT_ERR_DUPLICATE_MAC, comes out as 33. Appending after it keeps
        /// every existing number.
        /// </summary>
        GEN_RESULT_ERR_NO_ADMIN_CAMERA, GEN_RESULT_ERR_BAD_SERVER, GEN_RESULT_ERR_NOT_SUPPORTED_MODEL, GEN_RESULT_ERR_DUPLICATE_MAC,
    }

    /// <summary>
    /// This enum also counts up, from RESULT_CODE_SUCCESS 0 to
    /// RESULT_CODE_UNAUTHORIZED_USER_ACCOUNT 11. Its values do not line up with ErrorCode: 2 is
    /// PASSWORD_INVALID here but USER_NOT_EXIST there, so converting between them needs a mapping,
    /// not a cast.
    /// </summary>
    public enum ResultCodeEnum
    {
        RESULT_CODE_SUCCESS = 0, RESULT_CODE_USER_NOT_FOUND, RESULT_CODE_PASSWORD_INVALID, RESULT_CODE_USER_COUNT_EXCEEDED,
        RESULT_CODE_USER_ALREADY_CONNECTED, RESULT_CODE_OBJECT_NOT_EXIST, RESULT_CODE_NOT_CONNECTED, RESULT_CODE_NETWORK_ERROR,
        RESULT_CODE_PARAMETER_INVALID, RESULT_CODE_MAC_ADDRESS_MISMATCH, RESULT_CODE_DB_ERROR, RESULT_CODE_UNAUTHORIZED_USER_ACCOUNT,
    }

    /// <summary>
    /// These three enums start at 1, so 0 has no name in any of them. Each counts up from there,
    /// for example FAILED_TO_SEND 2 and FAILED_TO_RECEIVE 3.
    /// </summary>
    public enum NTPErrorCode { CONNECTION_REFUSED = 1, FAILED_TO_SEND, FAILED_TO_RECEIVE }
    public enum DDNSErrorCode { USER_ERROR = 1, BANNED_ERROR, NOT_FIND }
    public enum DM_SUB_CMD { DM_SUB_CMD_USER_AUTHORIZE = 1, DM_SUB_CMD_CAMERA_EXTENDLANE, DM_SUB_CMD_REMOTE_VIEW }

    /// <summary>
    /// Each status value is a single bit, so one status word can hold several. For example, 0x0104
    /// equals none of the members but contains both the delete bit and the smart-link bit.
    /// </summary>
    public enum VNPE_DEVICE_STATUS
    {
        NVSE_DEVICE_STATUS_DELETE = 0x0004, VNPE_STATUS_SMARTLINK_CONFIGURING = 0x0100, VNPE_STATUS_BUILDINPIR_CONFIGURING = 0x0200,
    }
    /// <summary>
    /// CAMERA_STATUS_DELETED is the same 0x0004 bit as NVSE_DEVICE_STATUS_DELETE, held in a long.
    /// </summary>
    public enum ObjectStatusFlag : long { CAMERA_STATUS_DELETED = 0x0004 }

    /// <summary>
    /// Media request types: live 1, backup 3, search 4 (the search/backup link always uses 4).
    /// </summary>
    public enum VNP_MREQ_MTYPE : byte { MREQ_BASIC = 0, MREQ_LIVE = 1, MREQ_BACKUP = 3, MREQ_SEARCH = 4, MTYPE_LIVE = MREQ_LIVE }
    /// <summary>
    /// Start is 1 and stop is 2; 0 has no name.
    /// </summary>
    public enum VNPE_MREQ_CMD { MREQ_CMD_START = 1, MREQ_CMD_STOP = 2 }
    public enum VNPE_VIDEO_MODE { VNPE_VMODE_LIVE = 1 }
    public enum VNP_VIDEO_FRAME_TYPE : byte { I_FRAME = 1 }
    public enum VNPE_MODE : byte { MODE_NORMAL = 0, MODE_NETI = 1 }
    public enum VNPE_RECORD_TYPE_BIT { VNPE_RECORD_BIT_MACHINE_GUN = 0x01 }
    /// <summary>
    /// These on/off pairs use 0 for off and 1 for on, so a default-initialized value reads as off.
    /// </summary>
    public enum VNPE_RECORD_MODE { VNPE_RECORD_MODE_OFF = 0, VNPE_RECORD_MODE_ON = 1 }
    public enum VNPE_EVENT_STATUS { VNPE_EVENT_OFF = 0, VNPE_EVENT_ON = 1 }
    public enum VNPE_MEDIA_TALK_ACTION { VNPE_MEDIA_TALK_OFF = 0, VNPE_MEDIA_TALK_ON = 1 }

    /// <summary>
    /// The values count up from XNSE_RTYPE_NONE 0 with no explicit numbers. For example, MOTION is
    /// 3 and the last member, AUDIO_DETECTION, is 14.
    /// </summary>
    public enum XNSE_IV_EVENT
    {
        XNSE_RTYPE_NONE = 0, XNSE_RTYPE_NORMAL, XNSE_RTYPE_PANIC, XNSE_RTYPE_MOTION, XNSE_RTYPE_ALARM, XNSE_RTYPE_VIDEOLOSS,
        XNSE_RTYPE_MANUAL, XNSE_RTYPE_SCHEDULE, XNSE_RTYPE_EVENT, XNSE_RTYPE_BOOKMARK, XNSE_RTYPE_IV_EVENT, XNSE_RTYPE_TRACKING,
        XNSE_RTYPE_FACE_DECTION, XNSE_RTYPE_NETWORK_DISCONNECT, XNSE_RTYPE_AUDIO_DETECTION,
    }

    /// <summary>
    /// Each of these byte enums names a single value; any other byte still fits but has no name.
    /// </summary>
    public enum VNPE_PACKET_TYPE : byte { VNPE_PACKET_TYPE_REQUEST = 1 }
    public enum VNPE_COMMAND_TYPE : byte { VNP_CMD_TYPE_IRCP = 1 }
    public enum MEDIA_CODEC_TYPE : byte { MEDIA_CODEC_UNKNOWN = 0 }
    /// <summary>
    /// The RAID enums have no members, so any value cast to them prints as its number.
    /// </summary>
    public enum RAID_CONTROLLER_VENDOR { }
    public enum INTEL_RAID_PHYSICAL_STATUS { }
    public enum INTEL_RAID_VIRTUAL_STATUS { }

    /// <summary>
    /// Byte 8 of a video oid names its source.
    /// </summary>
    public enum VideoSource : byte { Live = 0, Live2 = 1, Record = 2 }
    /// <summary>
    /// ConnectType counts from Register 0 to Disconnect 3.
    /// </summary>
    public enum ConnectType { Register, Connect, Event, Disconnect }

    public static class Constants
    {
        /// <summary>
        /// The version is 2.0. Because the fields are const, the compiler copies the values into
        /// each assembly that uses them.
        /// </summary>
        public const byte MAJOR_VERSION = 2;
        public const byte MINOR_VERSION = 0;
    }

    /// <summary>
    /// The codes are numbered implicitly from None 0, so each value is the member's position:
    /// Connect_OK is 1 and Connect_Failed is 2. Inserting a member shifts every later code.
    /// </summary>
    public enum ResponseCode
    {
        None = 0,
        Connect_OK, Connect_Failed, Authenticate_OK, Authenticate_Failed, Disconnect_OK, ObjectList_OK, ObjectList_Failed,
        DiskInfoList_OK, DiskInfoList_Failed, StorageServerAutoScan_OK, StorageServerAutoScan_Failed, DeviceAutoScan_OK,
        DeviceAutoScan_Failed, DeviceIpInstall_OK, DeviceIpInstall_Failed, ConfigImport_OK, ConfigImport_InProgress,
        ConfigImport_Failed, ConfigExport_OK, ConfigExport_InProgress, ConfigExport_Failed, FirmwareUpgrade_OK,
        FirmwareUpgrade_InProgress, FirmwareUpgrade_Failed, SystemInitialization_OK, SystemInitialization_Failed, LogSearch_OK,
        LogSearch_Failed, DeleteLogSearchResults_OK, DeleteLogSearchResults_Failed, InternetTime_OK, InternetTime_Failed,
        CreateObject_OK, CreateObject_Failed, DeleteObject_OK, DeleteObject_Failed, ChangeObject_OK, ChangeObject_Failed,
        ChangeVideoSettings_OK, ChangeVideoSettings_Failed, NTP_OK, NTP_Failed, WindowsLogon_OK, WindowsLogon_Failed,
        TestEmail_OK, TestEmail_Failed, TestDDNS_OK, TestDDNS_Failed, TestFTPBackup_OK, TestFTPBackup_Failed,
        CalculateManualBackupSize_OK, CalculateManualBackupSize_Failed, ManualBackup_OK, ManualBackup_InProgress,
        ManualBackup_Canceled, ManualBackup_Failed, CancelManualBackup_OK, CancelManualBackup_Failed, DeleteRecordingFiles_OK,
        DeleteRecordingFiles_Failed, AutoDiskDistribution_OK, AutoDiskDistribution_Failed, DeviceConnection_OK,
        DeviceConnection_Failed, Device_Restart, Device_Restart_Fail, GetSetupAuth_OK, GetSetupAuth_Failed, GetABSSetupAuth_OK,
        Get_TimeZoneInformation_OK, Get_TimeZoneInformation_Failed, MediaInfo_OK, MediaLink_OK, MediaOpen_OK, MediaOpen_Failed,
        /// <summary>
        /// The members after Preset_OK continue the same count, so Preset_OK and Preset_Failed are
        /// not adjacent values.
        /// </summary>
        MediaClose_OK, MediaClose_Failed, TimeSearch_OK, Get_IV_Rule_OK, Preset_OK,
        // Storage-server replies without a code of their own in the files.
        DaySearch_OK, DaySearch_Failed, TimeSearch_Failed, EventSearch_OK, EventSearch_Failed, PTZ_OK, PTZ_Failed,
        Preset_Failed, Recording_OK, Recording_Failed,
        /// <summary>
        /// ChangeObject_Fail takes the value of ChangeObject_Failed; it is an alias and does not
        /// take the next number.
        /// </summary>
        ChangeObject_Fail = ChangeObject_Failed,
    }

    /// <summary>
    /// EventCode counts from None 0 up to MasterServerReconnectSuccess at 19, separately from
    /// VNPE_EVENT_ID. DiskFull is 5 here, but EVENT_DISK_FULL is 15 there.
    /// </summary>
    public enum EventCode
    {
        None = 0,
        ObjectEvent, VideoInfoChangeEvent, RecordDiskChangeEvent, SystemLogEvent, DiskFull, DiskFailure, InsufficientDiskSpace,
        InvalidLicense, NTPStatusEvent, SetupAuthEvent, RAIDStatusInfo, RAIDStatusError, RAIDStatusRebuildFailed,
        HttpPortChangeEvent, MediaInfoChangeEvent, MediaReadyEvent, MasterServerAutoScan, MasterServerReconnectStart,
        MasterServerReconnectSuccess,
    }

    /// <summary>
    /// Description counts from Default 0 with no gaps, so UserNotFound is 3 and PasswordInvalid is
    /// 4.
    /// </summary>
    public enum Description
    {
        Default = 0, Exception, InvalidPacket, UserNotFound, PasswordInvalid, UserCountExceeded, UserAlreadyConnected,
        NoUserPermissions, AddressNotIncluded, VersionMismatch, NotConnected, InvalidLicense, InvalidFile, UseSystemRestart,
        ObjectNotExist, NetworkError, ParameterInvalid, DeviceModelMismatch, DuplicateAddressesNotAllowed,
        DuplicateNamesNotAllowed, DuplicateItemEncountered, DBError, UnauthorizedUserAccount, DeviceFull, UserGroupFull, UserFull,
        CameraAuthority, MacMismatch, FailedToSend, FailedToReceive, DDNSConnectionRefused, BannedUserAccount,
        WindowsLogonFailed, MinDiskSpaceInsufficient, DiskNoMoreFreeSpace, InvalidDrivePath, InvalidUSBHDDPath,
        /// <summary>
        /// RequestDenied is the last member, so adding new ones after it keeps every earlier
        /// number.
        /// </summary>
        InvalidNetworkDrivePath, IPOLISDDNSIDNotFound, NotSupportModel, MacConflicted, NotEnoughDiskSpace, RequestDenied,
    }
}
