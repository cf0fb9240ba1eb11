using System;

namespace CommonLib
{
    /// <summary>
    /// Time zone of a device.
    /// </summary>
    [Serializable]
    public class TimeZoneInfo2
    {
        private TimeZoneInfo m_TimeZone;

        public TimeZoneInfo2(TimeZoneInfo timeZone)
        {
            m_TimeZone = timeZone;
        }

        public TimeZoneInfo GetTimeZoneInfo()
        {
            return m_TimeZone;
        }

        public bool IsDaylightSavingTime(DateTime dt)
        {
            return m_TimeZone.IsDaylightSavingTime(dt);
        }
    }
}
