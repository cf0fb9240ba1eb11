using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CommonLib.Json;

namespace CommonLib.Control
{
    /// <summary>
    /// Where the management server that takes this gateway is reached, and its site.
    /// </summary>
    [Serializable]
    public class SmAssignInfo : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("Address")]
        public string m_strAddress = "";

        [MessageDistributor(MessageType.Command), JsonProperty("Port")]
        public int m_nPort;

        [MessageDistributor(MessageType.Command), JsonProperty("SiteGuid")]
        public Guid m_nSiteGuid = Guid.Empty;
    }

    /// <summary>
    /// A file that travels as the packet's extension; m_strFileName is where it lies here.
    /// </summary>
    [Serializable]
    public class CfgExport : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("FileName")]
        public string FileName = "";

        [MessageDistributor(MessageType.Command), JsonProperty("FileSize")]
        public uint m_nFileSize;

        public string m_strFileName = "";
    }

    [Serializable]
    public class CfgImport : CfgExport
    {
    }

    [Serializable]
    public class SwUpgrade : CfgExport
    {
        /// <summary>
        /// False when the file was sent before and only the upgrade is asked for.
        /// </summary>
        [MessageDistributor(MessageType.Command), JsonProperty("IsSendFile")]
        public bool m_bIsSendFile;
    }

    [Serializable]
    public class Thumbnail : BaseCommand
    {
        public byte[] m_btImage;
    }

    /// <summary>
    /// Media server configuration, carried as the packet's extension.
    /// </summary>
    [Serializable]
    public class MediaServerConfig : BaseCommand
    {
        public byte[] m_btMsBinaryData;
    }

    /// <summary>
    /// Type 0 only keeps the link; other types are passed on.
    /// </summary>
    [Serializable]
    public class HeartBeat : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("HeartbeatType")]
        public int m_nHeartbeatType;
    }

    /// <summary>
    /// The control sessions a bookmark event goes to.
    /// </summary>
    [Serializable]
    public class BookmarkEvtSession : BaseCommand
    {
        public List<uint> m_lstSessID = new List<uint>();
    }
}
