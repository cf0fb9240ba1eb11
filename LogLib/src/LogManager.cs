using System;
using System.IO;
using CommonLib;

namespace LogLib
{
    /// <summary>
    /// Kind of a log line, written beside its level.
    /// </summary>
    public enum SUB_LOG_TYPE
    {
        ERROR,
        LOG_CRITICAL,
        LOG_DEBUG,
        LOG_ERROR,
        LOG_TYPE_FILE,
        SERVERMAN,
        SUB_LOG_SOCK_CLOSE,
        EXCEPTION,
        SLT_ABNORMAL,
        NONE,
        DEBUG,
        CALCTIME_DEBUG,
    }

    /// <summary>
    /// Other spellings of a line's level.
    /// </summary>
    public enum LogType
    {
        Normal,
        My,
    }

    public enum LOG_LEVEL
    {
        NORMAL,
        MIDDLE,
        HIGH,
        ERROR,
        INFO,
        DEBUG,
    }

    public enum DEBUG_LOG_TYPE
    {
        DEBUG_LOG_IMAGE,
        MSG_MP_MONITOR,
        DLT_DEVELOP,
    }

    /// <summary>
    /// Writes the programs' log lines, with time, level and the writing class, to the console and,
    /// once LogFile is set, to that file.
    /// </summary>
    public static class LogManager
    {
        public enum LEVEL
        {
            level_error = 1,
            level_warning,
            level_info,
            level_trace,
        }

        public const int LOG_LEVEL_ERROR = (int)LEVEL.level_error;
        public const int LOG_LEVEL_INFO = (int)LEVEL.level_info;

        private static readonly object m_Lock = new object();

        /// <summary>
        /// File the lines are appended to; null writes to the console only.
        /// </summary>
        public static string LogFile = null;

        public static void OutputDebugString(string strMessage)
        {
            Write("INFO", null, strMessage);
        }

        public static void OutputDebugString(string strMessage, SUB_LOG_TYPE nSubType)
        {
            Write(nSubType.ToString(), null, strMessage);
        }

        public static void OutputDebugString(LOG_TYPE nType, object Sender, string strMessage, SUB_LOG_TYPE nSubType)
        {
            Write(nType + "/" + nSubType, Sender, strMessage);
        }

        public static void OutputDebugString(LOG_TYPE nType, object Sender, string strMessage, DEBUG_LOG_TYPE nDebugType)
        {
            Write(nType + "/" + nDebugType, Sender, strMessage);
        }

        public static void OutputDebugString(int nLevel, object Sender, string strMessage, SUB_LOG_TYPE nSubType)
        {
            Write((LEVEL)nLevel + "/" + nSubType, Sender, strMessage);
        }

        public static void OutputDebugString(LogType nType, object Sender, string strMessage)
        {
            Write(nType.ToString(), Sender, strMessage);
        }

        public static void OutputDebugString(LOG_LEVEL nLevel, object Sender, string strMessage)
        {
            Write(nLevel.ToString(), Sender, strMessage);
        }

        public static void OutputDebugString(LOG_LEVEL nLevel, object Sender, string strMessage, SUB_LOG_TYPE nSubType)
        {
            Write(nLevel + "/" + nSubType, Sender, strMessage);
        }

        public static void OutputDebugString(object Sender, string strMessage)
        {
            Write(LOG_LEVEL.DEBUG.ToString(), Sender, strMessage);
        }

        public static void OutputDebugString(int nLevel, object Sender, string strMessage, DEBUG_LOG_TYPE nDebugType)
        {
            Write((LEVEL)nLevel + "/" + nDebugType, Sender, strMessage);
        }

        public static void OutputDebugString(int nLevel, object Sender, string strMessage)
        {
            Write(((LEVEL)nLevel).ToString(), Sender, strMessage);
        }

        public static void OutputDebugString(LOG_TYPE nType, object Sender, string strMessage)
        {
            Write(nType.ToString(), Sender, strMessage);
        }

        private static void Write(string strLevel, object Sender, string strMessage)
        {
            string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, strLevel,
                                           Sender == null ? "" : "[" + Sender.GetType().Name + "] ", strMessage);
            lock (m_Lock)
            {
                // A line that cannot be written (the console closed while the process ends) is
                // dropped rather than thrown at the caller.
                try
                {
                    Console.WriteLine(strLine);
                    Console.Out.Flush();
                    if (LogFile != null)
                        File.AppendAllText(LogFile, strLine + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Identities of this gateway and of the management server it belongs to.
    /// </summary>
    public static class GlobalValue
    {
        public static Guid MediaGatewayUuid = Guid.Empty;

        public static Guid ManagementServerUuid = Guid.Empty;
    }
}
