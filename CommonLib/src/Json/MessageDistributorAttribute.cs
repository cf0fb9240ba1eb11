using System;

namespace CommonLib.Json
{
    /// <summary>
    /// Message kinds a member is sent in.
    /// </summary>
    public enum MessageType
    {
        Command,
        INF_CAMERA,
        CSCommJsonPacket,
        CSContainer,
        CSEventContainer,
        CSNodeChannelListPacket,
        CSActive_OfflineEvents,
        EXTERNAL_TYPE,
        MAX_TYPE = 0xFFFF,
    }

    /// <summary>
    /// Marks a field or property as part of the messages of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class MessageDistributorAttribute : Attribute
    {
        public MessageType m_nType;

        public MessageDistributorAttribute(MessageType nType)
        {
            m_nType = nType;
        }
    }
}
