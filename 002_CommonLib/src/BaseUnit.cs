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
        protected CHANNEL_TYPE m_nChannelType = CHANNEL_TYPE.NONE;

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

        public BaseUnit(Guid uuid, Guid parent_uuid, CHANNEL_TYPE nChannelType)
            : base(uuid, parent_uuid)
        {
            m_nChannelType = nChannelType;
        }

        public CHANNEL_TYPE ChannelType
        {
            get { return m_nChannelType; }
        }
    }
}
