/*
 * Command for two-way audio (talk): a control action defaulting to TALK_STOP, a codec, a
 * parameter, raw frame bytes and a list of targets. AddTalkEntry builds a TalkEntry from a camera
 * id, profile and media id and appends it, so one command can name several cameras.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class MediaTalkCtrl: BaseCommand
    {
        /// <summary>
        /// Defaults to TALK_STOP, so an untouched command carries that action.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Control")]
        public MEDIA_CONTROL m_nControl = MEDIA_CONTROL.TALK_STOP;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("CodecType")]
        public CODEC_TYPE m_nCodec;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Parameter")]
        public uint m_nParam;
        
        /// <summary>
        /// Raw audio bytes; no JSON attribute, and null until set.
        /// </summary>
        public byte[] m_btFrameData;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EntryList")]
        public List<TalkEntry> m_lstEntry = new List<TalkEntry>();

        public MediaTalkCtrl()
        {
        }

        /// <summary>
        /// Short overload: stores Guid.Empty as the parent id. Entries are appended as given, and
        /// duplicates are kept.
        /// </summary>
        public void AddTalkEntry(Guid cam_uuid, uint nProfile, uint nMediaID)
        {
            TalkEntry c = new TalkEntry(cam_uuid, nProfile, nMediaID, Guid.Empty);
            m_lstEntry.Add(c);
        }

        /// <summary>
        /// Same as above but records device_uuid as the entry's parent id.
        /// </summary>
        public void AddTalkEntry(Guid cam_uuid, uint nProfile, uint nMediaID, Guid device_uuid)
        {
            TalkEntry c = new TalkEntry(cam_uuid, nProfile, nMediaID, device_uuid);
            m_lstEntry.Add(c);
        }

        /// <summary>
        /// One talk target: camera id, parent device id, profile and media id.
        /// </summary>
        public class TalkEntry
        {
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Profile")]
            public uint m_nProfile;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MediaID")]
            public uint m_nMediaID;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Uuid")]
            public Guid m_Uuid;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ParentUuid")]
            public Guid m_ParentUuid;

            /// <summary>
            /// cam_uuid lands in m_Uuid and device_uuid in m_ParentUuid; through the short
            /// AddTalkEntry overload the parent is Guid.Empty.
            /// </summary>
            public TalkEntry(Guid cam_uuid, uint nProfile, uint nMediaID, Guid device_uuid)
            {
                m_Uuid = cam_uuid;
                m_nProfile = nProfile;
                m_nMediaID = nMediaID;
                m_ParentUuid = device_uuid;
            }
        }
    }
}
