using System;
using System.Collections.Generic;
using CommonLib.Channels.Entities;
using CommonLib.Control;

namespace CommonLib.Channels
{
    public enum CHANNEL_SUB_TYPE : uint
    {
        NONE = 0,
    }

    public enum CAMERA_INSTALL_TYPE : uint
    {
        NONE = 0,
    }

    public enum PTZ_INSTALL_TYPE : uint
    {
        NONE = 0,
    }

    /// <summary>
    /// A channel (camera ...): a component that is also a channel of its device.
    /// </summary>
    [Serializable]
    public class BaseChannel : BaseComponent
    {
        public CHANNEL_SUB_TYPE ChannelSubType = CHANNEL_SUB_TYPE.NONE;

        public BaseChannel(Guid uuid, Guid parent_uuid, CommonLib.CHANNEL_TYPE nChannelType)
            : base(uuid, parent_uuid, nChannelType)
        {
            m_nDataType = DATA_TYPE.CHANNEL;
        }
    }

    /// <summary>
    /// A component (recorder, gateway, management server) reached at the addresses of NetInfo.
    /// </summary>
    [Serializable]
    public class BaseComponent : BaseUnit
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public NetworkInfo NetInfo = new NetworkInfo();

        /// <summary>
        /// The system (federation member) the component belongs to.
        /// </summary>
        public Guid SystemUuid = DEF_VALUE.LOCAL_SYSTEM_GUID;

        /// <summary>
        /// The unit's time zone; UTC until the device tells its own.
        /// </summary>
        public TimeZoneInfo2 m_TimeZone = new TimeZoneInfo2(TimeZoneInfo.Utc);

        public BaseComponent(Guid uuid, Guid parent_uuid, CommonLib.CHANNEL_TYPE nChannelType)
            : base(uuid, parent_uuid, nChannelType)
        {
            m_nDataType = DATA_TYPE.COMPONENT;
        }
    }

    [Serializable]
    public class Camera : BaseChannel
    {
        /// <summary>
        /// Stream number the camera uses for each profile slot that has one.
        /// </summary>
        public Dictionary<PROFILE_TYPE, ushort> m_lstProfile = new Dictionary<PROFILE_TYPE, ushort>();

        public MEDIA_PROTOCOL_TYPE m_nPtclType = MEDIA_PROTOCOL_TYPE.UNKNOWN;
        public bool m_bVideoOn = true;
        public bool m_bAudioOn = false;
        public bool m_bCovert = false;
        public float m_fAngle = 0;
        public uint m_nInstType = 0;
        public string m_strShortCut = "";
        public uint m_nLensType = 0;
        public uint m_nPtzCap = 0;
        public string SetupURI = "";
        public List<MaskRect> m_ltMask = new List<MaskRect>();

        public Camera(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.CAMERA)
        {
        }

        public override string TypeName
        {
            get { return "Camera"; }
        }

        /// <summary>
        /// 0 when the slot has no stream.
        /// </summary>
        public ushort GetVideoProfile(PROFILE_TYPE nType)
        {
            ushort nProfile;
            return m_lstProfile.TryGetValue(nType, out nProfile) ? nProfile : (ushort)0;
        }

        public void SetVideoProfile(PROFILE_TYPE nType, ushort nProfile)
        {
            m_lstProfile[nType] = nProfile;
        }
    }

    [Serializable]
    public class Recorder : BaseComponent
    {
        public RECORDER_TYPE RecorderType;

        public RECORDER_SUBTYPE RecorderSubType = RECORDER_SUBTYPE.NONE;

        public string m_Vendor = "";

        /// <summary>
        /// False when the recorder's channels may not be set up from the tool.
        /// </summary>
        public bool Configurable = true;

        /// <summary>
        /// The recorder's capability bits as a number (media server capabilities included).
        /// </summary>
        public new long Capability
        {
            get { return (long)base.Capability; }
            set { base.Capability = (ENTITY_CAPABILITY)value; }
        }

        /// <summary>
        /// Copy with its own temp parameters and network info.
        /// </summary>
        public Recorder(Recorder recorder)
            : this(recorder.Uuid, recorder.ParentUuid, recorder.RecorderType)
        {
            Name = recorder.Name;
            Name2 = recorder.Name2;
            Description = recorder.Description;
            base.Capability = (ENTITY_CAPABILITY)recorder.Capability;
            Status = recorder.Status;
            Disable = recorder.Disable;
            m_lstTempParam = new Dictionary<string, string>(recorder.m_lstTempParam);
            NetInfo = recorder.NetInfo.Copy();
            m_TimeZone = recorder.m_TimeZone;
        }

        public Recorder(Guid uuid, Guid parent_uuid, RECORDER_TYPE nType)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.RECORDER)
        {
            RecorderType = nType;
        }
    }

    [Serializable]
    public class MediaGateway : BaseComponent
    {
        public bool m_bUseTranscoder = false;
        public bool m_bTranscoderLicense = false;
        public int m_nMaxCpuUsage = 80;
        public int m_nMaxMemoryUsage = 80;

        public MediaGateway(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.MEDIA_GATEWAY)
        {
        }
    }

    [Serializable]
    public class ManagementServer : BaseComponent
    {
        /// <summary>
        /// Certificate (PFX) the gateway's TLS ports use when NetInfo.m_bUseSSL is set.
        /// </summary>
        public string m_strCertFileName = "";

        /// <summary>
        /// Seconds within which a repeat of the same event on the same channel is dropped.
        /// </summary>
        public uint m_nEventDiscardDuration = 3;

        public ManagementServer(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.MANAGEMENT_SERVER)
        {
        }
    }

    /// <summary>
    /// An alarm input (sensor) channel.
    /// </summary>
    [Serializable]
    public class Sensor : BaseChannel
    {
        public Sensor(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.SENSOR)
        {
        }
    }

    /// <summary>
    /// The unit kinds as some callers spell them.
    /// </summary>
    public static class CHANNEL_BASE_TYPE
    {
        public const CommonLib.CHANNEL_TYPE CAM_EX = CommonLib.CHANNEL_TYPE.CAMERA;
        public const CommonLib.CHANNEL_TYPE RECORDER = CommonLib.CHANNEL_TYPE.RECORDER;
    }
}
