/*
 * Configuration record for an LDAP server: URL, port, bind id and password, a list of user
 * attribute names, and an auto-sync switch with hour and minute, plus three status text fields.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Channels
{
    public class LDAPServerInfo : BaseConfig
    {
        public string m_strLDAPurl = "";
        public uint m_nPort = 0;
        public string m_strID = "";
        public string m_strPassword = "";
        public List<string> ltUserAttribute = new List<string>();        
        public bool bAutsync = false;
        public uint nSyncHour = 0;
        public uint nSyncMin = 0;
        /// <summary>
        /// These three status strings start as null, not empty, so any reader has to handle null.
        /// </summary>
        public string m_strLastUpdateInformation = null;
        public string m_strSyncStatus = null;
        public string m_strRequestSyncTime = null;
        
        public LDAPServerInfo()
        { 
        }
        
        public LDAPServerInfo(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.LDAP_SERVER)
        {
        }
    }
}
