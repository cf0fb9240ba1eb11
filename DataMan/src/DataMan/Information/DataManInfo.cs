// Version of the DataMan client: the protocol version it sends at login, and the build time read
// from the PE header of its assembly.
using System;
using System.IO;
using System.Reflection;

namespace DataMan.Information
{
    public static class DataManInfo
    {
        public static ushort com_majorversion = 27;
        public static ushort com_minorversion = 1;

        public static DateTime RetrieveLinkerTimestamp()
        {
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            byte[] b = new byte[2048];
            using (Stream s = new FileStream(Assembly.GetExecutingAssembly().Location, FileMode.Open, FileAccess.Read))
            {
                s.Read(b, 0, b.Length);
            }

            int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970).ToLocalTime();
        }
    }
}
