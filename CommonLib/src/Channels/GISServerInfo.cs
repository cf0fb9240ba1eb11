/*
 * Configuration record for a map (GIS) server: address, port, login, license and which GIS kind it
 * is, with NONE as the default kind.
 */
using System;

namespace CommonLib.Channels
{
    public class GISServerInfo : BaseConfig
    {
        public enum GIS_TYPE : uint
        {
            NONE = 0,
            EGIS,
            GOOGLE
        }
     
        public string m_strServerIP = "127.0.0.1";
        public uint m_nPortNum = 0;
        public string m_strID = "";
        public string m_strPassword = "";
        public string m_strLicense = "";
        public GIS_TYPE m_nGISType = GIS_TYPE.NONE;

        public GISServerInfo()
        {
            // The parameterless constructor sets the type through ConfigType, while the other
            // constructor passes GIS_SERVER to the base.
            ConfigType = CONFIGURATION_TYPE.GIS_SERVER;
        }

        public GISServerInfo(Guid uuid, Guid parent_uuid, GIS_TYPE nType)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.GIS_SERVER)
        {
            // Only this constructor picks the GIS kind; the other leaves NONE.
            m_nGISType = nType;
        }
    }
}
