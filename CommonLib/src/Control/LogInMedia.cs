/*
 * Login command for a media session: the stream and client type, the parent and own session ids,
 * the SSL switch and port, the credentials and the host name, each serialized under the JSON name
 * in its attribute.
 */
using System;
using Newtonsoft.Json;


namespace CommonLib.Control
{
    [Serializable]
    public class LogInMedia : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SessionType")]
        public STREAM_TYPE m_nSessType;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ClientType")]
        public MODEL_TYPE m_nClientType;

        /// <summary>
        /// Both session ids are uint and start at 0 unless the sender sets them.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ParentSessionID")]
        public uint m_nParentSessID;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SessionID")]
        public uint m_nSessID;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("UseSSL")]
        public bool m_bUseSSL = false;

        /// <summary>
        /// The SSL flag defaults to false and the port to 0, so an untouched login serializes
        /// UseSSL false and SSLPort 0.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SSLPort")]
        public ushort m_nSSLPort = 0;
        
        /// <summary>
        /// ID, password and host name start as empty strings, not null.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ID")]
        public string m_strID = "";
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Password")]
        public string m_strPassword = "";
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("HostName")]
        public string m_strHostName = "";
    }
}
