using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CommonLib.Json;

namespace CommonLib.Control
{
    /// <summary>
    /// Talk to a camera: which camera, and which prepared talk file (by index) is played.
    /// </summary>
    [Serializable]
    public class TalkInfo : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("CameraUuid")]
        public Guid m_CameraUuid = Guid.Empty;

        [MessageDistributor(MessageType.Command), JsonProperty("Index")]
        public int m_nIndex;
    }

    /// <summary>
    /// The licence keys a gateway holds, one KeyInfo a feature.
    /// </summary>
    [Serializable]
    public class License : BaseCommand
    {
        [Serializable]
        public class KeyInfo
        {
            [MessageDistributor(MessageType.Command)]
            public string strProductName = "";
            [MessageDistributor(MessageType.Command)]
            public string strLicenseID = "";
            [MessageDistributor(MessageType.Command)]
            public bool bActivation;
            [MessageDistributor(MessageType.Command)]
            public string strSeverName = "";
        }

        [MessageDistributor(MessageType.Command), JsonProperty("KeyInfo")]
        public List<KeyInfo> lstKeyInfo = new List<KeyInfo>();
    }
}

namespace CommonLib.Control
{
    /// <summary>
    /// Search for devices on the network, waiting m_nScanWaitTime seconds for answers.
    /// </summary>
    [Serializable]
    public class DeviceIpScan : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("ScanWaitTime")]
        public uint m_nScanWaitTime;
    }

    /// <summary>
    /// New network settings for a device found by a scan.
    /// </summary>
    [Serializable]
    public class DeviceIpInstall : BaseCommand
    {
        [MessageDistributor(MessageType.Command), JsonProperty("VendorName")]
        public string m_strVendorName = "";
        [MessageDistributor(MessageType.Command), JsonProperty("ModelName")]
        public string m_strModelName = "";
        [MessageDistributor(MessageType.Command), JsonProperty("DeviceName")]
        public string m_strDeviceName = "";
        [MessageDistributor(MessageType.Command), JsonProperty("MacAddress")]
        public string m_strMacAddress = "";
        [MessageDistributor(MessageType.Command), JsonProperty("IPAddress")]
        public string m_strIPAddress = "";
        [MessageDistributor(MessageType.Command), JsonProperty("SubnetMask")]
        public string m_strSubnetMask = "";
        [MessageDistributor(MessageType.Command), JsonProperty("Gateway")]
        public string m_strGateway = "";
        [MessageDistributor(MessageType.Command), JsonProperty("Port")]
        public ushort m_nPort;
        [MessageDistributor(MessageType.Command), JsonProperty("HttpPort")]
        public ushort m_nHttpPort;
        [MessageDistributor(MessageType.Command), JsonProperty("Password")]
        public string m_strPassword = "";
    }
}

namespace CommonLib.Control
{
    /// <summary>
    /// An RTSP client's digest answer, to be checked against the users' credentials.
    /// </summary>
    [Serializable]
    public class RtspAuthority : BaseCommand
    {
        public string command = "";
        public string nonce = "";
        public string uri = "";
        public string realm = "";
        public string username = "";
        public string response = "";
    }
}
