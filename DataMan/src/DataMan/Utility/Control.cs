/*
 * Static helpers for timing, time conversion, version text and one registry setting. GetTickCount
 * and GetTickDiff work as a pair to measure elapsed milliseconds across a counter wrap.
 * ConvertDateTimeToTimeT turns a DateTime into seconds since 1970. GetVersion builds a label from
 * the model name and the assembly build number.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;
using System.Reflection;

namespace DataMan.Utility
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

            // For UTC input, the epoch takes the input's own milliseconds so the sub-second part
            // cancels; e.g. 1970-01-01 00:01:40.500 UTC gives 100. Convert.ToUInt32 rounds to the
            // nearest second and throws OverflowException past its range, and Math.Abs turns dates
            // before 1970 into positive counts.
            if (dateTime.Kind == DateTimeKind.Utc)
            {
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Millisecond, DateTimeKind.Utc);
                ret = System.Convert.ToUInt32(Math.Abs((dateTime - dt).TotalSeconds));
            }
            else
            {
                // For local or unspecified input, a daylight-saving time is first moved back by
                // that year's delta, so the count is taken in standard time.
                if (System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(dateTime))
                {
                    DaylightTime dl = System.TimeZone.CurrentTimeZone.GetDaylightChanges(dateTime.Year);
                    dateTime -= dl.Delta;
                }

                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Millisecond);
                // ToLocalTime treats the unspecified epoch as UTC, so dt becomes the local clock
                // reading of the epoch and the difference below is in seconds since it.
                dt = TimeZone.CurrentTimeZone.ToLocalTime(dt);
                ret = System.Convert.ToUInt32(Math.Abs((dateTime - dt).TotalSeconds));
            }

            return ret;
        }

        /// <summary>
        /// GetVersion
        /// </summary>
        /// <returns>string</returns>
        public static string GetVersion()
        {
            var controlVersion = Assembly.GetExecutingAssembly().GetName().Version;
            DateTime dtVerbuild = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            // The build number is read as days after 1970-01-01; e.g. build 10 gives 1970-01-11,
            // and the label ends in _v1.23_700111.
            dtVerbuild = dtVerbuild.AddDays(Convert.ToDouble(controlVersion.Build));
            string modelname = GetModelName();
            return String.Format("{0}_v1.23_{1:D02}{2:D02}{3:D02}", modelname, dtVerbuild.Year % 100, dtVerbuild.Month, dtVerbuild.Day);
        }

        /// <summary>
        /// GetModelName 
        /// </summary>
        /// <returns>string</returns>
        public static string GetModelName()
        {
            string modelname = GetRegValue("Model");

            // An empty registry result falls back to the built-in model name.
            if ("" == modelname)
            {
                return "SNS-SF032";
            }
            else
            {
                return modelname;
            }
        }

        /// <summary>
        /// GetRegValue
        /// </summary>
        /// <param name="strName">strName</param>
        /// <returns>string</returns>
        public static string GetRegValue(string strName)
        {
            string RegValue = "";

            try
            {
                return RegValue;
            }
            catch (Exception)
            {
                return RegValue;
            }
        }

        /// <summary>
        /// SetRegvalue
        /// </summary>
        /// <param name="strName">strName</param>
        /// <param name="nValue">nValue</param>
        /// <returns>bool</returns>
        public static bool SetRegValue(string strName, object nValue)
        {
            try
            {
                // Any exception from the write becomes a false return instead of propagating.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\VSS\NET-i ware\Common", strName, nValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// GetTickDiff
        /// </summary>
        /// <param name="nPre">nPre</param>
        /// <param name="nCur">nCur</param>
        /// <returns>uint</returns>
        public static uint GetTickDiff(uint nPre, uint nCur)
        {
            // A smaller current value means the counter wrapped; e.g. nPre = uint.MaxValue - 5 and
            // nCur = 10 gives 5 + 10 = 15.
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
