using System.Xml.Serialization;

namespace XmlLib
{
    /// <summary>
    /// SSL setting of a media server; the certificate itself travels beside the XML
    /// (MediaServerConfig.m_btMsBinaryData), CertFileSize long.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class MsSSLCfg
    {
        public uint UseSSL { get; set; }

        public uint CertFileSize { get; set; }
    }

    /// <summary>
    /// A recording schedule as the media server holds it: MsUnit.UID is the server's own id of it,
    /// GUID the management side's id and RevisionNumber its revision there.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class MsSchedule
    {
        public MsUnit MsUnit { get; set; }

        public string GUID { get; set; }

        public uint RevisionNumber { get; set; }
    }

    /// <summary>
    /// A holiday of the schedules (an ObjectList of them is sent with sub-command 13).
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Holiday
    {
        public string GUID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Device auto-scan request (command 31/7): how long the scan waits for answers, in seconds.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class AutoScan
    {
        public uint ScanWaitTime { get; set; }
    }

    /// <summary>
    /// Firmware upgrade of one camera (command 35): DbGuid names the camera, OID its object id on
    /// the media server.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class MsSwUpgrade
    {
        public string OID { get; set; }

        public string DbGuid { get; set; }
    }
}
