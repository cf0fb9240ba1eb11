/*
 * Serializable configuration record for a federated site: server address, port, credentials, a
 * request id, a queue info string, the last error code, the federation status (Defederated by
 * default) and an embedded sync-job description.
 */
using System;
using System.Windows.Forms;


namespace CommonLib.Channels
{
    [Serializable]
    public class FederationSiteInfo : BaseConfig
    {
        public Guid m_MgmtUuid;
        public uint m_nPortNum = 0;
        public uint m_strReqID;
        public String m_strServerIP = "";
        public String m_strPassword = "";
        public String m_strUsername = "";
        public String m_strmqInfo = "";
        public int m_nErrorCode;
        public FederationStatus m_fedStatus = FederationStatus.Defederated;

        public SyncConfigurationDetails syncObj = new SyncConfigurationDetails();

        public FederationSiteInfo() { }

        /// <summary>
        /// Passes FEDERATION_SITE to the base; the parameterless constructor does not set the type
        /// here.
        /// </summary>
        public FederationSiteInfo(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.FEDERATION_SITE)
        {

        }
        


    }
}
