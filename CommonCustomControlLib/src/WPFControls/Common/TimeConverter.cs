using System;

namespace CommonCustomControlLib.WPFControls.Common
{
    public class TimeConverter
    {
        /// <summary>
        /// Converts the required local dateTime to be assigned to some element
        /// </summary>
        public static double ConvertLocalDateTimeToUnixTimeMiliSeconds(DateTime localDateTime)
        {
            // The Unix origin is fixed in UTC, so local input is moved to UTC before subtracting.
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A DateTime whose Kind is already Utc is left unchanged here; Unspecified is treated
            // as local.
            var timeToAssign = localDateTime.ToUniversalTime();

            return Convert.ToDouble((timeToAssign - origin).TotalMilliseconds);
        }

        /// <summary>
        /// Converts the assigned time to the local one, based on the local time zone
        /// </summary>
        public static DateTime ConvertUnixTimeMiliSecondsToLocalDateTime(double unixTimeMiliSeconds)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // The result is turned back into local time, so a round trip gives the local wall
            // clock, not UTC.
            return origin.AddMilliseconds(unixTimeMiliSeconds).ToLocalTime();
        }

        /// <summary>
        /// Convert DateTime to MilliSeconds String
        /// </summary>
        public static string ConvertDateTimeToMiliSecondsString(DateTime dateTime)
        {
            // Keeps milliseconds, unlike the "yy-MM-dd HH:mm:ss" display converter.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
