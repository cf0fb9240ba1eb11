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
    /// A channel (camera ...): it owns entities, listed by uuid with their type.
    /// </summary>
    [Serializable]
    public class BaseChannel : BaseUnit
    {
        public CHANNEL_SUB_TYPE ChannelSubType = CHANNEL_SUB_TYPE.NONE;

        public Dictionary<Guid, ENTITY_TYPE> m_lstEntity = new Dictionary<Guid, ENTITY_TYPE>();

        public BaseChannel(Guid uuid, Guid parent_uuid, CHANNEL_TYPE nChannelType)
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
        public NetworkInfo NetInfo = new NetworkInfo();

        public TimeZoneInfo2 m_TimeZone = null;

        public BaseComponent(Guid uuid, Guid parent_uuid, CHANNEL_TYPE nChannelType)
            : base(uuid, parent_uuid, nChannelType)
        {
            m_nDataType = DATA_TYPE.COMPONENT;
        }
    }

    [Serializable]
    public class Camera : BaseChannel
    {
        /// <summary>
        /// Stream number the camera uses for each profile slot.
        /// </summary>
        private ushort[] m_arrVideoProfile = new ushort[(int)PROFILE_TYPE.EVENT_SUB + 1];

        public MEDIA_PROTOCOL_TYPE m_nPtclType = MEDIA_PROTOCOL_TYPE.TCP;
        public bool m_bVideoOn = true;
        public bool m_bAudioOn = false;
        public bool m_bCovert = false;
        public float m_fAngle = 0;
        public uint m_nInstType = 0;
        public string m_strShortCut = "";
        public uint m_nLensType = 0;
        public uint m_nPtzCap = 0;
        public NetworkInfo NetInfo = new NetworkInfo();
        public string SetupURI = "";
        public List<MaskRect> m_ltMask = new List<MaskRect>();

        public Camera(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CHANNEL_TYPE.CAMERA)
        {
        }

        public override string TypeName
        {
            get { return "Camera"; }
        }

        public ushort GetVideoProfile(PROFILE_TYPE nType)
        {
            return m_arrVideoProfile[(int)nType];
        }

        public void SetVideoProfile(PROFILE_TYPE nType, ushort nProfile)
        {
            m_arrVideoProfile[(int)nType] = nProfile;
        }
    }

    [Serializable]
    public class Recorder : BaseComponent
    {
        public RECORDER_TYPE RecorderType;

        public Recorder(Guid uuid, Guid parent_uuid, RECORDER_TYPE nType)
            : base(uuid, parent_uuid, CHANNEL_TYPE.RECORDER)
        {
            RecorderType = nType;
        }
    }

    [Serializable]
    public class MediaGateway : BaseComponent
    {
        public MediaGateway(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CHANNEL_TYPE.MEDIA_GATEWAY)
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

        public ManagementServer(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CHANNEL_TYPE.MANAGEMENT_SERVER)
        {
        }
    }
}
