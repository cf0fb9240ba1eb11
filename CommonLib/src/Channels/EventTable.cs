using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib.Control;

namespace CommonLib.Channels
{
    /// <summary>
    /// The event types the system knows, by log type.
    /// </summary>
    public class EventTable
    {
        public Dictionary<LOG_TYPE, EventInfo> m_lstEvent = new Dictionary<LOG_TYPE, EventInfo>();

        /// <summary>
        /// The row of that type; null when the type is not in the table.
        /// </summary>
        public EventInfo Get(LOG_TYPE nType)
        {
            EventInfo info;
            lock (m_lstEvent)
                return m_lstEvent.TryGetValue(nType, out info) ? info : null;
        }

        /// <summary>
        /// The rows of one unit type, in the order they were added.
        /// </summary>
        public List<EventInfo> GetList(UNIT_TYPE nUnitType)
        {
            lock (m_lstEvent)
                return m_lstEvent.Values.Where(info => info.m_nUnitType == nUnitType).ToList();
        }
    }

    /// <summary>
    /// Settings of the system the client is logged in to.
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// Show cameras and recorders under their second name.
        /// </summary>
        public bool m_bViewCamName2 = false;

        /// <summary>
        /// Confirmation keywords the operator may pick, by number.
        /// </summary>
        public Dictionary<uint, string> m_dicConfirmTypeItem = new Dictionary<uint, string>();
    }

    [Serializable]
    public class Relay : BaseChannel
    {
        public bool IsAux = false;
        public bool IsBeep = false;

        public Relay(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.RELAY)
        {
        }
    }

    /// <summary>
    /// A point-of-sale terminal and the cameras that watch it.
    /// </summary>
    [Serializable]
    public class Epos : BaseChannel
    {
        public List<Guid> m_lstCameraGuid = new List<Guid>();

        public Epos(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.EPOS)
        {
        }
    }
}
