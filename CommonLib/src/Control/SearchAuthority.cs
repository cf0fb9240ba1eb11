/*
 * Authority search command with a stream type, a second connection id and a MultiPasswordInfo
 * object that keeps extra passwords in a list behind a settable property.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class SearchAuthority : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StreamType")]
        public STREAM_TYPE m_nStreamType;
        
        /// <summary>
        /// No JSON attribute on this field, so Json.NET writes it under its field name.
        /// </summary>
        public uint m_nCnxID2;

        /// <summary>
        /// No JsonProperty here, so the object is written under the field name m_MultiPasswordInfo.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public MultiPasswordInfo m_MultiPasswordInfo = new MultiPasswordInfo();
    }

    /// <summary>
    /// for New Authority
    /// </summary>
    [Serializable]
    public class MultiPasswordInfo : BaseCommand
    {
        private List<string> m_lstAdditionalPassword = new List<string>();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public List<string> AdditionalPasswordList
        {
            get { return m_lstAdditionalPassword; }
            // The setter replaces the whole list; if null is assigned, the getter returns null
            // afterwards.
            set { m_lstAdditionalPassword = value; }
        }
    }
}
