using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// A unit of the register: a component (recorder, gateway, server) or a channel (camera ...).
    /// m_lstTempParam holds values kept only in this process, such as the OID.
    /// </summary>
    [Serializable]
    public class BaseUnit : BaseObj
    {
        /// <summary>
        /// The unit kinds as some callers spell them (BaseUnit.CHANNEL_TYPE.X).
        /// </summary>
        public static class CHANNEL_TYPE
        {
            public const CommonLib.CHANNEL_TYPE ST_CHANNEL = CommonLib.CHANNEL_TYPE.RECORDER;
        }

        protected CommonLib.CHANNEL_TYPE m_nChannelType = CommonLib.CHANNEL_TYPE.NONE;

        public Dictionary<Guid, CommonLib.Channels.Entities.ENTITY_TYPE> m_lstEntity = new Dictionary<Guid, CommonLib.Channels.Entities.ENTITY_TYPE>();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), Newtonsoft.Json.JsonProperty("Name")]
        public string Name = "";

        public string Name2 = "";

        public string Description = "";

        public string PeerAddress = "";

        public ENTITY_CAPABILITY Capability;

        public ENTITY_STATUS Status;

        public DateTime CreateTime = DateTime.Now;

        public bool Disable = false;

        public bool Extension = false;

        public Guid ExtUuid = Guid.Empty;

        public int Order = 0;

        public Dictionary<string, string> m_lstTempParam = new Dictionary<string, string>();

        public BaseUnit()
        {
        }

        public BaseUnit(Guid uuid, Guid parent_uuid, CommonLib.CHANNEL_TYPE nChannelType)
            : base(uuid, parent_uuid)
        {
            m_nChannelType = nChannelType;
        }

        public CommonLib.CHANNEL_TYPE ChannelType
        {
            get { return m_nChannelType; }
        }
    }
}
