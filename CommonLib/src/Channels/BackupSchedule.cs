/*
 * Holds one backup job's settings as a serializable configuration object: a cycle type, a start
 * and end time, a set of record types, seven uint schedule entries that each start at 0x7fffffff,
 * a target path and the camera ids it covers.
 */
using System;
using System.Collections.Generic;


namespace CommonLib.Channels
{
    [Serializable()]
    public class BackupSchedule : BaseConfig
    {
        public SCHEDULE_CYCLE_TYPE m_nCycleType;
        public DateTime m_tStart;
        public DateTime m_tEnd;
        public RECORD_TYPE m_nRecordType =  RECORD_TYPE.SNAPSHOT | RECORD_TYPE.SCHEDULED | RECORD_TYPE.MANUAL_RECORD | RECORD_TYPE.EVENT;
        public uint[] m_tSchedule_ = {0x7fffffff,
						0x7fffffff,
						0x7fffffff,
						0x7fffffff,
						0x7fffffff,
						0x7fffffff,
						0x7fffffff};
        public string m_strPath = "";
        public List<Guid> m_lstCamUuid = new List<Guid>();

        public BackupSchedule()
        {
            // The constructor sets the configuration type directly, so every instance is tagged as
            // a backup schedule.
            m_nConfigType = CONFIGURATION_TYPE.BACKUP_SCHEDULE;
        }
    }
}
