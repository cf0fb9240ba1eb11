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
        public int wYear;
        public int wMonth;
        public int wDay;
        public int wHour;
        public int wMinute;
        public int wSecond;
        public int wMilliseconds;
        public int bDST;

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
            return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
        }
    }
}
