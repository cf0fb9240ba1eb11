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
        public CHANNEL_TYPE m_nChannelType = CHANNEL_TYPE.NONE;
    }

    /// <summary>
    /// Asks for the configuration to be set back to its initial state.
    /// </summary>
    [Serializable]
    public class CfgInitilize : BaseCommand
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

        public CHANNEL_TYPE m_nChannelType = CHANNEL_TYPE.NONE;

        [MessageDistributor(MessageType.Command), JsonProperty("Progress")]
        public int m_nProgress;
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
        public enum MSCommand : uint
        {
            GET_SYSTEM_SETTING = 5,
        }

        public enum MSSubCommand : uint
        {
            MEDIA_GET_SYSTEM_CONFIGURATION = 30,
        }

        [MessageDistributor(MessageType.Command), JsonProperty("MsCommand")]
        public uint m_nMsCommand;

        [MessageDistributor(MessageType.Command), JsonProperty("MsSubCommand")]
        public uint m_nMsSubCommand;

        [MessageDistributor(MessageType.Command), JsonProperty("XmlData")]
        public string m_strXmlData = "";

        public byte[] m_btMsBinaryData;

        public MediaServerConfig()
        {
            m_nDataType = DATA_TYPE.CTRL_MS_CONFIG;
        }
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

    /// <summary>
    /// DDNS registration of the gateway (m_nActivate 1 turns it on) and its result (m_nStatus,
    /// an HTTP status).
    /// </summary>
    [Serializable]
    public class DdnsRegister : BaseCommand
    {
        public int m_nStatus;
        public string m_strDdnsID = "";
        public string m_strAddress = "";
        public ushort m_nPort;
        public uint m_nActivate;
    }

    [Serializable]
    public class DdnsTest : BaseCommand
    {
        public bool m_bStatus;
        public string m_strDdnsID = "";
        public string m_strAddress = "";
        public uint m_nPort;
    }

    /// <summary>
    /// The sessions that take the analytics metadata of one stream.
    /// </summary>
    [Serializable]
    public class VAMMetaInfo : BaseCommand
    {
        public uint m_nMediaID;
        public List<uint> m_lstSessID = new List<uint>();
    }

    /// <summary>
    /// Time of the frame analytics metadata goes with.
    /// </summary>
    [Serializable]
    public class VAMMetaSync : BaseCommand
    {
        public uint m_nMediaID;
        public DateTime m_tRecTime;
        public uint m_nTimeStamp;
    }

    /// <summary>
    /// The camera and profile an RTSP client asks for.
    /// </summary>
    [Serializable]
    public class RtspInfo : BaseCommand
    {
        public Guid cameraUuid = Guid.Empty;
        public uint videoUID;
    }
}
