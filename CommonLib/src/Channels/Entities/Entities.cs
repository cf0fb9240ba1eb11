/*
 * Defines the kinds of entity a channel can hold and a class for each kind. Each concrete
 * constructor passes a fixed ENTITY_TYPE up to BaseEntity. BaseEntity stores that type and marks
 * the object's data type as ENTITY. The type is set only at construction and is read back through
 * Type.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Channels.Entities
{
    public enum ENTITY_TYPE : uint
    {
        NONE = 0,
        VIDEO_ENCODE,
        PLAYBACK_VIDEO,
        TALK_RECV,
        /// <summary>
        /// ET_TALK and TALK take the value of TALK_RECV (3), so all three compare equal.
        /// </summary>
        ET_TALK = TALK_RECV,
        TALK = TALK_RECV,
        /// <summary>
        /// LiveVideo and PlaybackVideo equal VIDEO_ENCODE (1) and PLAYBACK_VIDEO (2); they add no
        /// new kinds.
        /// </summary>
        LiveVideo = VIDEO_ENCODE,
        PlaybackVideo = PLAYBACK_VIDEO,
    }

    /// <summary>
    /// A function of a channel (live video, playback, talk ...), kept under the channel's uuid.
    /// </summary>
    [Serializable]
    public class BaseEntity : BaseObj
    {
        protected ENTITY_TYPE m_nType;

        public ENTITY_CAPABILITY Capability;

        public ENTITY_STATUS Status;

        public Dictionary<string, string> m_lstTempParam = new Dictionary<string, string>();

        public BaseEntity(Guid uuid, Guid parent_uuid, ENTITY_TYPE nType)
            : base(uuid, parent_uuid)
        {
            // This assignment runs after the base constructor, so it replaces any data type
            // BaseObj set.
            m_nDataType = DATA_TYPE.ENTITY;
            m_nType = nType;
        }

        public ENTITY_TYPE Type
        {
            // The type has no setter, so each subclass fixes it once through its constructor.
            get { return m_nType; }
        }
    }

    [Serializable]
    public class BaseVideoEntity : BaseEntity
    {
        public uint m_nVideoCodecCap;
        public uint m_nAudioCodecCap;

        public BaseVideoEntity(Guid uuid, Guid parent_uuid, ENTITY_TYPE nType)
            : base(uuid, parent_uuid, nType)
        {
        }
    }

    [Serializable]
    public class PlaybackVideoEntity : BaseVideoEntity
    {
        public uint m_nPlayCap;
        public uint m_nSpeedCap;
        public uint m_nSlowSpeedCap;

        public PlaybackVideoEntity(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, ENTITY_TYPE.PLAYBACK_VIDEO)
        {
        }
    }

    [Serializable]
    public class TalkEntity : BaseEntity
    {
        public CODEC_TYPE m_nCodec;
        public int m_nSampleRate;
        public short m_nBitsPerSample;
        public short m_nChannel;
        public int m_nFrameSize;

        /// <summary>
        /// A talk entity is created as TALK_RECV, so Type also equals TALK and ET_TALK.
        /// </summary>
        public TalkEntity(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, ENTITY_TYPE.TALK_RECV)
        {
        }
    }
}

namespace CommonLib.Channels.Entities
{
    /// <summary>
    /// The live video a channel gives.
    /// </summary>
    [Serializable]
    public class LiveVideoEntity : BaseVideoEntity
    {
        public LiveVideoEntity(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, ENTITY_TYPE.VIDEO_ENCODE)
        {
        }
    }
}
