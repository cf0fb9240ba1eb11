using System;

namespace CommonLib.Channels
{
    /// <summary>
    /// Base of the configuration records (backup schedule, e-mail, federation ...).
    /// </summary>
    [Serializable]
    public class BaseConfig : BaseObj
    {
        /// <summary>
        /// ConfigType reads and writes this same field.
        /// </summary>
        public CONFIGURATION_TYPE m_nConfigType = CONFIGURATION_TYPE.NONE;

        public string Name = "";

        /// <summary>
        /// Leaves the type NONE until ConfigType is set. Both constructors mark the record as
        /// CONFIG data.
        /// </summary>
        public BaseConfig()
        {
            m_nDataType = DATA_TYPE.CONFIG;
        }

        public BaseConfig(Guid uuid, Guid parent_uuid, CONFIGURATION_TYPE nType)
            : base(uuid, parent_uuid)
        {
            m_nDataType = DATA_TYPE.CONFIG;
            m_nConfigType = nType;
        }

        public CONFIGURATION_TYPE ConfigType
        {
            get { return m_nConfigType; }
            set { m_nConfigType = value; }
        }
    }
}
