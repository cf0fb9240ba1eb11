using System;
using System.Collections.Generic;
using System.IO;

namespace CommonLib
{
    /// <summary>
    /// The gateway's settings, read from a file of "key=value" lines ('#' starts a comment).
    /// A key that is missing gives the caller's default.
    /// </summary>
    public static class SystemConfig
    {
        private static Dictionary<string, string> m_lstValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void Load(string strFileName)
        {
            Dictionary<string, string> lstValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string strLine in File.ReadAllLines(strFileName))
            {
                string line = strLine.Trim();
                int nPos = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || nPos <= 0)
                    continue;
                lstValue[line.Substring(0, nPos).Trim()] = line.Substring(nPos + 1).Trim();
            }
            lock (m_lstValue)
                m_lstValue = lstValue;
        }

        public static string GetValue(string strKey, string strDefault)
        {
            string strValue;
            lock (m_lstValue)
                return m_lstValue.TryGetValue(strKey, out strValue) ? strValue : strDefault;
        }

        /// <summary>
        /// A value that is not a number gives the default.
        /// </summary>
        public static int GetValue(string strKey, int nDefault)
        {
            int nValue;
            return int.TryParse(GetValue(strKey, ""), out nValue) ? nValue : nDefault;
        }
    }
}
