/*
 * Holds the data of one event-viewer row and sorts log types into column groups. EventLogTagObj is
 * a set of public fields with no checks, and DeviceName only reads m_strDeviceName back.
 * EventViewerEventMap tests the integer value of a LOG_TYPE against half-open ranges, and
 * InsertLog.LangStrings looks up each row text in the language table on every read.
 */
using System;
using CommonLib;
using CommonLib.Control;

namespace CommonCustomControlLib.CustomControls.Event
{
    /// <summary>
    /// One row of the event viewer's grid (the row's Tag), as InsertEvents fills it from a log.
    /// </summary>
    public class EventLogTagObj
    {
        public object m_evtExternalObj;
        public uint m_nEvtNumber;
        public LOG_TYPE m_nType;
        /// <summary>
        /// Text fields start as "" so a row that leaves them unset shows blank text rather than
        /// null.
        /// </summary>
        public string m_strUser = "";
        public string m_strDeviceName = "";
        /// <summary>
        /// Unset times stay at DateTime.MinValue.
        /// </summary>
        public DateTime DtConfirmTime;
        public DateTime DtOccurrencePCTime;
        public DateTime DtOccurrenceDeviceTime;
        public SYSTEM_TIME DeviceTime;
        public int m_DeviceTick;
        public long PlayTimeTick;
        public string m_strStatus = "";
        public string m_strStatusText = "";
        public string m_strConFirmDescription = "";
        public string Description = "";
        public Guid m_nDevUID;
        public Guid m_nUID;
        public string m_nLogUid = "";
        public string m_strKeyword = "";
        public Log CurrentLog;
        public int nEventPriority;
        public string SystemName = "";

        public string DeviceName
        {
            get { return m_strDeviceName; }
        }
    }

    /// <summary>
    /// Which column group of the event viewer a log type belongs to, by its range: 1xxx user,
    /// 2xxx system, 3xxx device (35xx the agents' video analytics), 7xxx high availability.
    /// </summary>
    public static class EventViewerEventMap
    {
        public static bool IsUserType(LOG_TYPE nType)
        {
            // The lower bound is inclusive and the upper exclusive: 1000 and 1999 are user types,
            // while 2000 is a system type.
            return (int)nType >= 1000 && (int)nType < 2000;
        }

        public static bool IsSystemType(LOG_TYPE nType)
        {
            return (int)nType >= 2000 && (int)nType < 3000;
        }

        public static bool IsDeviceType(LOG_TYPE nType)
        {
            return (int)nType >= 3000 && (int)nType < 4000;
        }

        public static bool IsAgentViEventType(LOG_TYPE nType)
        {
            // This range lies inside the device range, so a type of 3510 makes both IsDeviceType
            // and this test true.
            return (int)nType >= 3500 && (int)nType < 3600;
        }

        public static bool IsHAType(LOG_TYPE nType)
        {
            // Values below 1000, from 4000 to 6999, or from 8000 up match none of these tests.
            return (int)nType >= 7000 && (int)nType < 8000;
        }
    }

    public class InsertLog
    {
        /// <summary>
        /// Texts of the event rows, through the language table (an untranslated text shows as is).
        /// </summary>
        public static class LangStrings
        {
            private static string Text(string strText)
            {
                // No text is kept: every property read calls the language table again with its
                // English key.
                return Language.GetInstance().GetText(strText);
            }

            /// <summary>
            /// Each property passes a fixed English key, and the table is searched for that key
            /// rather than for the property name, so Str_AlramBeepOn looks up "Alarm beep on".
            /// </summary>
            public static string Device_ShutDown => Text("Device shut down");
            public static string Reboot_Manually => Text("Rebooted manually");
            public static string Reboot_Upgrade => Text("Rebooted by upgrade");
            public static string Str_AlramBeepOn => Text("Alarm beep on");
            public static string Str_AlramBeepOff => Text("Alarm beep off");
            public static string Str_AlramOutOn => Text("Alarm out on");
            public static string Str_AlramOutOff => Text("Alarm out off");
            public static string Str_AuxOn => Text("Aux on");
            public static string Str_AuxOff => Text("Aux off");
            public static string Str_Confirmed => Text("Confirmed");
            public static string Str_New => Text("New");
            public static string Str_Log => Text("Log");
            public static string Str_EventNomal => Text("Normal");
            public static string Str_EventAbnomal => Text("Abnormal");
            public static string Str_EventEtc => Text("Etc");
            public static string Str_Fan => Text("Fan");
            public static string Str_FanStatusChanged => Text("Fan status changed");
            public static string Str_Fail => Text("Fail");
            public static string Str_Recovery => Text("Recovery");
        }
    }
}
