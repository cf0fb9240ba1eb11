using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonLib
{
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
    }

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
        public const int ERR_NOTCONNECT = -2;
        public const int ERR_INVALID_SESSID = -3;
        public const int ERR_STREAM_TYPE = -4;
    }

    /// <summary>
    /// Result codes of service-level replies.
    /// </summary>
    public static class ResCode
    {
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
        public RES_CODE m_nResCode = RES_CODE.RES_SUCCESS;
        public MAN_TYPE m_DestMan = MAN_TYPE.NONE;
        public int m_nScreenID;
        public List<BaseObj> m_lstData = new List<BaseObj>();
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
            RequestObj obj = (RequestObj)this.MemberwiseClone();
            obj.m_lstData = new List<BaseObj>(m_lstData);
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
        public DateTime m_tEvent = DateTime.UtcNow;
        public DateTime m_tDeviceEvent;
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
        protected MEDIA_TYPE m_nMediaType = MEDIA_TYPE.NONE;
        public byte[] m_btFrame;
        public CODEC_TYPE m_nCodecType;
        public uint m_nSequence;
        public uint m_nTimeStamp;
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
    public class AudioFrame : BaseFrame
    {
        public int m_nChannel = 1;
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
        public MetaInfo m_MetaInfo = null;
        public ushort m_nMulticastPort;
        public string m_strMulticastIP = "";
        public string m_strName = "";
        public List<BaseFrame> m_lstFrame = new List<BaseFrame>();
    }
}
