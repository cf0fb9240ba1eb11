/*
 * Command that controls an open media stream: profile and media id, the control action, speed,
 * start time, stream type, control and track ids and record type. Most fields are serialized under
 * the JSON names in their attributes; the callback and the two user-defined fields carry no such
 * attributes.
 */
using System;

using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class MediaCtrl : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Profile")]
        public uint m_nProfile;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MediaID")]
        public uint m_nMediaID;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Control")]
        public MEDIA_CONTROL m_nControl;
       
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Speed")]
        public int m_nSpeed;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
        public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StreamType")]
        public STREAM_TYPE m_nStreamType;

        
        /// <summary>
        /// Callback delegate that travels with the command object; it starts null and has no
        /// MessageDistributor or JsonProperty attribute.
        /// </summary>
        public IManager.DeleOnMedia D_OnMedia = null;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MediaControlID")]
        public int m_nMediaControlID;

        /// <summary>
        /// Starts at -1, unlike the other numeric fields, which start at 0.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TrackID")]
        public int m_nTrackID = -1;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("RecType")]
        public uint m_nRecType;
        
        /// <summary>
        /// The two user-defined fields have no JSON attributes and default to 0.
        /// </summary>
        public uint m_nUserDefinedEventType;
        
        public uint m_nUserDefinedRecPeriod;
    }
}
