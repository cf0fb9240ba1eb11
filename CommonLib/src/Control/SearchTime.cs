/*
 * Recording time search: filters by stream type, record type, IV event type, a start and end time,
 * a camera list and a track id, and carries a 31-byte calendar array and a list of records, each
 * naming its camera, record and event types, time range and track.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class SearchTime: BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StreamType")]
        public STREAM_TYPE m_nStreamType;

        /// <summary>
        /// RECORD_TYPE values are combined with | (as in BackupSchedule), so this field can hold
        /// several record types at once.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("RecType")]
        public RECORD_TYPE m_nRecType;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("IVEventType")]
        public IV_EVENT_TYPE m_nIVEvtType;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
        public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EndTime")]
        public SYSTEM_TIME m_tEnd = new SYSTEM_TIME();
        
        /// <summary>
        /// Empty by default; cameras are listed by Guid.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("CamUuidList")]
        public List<Guid> m_lstCamUuid = new List<Guid>();

        /// <summary>
        /// -1 unless set, as in Record below.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TrackID")]
        public int m_nTrackID = -1;

        /// <summary>
        /// Allocated at 31 bytes; Json.NET writes a byte[] as a base64 string, not as an array of
        /// numbers.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Calendar")]
        public byte[] m_aCalendar = new byte[31];

        /// <summary>
        /// Empty by default; each entry carries its own camera id, so records for several cameras
        /// can share one list.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("RecDataList")]
        public List<Record> m_lstRecData = new List<Record>();

        /// <summary>
        /// One record: camera, record type, IV event type, time range and track.
        /// </summary>
        [Serializable]
        public class Record
        {
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("CamUuid")]
            public Guid m_CamUuid;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("RecType")]
            public RECORD_TYPE m_nRecType;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("IVEventType")]
            public IV_EVENT_TYPE m_nIVEvtType;

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
            public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EndTime")]
            public SYSTEM_TIME m_tEnd = new SYSTEM_TIME();

            /// <summary>
            /// -1 unless set, like the search-level track id.
            /// </summary>
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("TrackID")]
            public int m_nTrackID = -1;
        }
    }
}
