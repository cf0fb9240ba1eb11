using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace CommonLib
{
    public static class CommUtil
    {
        private static int m_nSeqID = 0;

        private static string m_strServiceName = "";

        /// <summary>
        /// Next sequence number for requests this process makes.
        /// </summary>
        public static uint GetNextSeqID()
        {
            return (uint)System.Threading.Interlocked.Increment(ref m_nSeqID);
        }

        /// <summary>
        /// Re-arms a one-shot timer for nDueTime ms. A timer that a release has already cleared
        /// (null) or disposed is left alone, so a callback running during a stop ends quietly.
        /// </summary>
        public static void RearmTimer(System.Threading.Timer timer, int nDueTime)
        {
            if (timer == null)
                return;
            try
            {
                timer.Change(nDueTime, 0);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Keeps the name of the service this process runs as (the hub sets "MG" at its start);
        /// nothing reads it: the log lines are named by LogLib's manager and sub log types.
        /// </summary>
        public static void SetServiceName(string strName)
        {
            m_strServiceName = strName;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long ConvertDateTimeToTimeT(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Reads a hex OID (two characters a byte) into btOID, as many bytes as both hold.
        /// </summary>
        public static void ConvertstrOIDTbyteOID(ref byte[] btOID, string strOID)
        {
            for (int i = 0; i < btOID.Length && i * 2 + 1 < strOID.Length; i++)
                btOID[i] = Convert.ToByte(strOID.Substring(i * 2, 2), 16);
        }

        /// <summary>
        /// Writes the OID bytes as upper-case hex, two characters a byte, so byte n starts at
        /// character 2n.
        /// </summary>
        public static void ConvertbyteOIDTostrOID(ref string strOID, byte[] btOID)
        {
            StringBuilder sb = new StringBuilder(btOID.Length * 2);
            foreach (byte b in btOID)
                sb.Append(b.ToString("X2"));
            strOID = sb.ToString();
        }
    
        /// <summary>
        /// MAC addresses of the network interfaces that are up, as 12 hex digits.
        /// </summary>
        public static List<string> GetMacAddressList()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .Select(nic => nic.GetPhysicalAddress().ToString()).ToList();
        }

        /// <summary>
        /// IPv4 addresses of this machine.
        /// </summary>
        public static List<string> GetIPAddressList()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()).ToList();
        }

        /// <summary>
        /// First IPv4 address of the interface with that MAC (separators ignored); "" if none.
        /// </summary>
        public static string GetIPAddressFromMac(string strMac)
        {
            string strKey = strMac.Replace(":", "").Replace("-", "").ToUpper();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.GetPhysicalAddress().ToString() != strKey)
                    continue;
                foreach (UnicastIPAddressInformation addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        return addr.Address.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Name of the font family the user interface draws with.
        /// </summary>
        public static string GetDefaultFont()
        {
            return System.Drawing.SystemFonts.DefaultFont.FontFamily.Name;
        }

        /// <summary>
        /// Size of the text drawn in that font on one line.
        /// </summary>
        public static System.Drawing.Size MeasureString(string strText, System.Drawing.Font font)
        {
            return System.Windows.Forms.TextRenderer.MeasureText(strText, font);
        }

        /// <summary>
        /// Unix seconds as a time of that kind: UTC, or this machine's local time.
        /// </summary>
        public static DateTime ConvertTimeTToDateTime(long nTime, DateTimeKind nKind)
        {
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(nTime);
            return nKind == DateTimeKind.Utc ? utc : utc.ToLocalTime();
        }

        public static bool IsExistsFile(string strFileName)
        {
            return File.Exists(strFileName);
        }

        /// <summary>
        /// Writes nLength bytes of btData from nOffset to the file, replacing it.
        /// </summary>
        public static void SaveFile(string strFileName, byte[] btData, int nOffset, int nLength)
        {
            using (FileStream stream = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                stream.Write(btData, nOffset, nLength);
        }

        /// <summary>
        /// Reads a value under the machine's software key; strKey is "subkey\\value". The value
        /// stays as it is when the key is missing.
        /// </summary>
        public static void GetRegValue(string strKey, ref string strValue)
        {
            int nPos = strKey.LastIndexOf('\\');
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + strKey.Substring(0, Math.Max(nPos, 0))))
            {
                object value = key == null ? null : key.GetValue(strKey.Substring(nPos + 1));
                if (value != null)
                    strValue = value.ToString();
            }
        }
    }
}
