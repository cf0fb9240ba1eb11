/*
 * Defines the codes, requests, events and media messages the managers pass among themselves. A
 * RequestObj moves from manager to manager carrying its command, sub-command, data list and a
 * stack of the managers it has passed through. A reply to it travels back through RES_CODE and
 * m_lstData. EventObj carries a time-stamped notification, and MediaObj carries BaseFrame
 * subclasses whose media type each subclass constructor fixes. The Copy methods give each copy its
 * own list or stack, while the objects held in them stay shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonLib
{
    /// <summary>
    /// Values 1 to 9 follow NONE implicitly. A member set equal to another member is an alias of
    /// the same number, so an alias pair cannot both be case labels in one switch.
    /// </summary>
    public enum SUB_REQ_TYPE : uint
    {
        NONE = 0,
        OBJECT_CAMERA,
        OBJECT_MANAGEMENT_SERVER,
        OBJECT_MEDIA_GATEWAY_USE_STATUS,
        OBJECT_UPDATE_MULTICAST,
        SUB_LIVE_OPEN_PAI,
        SUB_LIVE_OPEN_PU,
        SUB_PLAY_OPEN,
        SUB_LIVE_TALK,
        SUB_ACTIVATE_OFFLINE_EVENT,
        CHANGE_DEVICE_ADDRESS = 100,
        DATA_STATUS_CHANGE = 101,
        DEVICE = 102,
        DEVICE_ADD = 103,
        DEVICE_ADD_COMPLETE = 104,
        DEVICE_CONNECT = 105,
        /// <summary>
        /// This is 151, the same value as SUBCMD_DELETE_DEVICE, so turning 151 back into a name may
        /// give either of them.
        /// </summary>
        DEVICE_DELETE = SUBCMD_DELETE_DEVICE,
        DEVICE_GET_ALL_VIDEOPROFILE = 107,
        DEVICE_GET_VIDEO_INFO = 108,
        DEVICE_INFO_UPDATE_ELE = 109,
        DEVICE_LOAD = 110,
        DEVICE_RECONNECT = 111,
        DVC_INFO_EX = 112,
        FORCE_ADD_OBJECT = 113,
        FORCE_DELETE_OBJECT = 114,
        GET_SCHEDULE_LIST = 115,
        IMPORT_CONFIG = 116,
        REGISTER = 117,
        REGISTER_CAMERA = 118,
        REMOVE_CAMERA = 119,
        REQ_DEFAULT_CAMERA_SETTING = 120,
        REQ_DISCONNECT_CAMERA = 121,
        REQ_DISCONNECT_DEVICE = 122,
        REQ_ENABLE_DNS_SERVICE = 123,
        REQ_GET_NETWORK_INFO = 124,
        REQ_GET_VIDEO_CHANNEL_INFO = 125,
        REQ_SET_ENVIRONMENT = 126,
        REQ_SET_NETWORK_INFO = 127,
        REQ_TEST_CAMERA_CONNECTION = 128,
        REQ_TEST_DEV_CONNECTION = 129,
        REQ_TEST_NETWORK = 130,
        RESETTING = 131,
        RESET_DB = 132,
        RESP_DISCONNECT_CAMERA = 133,
        RESP_DISCONNECT_DEVICE = 134,
        RESP_GET_NETWORK_INFO = 135,
        RESP_GET_VIDEO_CHANNEL_INFO = 136,
        RESP_SYNC_TIME = 137,
        RESP_TEST_DEV_CONNECTION = 138,
        RESP_TEST_NETWORK = 139,
        SEARCH_DEVICE = 140,
        SMR_MEDIA_REOPEN = 141,
        SMR_MEDIA_START = 142,
        SREQ_MEDIA_OPEN_FOR_PARSER = 143,
        SREQ_MEDIA_RESTORE_STREAMING = 144,
        SREQ_METADATA_OPEN_FOR_PARSER = 145,
        SREQ_METADATA_RESTORE_STREAMING = 146,
        SREQ_MULTICAST_FIRST_PROFILE_INFO = 147,
        STREAMING = 148,
        SUBCMD_CLOSE_MAINSUB = 149,
        SUBCMD_DELETE_CAMERA_GROUP = 150,
        SUBCMD_DELETE_DEVICE = 151,
        SUBCMD_DELETE_DEVICE_CHANNEL = 152,
        SUB_REQ_GET_CFG_INITILIZE = 153,
        SUB_REQ_GET_CHANNELS = 154,
        SUB_REQ_GET_DEVICE_SCHEDULE = 155,
        SUB_REQ_GW_CHANNELS = 156,
        SUB_REQ_MANUAL_LOGIN = 157,
        SUB_REQ_TYPE_INSTALL_IP = 158,
        SUB_REQ_TYPE_MEDIA_INFO = 159,
        SYSTEM_DB_BUILD = 160,
        UPDATE_ENTITY = 161,
        UPDATE_TIME = 162,
        VIDEO_CHANNEL = 163,
        VIDEO_INFO = 164,
        /// <summary>
        /// This is 119, the same value as REMOVE_CAMERA, so a handler that switches on the value
        /// cannot tell the two apart.
        /// </summary>
        DEV_DISCOVERY_SCAN = REMOVE_CAMERA,
        SREQ_GET_INFO = 300,
        DC_CM_SEARCH_AUTH = 301,
        DC_CM_RELEASE_AUTH = 302,
        // The configuration tool's edits (EDIT_UNITS ...); 0x2004 and 0x200C are read as numbers.
        EDIT_DEVICE_INFO = 0x2001,
        EDIT_CAMERA_INFO = 0x2002,
        EDIT_PASSWORD = 0x2003,
        EDIT_DISK_INFO = 0x2005,
        /// <summary>
        /// Implicit numbering resumes after 0x2005, so this is 0x2006, and the next five members
        /// run up to EDIT_CAMERA_INFO_OVERWRITE at 0x200B.
        /// </summary>
        ADD_RECORDER_PLUGIN,
        EDIT_HOTKEY_INFO,
        EDIT_MESSANGER_INFO,
        ENGINE_STATUS_CONTROL,
        EDIT_DEVICE_INFO_OVERWRITE,
        EDIT_CAMERA_INFO_OVERWRITE,
        GET_USE_DEVICENAME = 0x2010,
        /// <summary>
        /// Numbering continues from 0x2010, so RESTART_RECORDER_INFO is 0x2011 and
        /// SUB_SET_RELAY_INFO is 0x2014.
        /// </summary>
        RESTART_RECORDER_INFO,
        SUB_SET_CAMERA_INFO,
        SUB_SET_SENSOR_INFO,
        SUB_SET_RELAY_INFO,
    }

    /// <summary>
    /// Several names share one value: SUCCESS, OK, RC_OK, RES_OK and CMD_SUCCESS are all 0; FAIL
    /// and RES_FAIL are 1; RES_INVALID_LOGIN_ID is 2. A test against any one of these names matches
    /// all the others.
    /// </summary>
    public enum RES_CODE : int
    {
        RES_SUCCESS = 0,
        RES_FAILED,
        ERR_AUTHORITY,
        ERR_NOTCONNECT,
        RES_NO_FILE,
        SUCCESS = RES_SUCCESS,
        RES_INVALID_LOGIN_ID = ERR_AUTHORITY,
        RES_FAIL = RES_FAILED,
        ALREADY_EXIST = 10,
        BADREQUEST = 11,
        FAIL = RES_FAILED,
        INVALID_DATA = 12,
        INVALID_PARAM = 13,
        IS_PTZ_DROP = 14,
        IS_SUPPORT_PTZ = 15,
        LOGIN_USER_DUP = 16,
        NOTFOUND = 17,
        NOT_AVAILABLE_CHANNEL = 18,
        NOT_AVAILABLE_TRANSCODER = 19,
        NOT_SUPPORT_PTZ = 20,
        OK = RES_SUCCESS,
        PRODUCT_ACCESS_ERROR = 21,
        RC_ENTITY_NOT_FOUND = 22,
        RC_MEDAI_NOT_FOUND_AGENT = 23,
        RC_OK = RES_SUCCESS,
        RC_OK_NO_DATA = 24,
        RC_SMIL_INVALID_SETTING = 25,
        RES_DEVICE_ALREADY_ADDED = 26,
        RES_INVALID_DATA = 27,
        RES_INVALID_OBJECT = 28,
        RES_MORE_INFO = 29,
        RES_OBJECT_UUID_INVALID = 30,
        RES_OK = RES_SUCCESS,
        RES_VALUE_INVALID_DATA = 31,
        TARGET_NOT_EXIST = 32,
        UNIT_NOT_FOUND = 33,
        FAIL_PROTOCOL_INVALID_MULTIPASSWORD = 60,
        // The management server's answers to the configuration tool.
        CMD_SUCCESS = RES_SUCCESS,
        /// <summary>
        /// The members after this one count up from 100, so ERR_DUPLICATE_UNIT is 101 and
        /// ERR_NOT_SUPPORT_PROTOCOL ends the set at 127.
        /// </summary>
        ERR_UNKNOWN = 100,
        ERR_DUPLICATE_UNIT,
        ERR_DUPLICATE_ADDRESS,
        ERR_DUPLICATE_MAC,
        ERR_DUPLICATE_MESSAGER_HOTKEY,
        ERR_MISMATCH_PASSWORD,
        ERR_UID_IS_ZERO,
        ERR_EMPTY_DEVICE_IN_REGISTERED_PORT,
        ERR_NOT_ADMIN,
        ERR_PERMISSION_DENIED,
        ERR_DIFFERENT_UNIT_CONNECTION,
        ERR_NETWORK,
        ERR_CONNECT_FAIL,
        ERR_CAN_NOT_CONNECT,
        ERR_LOGIN_USER_FULL,
        ERR_NO_RESOURCE,
        ERR_FAIL_TO_CONNECTION,
        ERR_PORT,
        ERR_INVALID_NAME,
        ERR_INVALID_MAC,
        ALL_DUPLICATED_NAME,
        ERR_LOGIN,
        ERR_VERSION_INCOMPATIBLE,
        ERR_DDNS,
        ERR_LOGIN_TIME_MISMATCH,
        ERR_FAIL_LOGIN_3TIMES,
        ERR_ANOTHER_MG,
        ERR_NOT_SUPPORT_PROTOCOL,
    }

    public enum RESULT : int
    {
        SUCCESS = 0,
        FAILED = -1,
    }

    /// <summary>
    /// Results the managers return from their calls.
    /// </summary>
    public static class Consts
    {
        public const int SUCCESS = 0;
        public const int NOT_CONNECTED = -1;
        /// <summary>
        /// These are plain ints with their own numbering, apart from RES_CODE. Here ERR_NOTCONNECT
        /// is -2, while RES_CODE.ERR_NOTCONNECT is 3, so a value from one set does not mean the
        /// same thing in the other.
        /// </summary>
        public const int ERR_NOTCONNECT = -2;
        public const int ERR_INVALID_SESSID = -3;
        public const int ERR_STREAM_TYPE = -4;
    }

    /// <summary>
    /// Result codes of service-level replies.
    /// </summary>
    public static class ResCode
    {
        /// <summary>
        /// Typed as RES_CODE, so its value is 3, not the -2 of Consts.ERR_NOTCONNECT.
        /// </summary>
        public const RES_CODE RSLT_SERVICE_IS_INVALID_STATE = RES_CODE.ERR_NOTCONNECT;
    }

    /// <summary>
    /// A request and, once answered, its reply. Each manager that passes it on pushes its own type
    /// on the requestor stack, and the reply pops them in reverse to find its way back.
    /// </summary>
    [Serializable]
    public class RequestObj
    {
        public REQ_TYPE m_nCommand;
        public SUB_REQ_TYPE m_nSubCommand;
        public uint m_nSeqID;
        public uint m_nSessID;
        public int m_nParam;
        /// <summary>
        /// Starts as success, so a reply whose handler never sets the code reads as successful.
        /// </summary>
        public RES_CODE m_nResCode = RES_CODE.RES_SUCCESS;
        /// <summary>
        /// Stays NONE unless a sender names a destination manager.
        /// </summary>
        public MAN_TYPE m_DestMan = MAN_TYPE.NONE;
        public int m_nScreenID;
        public List<BaseObj> m_lstData = new List<BaseObj>();
        /// <summary>
        /// This stack is both the routing record and the object every accessor locks on. Copy gives
        /// the copy a new stack, so the copy locks separately from the original.
        /// </summary>
        public Stack<MAN_TYPE> m_stkReqMan = new Stack<MAN_TYPE>();

        public RequestObj()
        {
        }

        public RequestObj(REQ_TYPE nCommand)
        {
            m_nCommand = nCommand;
        }

        public RequestObj(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand)
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }

        /// <summary>
        /// The int is cast without any range check, so a number with no REQ_TYPE name still builds
        /// a request. The two-argument overload below works the same way.
        /// </summary>
        public RequestObj(int nCommand)
            : this((REQ_TYPE)nCommand)
        {
        }

        public RequestObj(int nCommand, int nSubCommand)
            : this((REQ_TYPE)nCommand, (SUB_REQ_TYPE)nSubCommand)
        {
        }

        public void PushRequestor(MAN_TYPE nManType)
        {
            // Locking on the stack lets managers on different threads push onto the same request
            // without corrupting it.
            lock (m_stkReqMan)
                m_stkReqMan.Push(nManType);
        }

        /// <summary>
        /// Takes the last requestor off the stack; -1 when the stack is empty.
        /// </summary>
        public int PopRequestor(ref MAN_TYPE nManType)
        {
            lock (m_stkReqMan)
            {
                // When the stack is empty, nManType keeps whatever value the caller passed in, so
                // the caller must check for -1 before using it.
                if (m_stkReqMan.Count == 0)
                    return -1;
                nManType = m_stkReqMan.Pop();
                return 0;
            }
        }

        /// <summary>
        /// The last requestor without taking it off; NONE when the stack is empty.
        /// </summary>
        public MAN_TYPE PeekLastManType()
        {
            lock (m_stkReqMan)
                return m_stkReqMan.Count == 0 ? MAN_TYPE.NONE : m_stkReqMan.Peek();
        }

        /// <summary>
        /// Copy with its own data list and requestor stack; the data objects are shared.
        /// </summary>
        public RequestObj Copy()
        {
            // MemberwiseClone leaves the copy pointing at this object's list and stack, so both
            // are replaced below; the scalar fields and codes are copied by value.
            RequestObj obj = (RequestObj)this.MemberwiseClone();
            obj.m_lstData = new List<BaseObj>(m_lstData);
            // The source stack is locked while it is read, so a concurrent push or pop cannot
            // change it partway through the rebuild.
            lock (m_stkReqMan)
                obj.m_stkReqMan = new Stack<MAN_TYPE>(m_stkReqMan.Reverse());
            return obj;
        }
    }

    /// <summary>
    /// An event raised by a manager for the others.
    /// </summary>
    [Serializable]
    public class EventObj
    {
        public EVENT_TYPE m_nCommand;
        public SUB_EVENT_TYPE m_nSubCommand;
        public Guid m_Uuid = Guid.Empty;
        public Guid m_ParentUuid = Guid.Empty;
        public int m_nParam;
        public int m_nParam2;
        public RES_CODE m_nResCode = RES_CODE.RES_SUCCESS;
        public uint m_nSessID;
        /// <summary>
        /// Stamped in UTC when the object is built; Copy keeps this original stamp rather than
        /// taking a new one.
        /// </summary>
        public DateTime m_tEvent = DateTime.UtcNow;
        /// <summary>
        /// When the device saw the event, in seconds since 1970 (UTC).
        /// </summary>
        public long m_tDeviceEvent;
        public List<BaseObj> m_lstData = new List<BaseObj>();

        public EventObj()
        {
        }

        public EventObj(EVENT_TYPE nCommand)
        {
            m_nCommand = nCommand;
        }

        public EventObj(EVENT_TYPE nCommand, SUB_EVENT_TYPE nSubCommand)
        {
            m_nCommand = nCommand;
            m_nSubCommand = nSubCommand;
        }

        /// <summary>
        /// Copy with its own data list; the data objects are shared.
        /// </summary>
        public EventObj Copy()
        {
            EventObj obj = (EventObj)this.MemberwiseClone();
            // The new list holds the same BaseObj references, so changing an item through the copy
            // also changes it in the original.
            obj.m_lstData = new List<BaseObj>(m_lstData);
            return obj;
        }
    }

    /// <summary>
    /// One encoded frame of a stream; m_nTimeStamp is in milliseconds.
    /// </summary>
    [Serializable]
    public class BaseFrame
    {
        /// <summary>
        /// Set only by the subclass constructors, so a plain BaseFrame reports NONE through
        /// nMediaType.
        /// </summary>
        protected MEDIA_TYPE m_nMediaType = MEDIA_TYPE.NONE;
        public byte[] m_btFrame;
        public CODEC_TYPE m_nCodecType;
        public uint m_nSequence;
        public uint m_nTimeStamp;
        /// <summary>
        /// Each frame gets its own SYSTEM_TIME, with every field zero until a sender fills it in.
        /// </summary>
        public SYSTEM_TIME m_tRecTime = new SYSTEM_TIME();

        public MEDIA_TYPE nMediaType
        {
            get { return m_nMediaType; }
        }
    }

    [Serializable]
    public class VideoFrame : BaseFrame
    {
        public FRAME_TYPE m_nFrameType;
        public int m_nWidth;
        public int m_nHeight;
        public byte m_nFrameRate;
        public int m_nIGroupCount;
        public int m_nPGroupCount;
        public bool m_bATCEnable;
        public byte m_MediaError;

        public VideoFrame()
        {
            m_nMediaType = MEDIA_TYPE.VIDEO;
        }
    }

    [Serializable]
    public class MetaFrame : BaseFrame
    {
        public METADATA_TYPE m_nMetaType;

        public MetaFrame()
        {
            m_nMediaType = MEDIA_TYPE.METADATA;
        }
    }

    [Serializable]
    public class AudioFrame : BaseFrame
    {
        public int m_nChannel = 1;
        /// <summary>
        /// The defaults describe mono, 8000 Hz, 16-bit audio until a sender overwrites them.
        /// </summary>
        public int m_nSampling = 8000;
        public int m_nBits = 16;

        public AudioFrame()
        {
            m_nMediaType = MEDIA_TYPE.AUDIO;
        }
    }

    /// <summary>
    /// Metadata that goes with a stream's frames.
    /// </summary>
    [Serializable]
    public class MetaInfo
    {
        public byte[] m_btMetaData;
        public uint m_nTimeStamp;
    }

    /// <summary>
    /// Frames of one stream (m_nMediaID) of one unit, on their way to the session that asked.
    /// </summary>
    [Serializable]
    public class MediaObj
    {
        public Guid m_Uuid = Guid.Empty;
        public uint m_nSessID;
        public uint m_nMediaID;
        public STREAM_TYPE m_nStreamType;
        public uint m_nMediaControlID;
        public CAMERA_VIEW_MODE m_nViewMode;
        /// <summary>
        /// Null until a stream has metadata, so a reader must check it before use.
        /// </summary>
        public MetaInfo m_MetaInfo = null;
        public ushort m_nMulticastPort;
        public string m_strMulticastIP = "";
        public string m_strName = "";
        public List<BaseFrame> m_lstFrame = new List<BaseFrame>();
    }
}
