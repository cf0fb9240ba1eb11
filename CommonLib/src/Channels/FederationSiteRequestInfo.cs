/*
 * Serializable configuration record for one federation request: a numeric id, the requestor IP and
 * id, created and updated time strings, a note and the federation status, which starts as
 * Defederated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace CommonLib.Channels
{
    [Serializable]
    public class FederationSiteRequestInfo : BaseConfig
    {
        public uint m_id = 0;
        public String m_ip;
        public String m_requestorid;
        public String m_createdtime = "";
        public String m_updatedtime = "";
        public FederationStatus m_fedStatus = FederationStatus.Defederated;

        public String m_note = "";

        /// <summary>
        /// Holds the status color as a name string taken from Color.Black.Name rather than as a
        /// Color value.
        /// </summary>
        public String m_statusColor = Color.Black.Name;
        public FederationSiteRequestInfo() { }

        public FederationSiteRequestInfo(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.FEDERATION_REQUEST)
        {

        }

    }
}
