/*
 * Command carrying the multicast address and two ports for a given profile and media id.
 */
using System;

using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class MulticastInfo : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Profile")]
        public uint m_nProfile;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MediaID")]
        public uint m_nMediaID;

        /// <summary>
        /// Both ports default to 0 and the address to an empty string, so unset values serialize as
        /// 0 and "".
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastPort")]
        public UInt16 m_nMulticastPort = 0;

        /// <summary>
        /// The second port goes out as MulticastPort2, while MediaReq names its matching field
        /// MulticastAudioPort.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastPort2")]
        public UInt16 m_nMulticastPort2 = 0;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("MulticastIP")]
        public string m_strMulticastIP = "";
    }
}
