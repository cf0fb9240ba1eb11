using System;
using System.Runtime.InteropServices;

namespace CommonLib
{
    /// <summary>
    /// Calls the programs make of the system API.
    /// </summary>
    public static class Win32API
    {
        /// <summary>
        /// Milliseconds since the system started, wrapping after about 49.7 days.
        /// </summary>
        public static uint GetTickCount()
        {
            return (uint)Environment.TickCount;
        }

        /// <summary>
        /// Milliseconds from nStart to nEnd, correct across one wrap of the tick count.
        /// </summary>
        public static int GetTickDiff(uint nStart, uint nEnd)
        {
            return (int)(nEnd - nStart);
        }

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int nMsg, int wParam, int lParam);
    }
}
