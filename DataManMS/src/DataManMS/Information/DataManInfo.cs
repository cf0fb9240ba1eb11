/*
 * Reads the linker timestamp from the calling assembly's PE header and turns it into a DateTime
 * shifted by the local time zone offset; also holds fixed version numbers.
 */
using System;
using System.IO;
using System.Reflection;

namespace DataManMS.Information
{
    public static class DataManInfo
    {
        public static DateTime RetrieveLinkerTimestamp()
        {
            string filePath = Assembly.GetCallingAssembly().Location;

            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            byte[] b = new byte[2048];
            Stream s = null;            

            try
            {
                s = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // Only the first 2048 bytes are read, so the PE header must start within them.
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                    s.Close();
            }
            // Offset 60 holds the PE header's file offset; the timestamp sits 8 bytes past it, as
            // seconds since 1970.
            int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
            dt = dt.AddSeconds(secondsSince1970);
            // Only whole hours of the UTC offset are added, so a +5:30 zone shifts by 5 hours.
            dt = dt.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dt).Hours);
            return dt;
        }

        public static ushort com_majorversion = 27;
        public static ushort com_minorversion = 1;
    }
}
