using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace CommonLib
{
    /// <summary>
    /// Base of every object the managers pass around: identified by Uuid, placed under ParentUuid.
    /// </summary>
    [Serializable]
    public class BaseObj
    {
        protected Guid m_Uuid = Guid.Empty;

        protected Guid m_ParentUuid = Guid.Empty;

        protected DATA_TYPE m_nDataType = DATA_TYPE.NONE;

        public BaseObj()
        {
        }

        public BaseObj(Guid uuid, Guid parent_uuid)
        {
            m_Uuid = uuid;
            m_ParentUuid = parent_uuid;
        }

        /// <summary>
        /// Name of the class, sent with the object so the receiver can make the same class.
        /// </summary>
        [JsonProperty("TypeName")]
        public virtual string TypeName
        {
            get { return GetType().Name; }
        }

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Uuid")]
        public Guid Uuid
        {
            get { return m_Uuid; }
            set { m_Uuid = value; }
        }

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ParentUuid")]
        public Guid ParentUuid
        {
            get { return m_ParentUuid; }
            set { m_ParentUuid = value; }
        }

        /// <summary>
        /// A deep copy: the object and all it holds, through binary serialization.
        /// </summary>
        public BaseObj Copy()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return (BaseObj)formatter.Deserialize(stream);
            }
        }

        [JsonIgnore]
        public DATA_TYPE DataType
        {
            get { return m_nDataType; }
        }
    }
}
