namespace CommonLib
{
    /// <summary>
    /// Copies of a device's time zone (a media stream keeps its own).
    /// </summary>
    public static class TimeZoneInfo2Ext
    {
        public static TimeZoneInfo2 Copy(this TimeZoneInfo2 tz)
        {
            return new TimeZoneInfo2(tz.GetTimeZoneInfo());
        }
    }
}
