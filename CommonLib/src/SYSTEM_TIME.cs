/*
 * Holds a calendar time as eight int fields in a packed sequential layout and converts it to
 * DateTime for arithmetic and ordering. Ticks, AddSeconds and all four comparison operators go
 * through ToDateTime, so they need the fields to hold a valid date. bDST is carried along with the
 * time but takes no part in any conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonLib
{
    /// <summary>
    /// Calendar time as the devices and consoles exchange it; bDST is 1 in daylight saving time.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SYSTEM_TIME
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wYear;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wMonth;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wDay;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wHour;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wMinute;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wSecond;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int wMilliseconds;
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public int bDST;

        /// <summary>
        /// Leaves every field at 0, which is not a valid date, so ToDateTime, Ticks and the
        /// comparisons throw ArgumentOutOfRangeException until the fields are set.
        /// </summary>
        public SYSTEM_TIME()
        {
        }

        public SYSTEM_TIME(int year, int month, int day, int hour, int minute, int second, int milliseconds)
        {
            wYear = year; wMonth = month; wDay = day;
            wHour = hour; wMinute = minute; wSecond = second; wMilliseconds = milliseconds;
        }

        public DateTime ToDateTime()
        {
            // Returns a DateTime of unspecified kind; bDST is ignored, so the result carries no
            // time-zone meaning.
            return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
        }

        /// <summary>
        /// The local time of this machine, with bDST set in daylight saving time.
        /// </summary>
        public static SYSTEM_TIME Now
        {
            get
            {
                // DateTime.Now is read once so the fields and the DST test describe the same
                // instant.
                DateTime now = DateTime.Now;
                SYSTEM_TIME st = new SYSTEM_TIME(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
                st.bDST = TimeZoneInfo.Local.IsDaylightSavingTime(now) ? 1 : 0;
                return st;
            }
        }

        public long Ticks
        {
            get { return ToDateTime().Ticks; }
        }

        /// <summary>
        /// A new time nSeconds later (earlier when negative), with the same DST flag.
        /// </summary>
        public SYSTEM_TIME AddSeconds(int nSeconds)
        {
            // For example, 23:59:30 plus 45 seconds gives 00:00:15 of the next day. bDST is copied
            // unchanged even when the shift crosses a daylight-saving change.
            DateTime dt = ToDateTime().AddSeconds(nSeconds);
            SYSTEM_TIME st = new SYSTEM_TIME(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            st.bDST = bDST;
            return st;
        }

        public SYSTEM_TIME Copy()
        {
            // All fields are ints, so this copy shares nothing with the original.
            return (SYSTEM_TIME)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares ticks only and ignores bDST. There is no == overload, so == still compares
        /// references, and a null operand throws NullReferenceException.
        /// </summary>
        public static bool operator <(SYSTEM_TIME a, SYSTEM_TIME b)
        {
            return a.Ticks < b.Ticks;
        }

        public static bool operator >(SYSTEM_TIME a, SYSTEM_TIME b)
        {
            return a.Ticks > b.Ticks;
        }

        public static bool operator <=(SYSTEM_TIME a, SYSTEM_TIME b)
        {
            return a.Ticks <= b.Ticks;
        }

        public static bool operator >=(SYSTEM_TIME a, SYSTEM_TIME b)
        {
            return a.Ticks >= b.Ticks;
        }
    }
}
