/*
 * Stores screen settings as "[section]" headers and "key=value" lines in the file at FileName.
 * Each public call reads the whole file again through Read, and SetIniValue then rewrites the
 * whole file from the parsed dictionary, so nothing is cached between calls. One lock covers both
 * calls, so threads of this process never interleave a read with a rewrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CommonCustomControlLib.Class
{
    /// <summary>
    /// The client's ini file of screen settings ("[section]" and "key=value" lines), kept in
    /// FileName (UIConfig.ini beside the program unless set); every write saves the file.
    /// </summary>
    public static class UI_INI_CONFIG
    {
        public static string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIConfig.ini");

        private static object m_Lock = new object();

        public static void SetIniValue(string strSection, string strKey, string strValue)
        {
            lock (m_Lock)
            {
                Dictionary<string, Dictionary<string, string>> ini = Read();
                if (!ini.ContainsKey(strSection))
                    ini[strSection] = new Dictionary<string, string>();
                ini[strSection][strKey] = strValue;
                // The rewrite keeps only what Read parsed, so blank lines, lines before the first
                // header and lines without a key are lost.
                File.WriteAllLines(FileName, ini.SelectMany(s => new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(kv => kv.Key + "=" + kv.Value))));
            }
        }

        /// <summary>
        /// The value, or "" when the section or key is missing.
        /// </summary>
        public static string GetInitValue(string strSection, string strKey)
        {
            lock (m_Lock)
            {
                Dictionary<string, string> section;
                string strValue;
                // Each lookup reads the file again, so a missing file gives "" for every key.
                return Read().TryGetValue(strSection, out section) && section.TryGetValue(strKey, out strValue) ? strValue : "";
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Read()
        {
            Dictionary<string, Dictionary<string, string>> ini = new Dictionary<string, Dictionary<string, string>>();
            if (!File.Exists(FileName))
                return ini;
            Dictionary<string, string> section = null;
            foreach (string strLine in File.ReadAllLines(FileName))
            {
                string line = strLine.Trim();
                int nPos = line.IndexOf('=');
                // A repeated header replaces the earlier section and a repeated key keeps its last
                // value; "k=a=b" stores "a=b" under key "k".
                if (line.StartsWith("[") && line.EndsWith("]"))
                    ini[line.Substring(1, line.Length - 2)] = section = new Dictionary<string, string>();
                else if (section != null && nPos > 0)
                    section[line.Substring(0, nPos)] = line.Substring(nPos + 1);
            }
            return ini;
        }
    }
}
