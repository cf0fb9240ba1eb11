using System;

namespace CommonLib.Control
{
    /// <summary>
    /// One stored log entry of a unit (Uuid), as the event viewer lists it. m_nDeviceTime is the
    /// device's time in Unix seconds.
    /// </summary>
    [Serializable]
    public class Log : BaseObj
    {
        public LOG_TYPE m_nType;
        public uint m_nSubLogType;
        public CONFIRM_STATUS m_nStatus;
        public string m_strDescription = "";
        public string m_strLogMsg = "";
        public string m_strUser = "";
        public string m_strKeyword = "";
        public DateTime m_tTime;
        public DateTime m_tConfirmTime;
        public int m_nDeviceTime;
        public long PlayTimeTick;
        public Guid m_DeviceUuid;
        public Guid m_systemUuid;
        public string m_nLogID = "";
        public object m_evtExtraInfo;
    }

    /// <summary>
    /// One row of the event table: how an event type is named, shown and ranked.
    /// </summary>
    [Serializable]
    public class EventInfo
    {
        public LOG_TYPE m_nLogType;
        public UNIT_TYPE m_nUnitType;
        public string m_strName = "";
        public string m_strDescription = "";
        public int m_nPriority;
        public bool m_bDisplay = true;
        public System.Drawing.Color m_Color = System.Drawing.Color.Empty;
    }

    /// <summary>
    /// Asks the client to show or hide the viewer of a manager.
    /// </summary>
    [Serializable]
    public class ShowViewer : BaseObj
    {
        public MAN_TYPE m_nManType;
        public bool m_bShow;
    }
}
