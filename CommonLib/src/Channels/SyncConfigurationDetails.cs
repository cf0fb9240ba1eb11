/*
 * Serializable description of one sync job for a site; the enabled flag and last-sync status both
 * default to true.
 */
using System;

namespace CommonLib.Channels{
    [Serializable]
    public class  SyncConfigurationDetails{

        public string jobName;
        public int jobID;
        public  Guid siteGUID;
        public  long timeInterval;
        public bool isEnabled = true;
        public string lastSync;
        public bool lastSyncStatus = true;
        public int status;
    }
}
