using System.Xml.Serialization;

namespace XmlLib
{
    /// <summary>
    /// Root of a media server's object list: each array is one kind of object, written as repeated
    /// elements of its own name. MsCamera and RecordInfo are the DataManMS xsd classes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ObjectList
    {
        [XmlElement("MsCamera")]
        public DataManMS.MsCamera[] MsCamera { get; set; }

        [XmlElement("RecordInfo")]
        public RecordInfo[] RecordInfo { get; set; }

        [XmlElement("MsSSLCfg")]
        public MsSSLCfg[] MsSSLCfg { get; set; }

        [XmlElement("MsSchedule")]
        public MsSchedule[] MsSchedule { get; set; }

        [XmlElement("Holiday")]
        public Holiday[] Holiday { get; set; }
    }
}
