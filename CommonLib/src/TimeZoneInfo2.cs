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

        /// <summary>
        /// Minutes to add to local time to get UTC (UTC+9 gives -540), daylight saving left out.
        /// </summary>
        public int GetBias()
        {
            return -(int)m_TimeZone.BaseUtcOffset.TotalMinutes;
        }

        /// <summary>
        /// A local time of this zone as seconds since 1970 (UTC).
        /// </summary>
        public uint ConvertSystemTimeToTimeT(SYSTEM_TIME time)
        {
            DateTime local = DateTime.SpecifyKind(time.ToDateTime(), DateTimeKind.Unspecified);
            return (uint)CommUtil.ConvertDateTimeToTimeT(TimeZoneInfo.ConvertTimeToUtc(local, m_TimeZone));
        }
    }
}
