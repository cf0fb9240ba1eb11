/*
 * Request to open or fetch a media stream: profile type and number, media id, stream and metadata
 * type, pause flag, multicast ports and address, protocol (TCP by default), transcoder profile,
 * track id and a list of time ranges. Attributed fields go out under their JSON names; the
 * password, file name, screen and tile ids, encryption flag and callback carry no such attribute.
 * Copy makes a shallow clone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class MediaReq : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ProfileType")]
        public PROFILE_TYPE m_nProfileType;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Profile")]
        public uint m_nProfile;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MediaID")]
        public uint m_nMediaID;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StreamType")]
        public STREAM_TYPE m_nStreamType;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Pause")]
        public bool m_bPause = false;

        /// <summary>
        /// The video and audio multicast ports both default to 0 and the address to an empty
        /// string.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastVideoPort")]
        public UInt16 m_nMulticastPort = 0;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastAudioPort")]
        public UInt16 m_nMulticastPort2 = 0;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MultiBackupCount")]
        public uint m_nMultiBackupCount;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MetadataType")]
        public METADATA_TYPE m_nMetadataType;

        /// <summary>
        /// Start/end ranges held as TimeInfo items; the list starts empty, not null.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TimeList")]
        public List<TimeInfo> m_lstTime = new List<TimeInfo>();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TranscoderProfile")]
        public TRANSCODER_PROFILE_TYPE m_nTranscoderProfile;

        /// <summary>
        /// Starts at -1 unless the sender sets a track.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TrackID")]
        public int m_nTrackID = -1;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("AgentMID")]
        public uint m_nAgentMID;

        /// <summary>
        /// Defaults to TCP, so a request that never sets this asks for TCP.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ProtocolType")]
        public MEDIA_PROTOCOL_TYPE m_nPtclType = MEDIA_PROTOCOL_TYPE.TCP;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastIP")]
        public string m_strMulticastIP = "";
        
        /// <summary>
        /// These fields have no JSON attributes, so Json.NET serializes them under their field
        /// names.
        /// </summary>
        public string m_strPassword = "";
        
        public string m_strFileName = "";
        
        public uint m_nScreenID;
        
        public uint m_nTileID;
        
        public bool m_bEncrypted;

        public IManager.DeleOnMedia D_OnMedia = null;

        public MediaReq()
        {
        }

        /// <summary>
        /// MemberwiseClone copies each field as is: value fields become independent, but m_lstTime,
        /// its TimeInfo items and D_OnMedia are shared, so adding a range through the copy also
        /// changes the original's list.
        /// </summary>
        public MediaReq Copy()
        {
            return (MediaReq)this.MemberwiseClone();
        }

        /// <summary>
        /// One time range; each end starts as a new SYSTEM_TIME.
        /// </summary>
        [Serializable]
        public class TimeInfo
        {
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
            public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EndTime")]
            public SYSTEM_TIME m_tEnd = new SYSTEM_TIME();
        }
    }
}
