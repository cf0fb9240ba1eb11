// Debug log of the DataManMS client: lines go to the trace listeners and, once SetLogPath has named a
// folder, to DataManMS_yyyyMMdd.log in it. A line with a level above Level is dropped. SolralixDebug
// is the same log under the name other files use.
using System;
using System.IO;

namespace DataManMS.Diagnostics
{
    public static class NiwDebug
    {
        private static readonly object _thisLock = new object();
        private static string _logPath;

        /// <summary>
        /// Highest level written; heartbeat lines are level 5.
        /// </summary>
        public static int Level = 4;

        public static void SetLogPath(string logPath)
        {
            _logPath = logPath;
        }

        public static void WriteLine(int level, object value)
        {
            if (level <= Level)
                WriteLine(value);
        }

        public static void WriteLine(object value)
        {
            string line = string.Format("[{0:HH:mm:ss.fff}] {1}", DateTime.Now, value);
            System.Diagnostics.Trace.WriteLine(line);
            if (string.IsNullOrEmpty(_logPath))
                return;
            lock (_thisLock)
            {
                try
                {
                    Directory.CreateDirectory(_logPath);
                    File.AppendAllText(Path.Combine(_logPath, string.Format("DataManMS_{0:yyyyMMdd}.log", DateTime.Now)), line + Environment.NewLine);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }

    public static class SolralixDebug
    {
        public static void WriteLine(object value)
        {
            NiwDebug.WriteLine(value);
        }

        public static void WriteLine(int level, object value)
        {
            NiwDebug.WriteLine(level, value);
        }
    }
}
