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
    }

    public enum CHANNEL_TYPE : uint
    {
        NONE = 0,
        CAMERA = 0x2001,
        RECORDER = 0x1001,
        MEDIA_GATEWAY = 0x1002,
        MANAGEMENT_SERVER = 0x1003,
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
    }

    public enum LOG_TYPE : int
    {
        NONE = 0,
        ERROR,
        WARNING,
        INFO,
        DEBUG,
    }

    public enum MODEL_TYPE : uint
    {
        MODEL_GENERAL = 0,
        CM,
        MP,
    }

    public enum STREAM_TYPE : uint
    {
        LIVE = 0,
        PLAYBACK,
        BACKUP,
    }

    public enum SERVICE_STATUS : uint
    {
        STOPPED = 0,
        STARTED,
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
    }

    /// <summary>
    /// Commands carried by a RequestObj.
    /// </summary>
    public enum REQ_TYPE : uint
    {
        NONE = 0,
    }

    /// <summary>
    /// Events carried by an EventObj.
    /// </summary>
    public enum EVENT_TYPE : uint
    {
        NONE = 0,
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
        CODEC_TYPE_INVALID = 0xFFFF,
        CODEC_H264 = H264,
        CODEC_TYPE_H264 = H264,
        CODEC_H265 = H265,
        CODEC_TYPE_H265 = H265,
        CODEC_JPEG = MJPEG,
        CODEC_TYPE_MJPEG = MJPEG,
        CODEC_ULAW_PCM = G711_ULAW,
        CODEC_TYPE_ULAW = G711_ULAW,
        CODEC_ALAW_PCM = G711_ALAW,
        CODEC_TYPE_ALAW = G711_ALAW,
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
        MULTICAST,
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
    }
}
