using System;

namespace CommonLib.Channels
{
    /// <summary>
    /// A holiday of the recording schedules.
    /// </summary>
    [Serializable]
    public class ScheduleInfo : BaseConfig
    {
    }

    /// <summary>
    /// A recording schedule; m_nRevisionNumber grows with each change.
    /// </summary>
    [Serializable]
    public class RecordSchedule : BaseConfig
    {
        public uint m_nRevisionNumber;
    }
}
