using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace DataManMS.Utility
{
    /// <summary>
    /// CONTROL
    /// </summary>
    public class Control
    {
        #region Convert Functions
        /// <summary>
        /// GetTickCount
        /// </summary>
        /// <returns>uint</returns>
        // Milliseconds since start (Environment.TickCount is the same counter, also under Mono).
        public static uint GetTickCount() { return (uint)Environment.TickCount; }

        /// <summary>
        /// Converts a DateTime object to a time_t, UTC seconds since 1970
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ConvertDateTimeToTimeT(DateTime dateTime)
        {
            long ret = 0;

            if (dateTime.Kind == DateTimeKind.Utc)
            {
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Millisecond, DateTimeKind.Utc);
                ret = System.Convert.ToUInt32(Math.Abs((dateTime - dt).TotalSeconds));
            }
            else
            {
                if (System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateTime))
                {
                    DaylightTime dl = System.TimeZone.CurrentTimeZone.GetDaylightChanges(dateTime.Year);
                    dateTime -= dl.Delta;
                }

                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Millisecond);
                dt = TimeZone.CurrentTimeZone.ToLocalTime(dt);
                ret = System.Convert.ToUInt32(Math.Abs((dateTime - dt).TotalSeconds));
            }

            return ret;
        }

        /// <summary>
        /// GetTickDiff
        /// </summary>
        /// <param name="nPre">nPre</param>
        /// <param name="nCur">nCur</param>
        /// <returns>uint</returns>
        public static uint GetTickDiff(uint nPre, uint nCur)
        {
            if (nCur >= nPre)
            {
                return nCur - nPre;
            }
            else
            {
                return (uint.MaxValue - nPre) + nCur;
            }
        }

        #endregion
    }
}
