// XML classes of the media-server object list that the Ms* classes and the gateway's device module name
// beside the xsd-generated ones (same form: global namespace, XmlSerializer attributes): the unit
// record every Ms* object holds, the object list root, the IP-install request and the application
// record of the monitoring info.

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsUnit {

    private uint uIDField;

    private string nameField;

    private uint statusField;

    public uint UID {
        get { return this.uIDField; }
        set { this.uIDField = value; }
    }

    public string Name {
        get { return this.nameField; }
        set { this.nameField = value; }
    }

    public uint Status {
        get { return this.statusField; }
        set { this.statusField = value; }
    }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsDeviceIpInstall {

    public string VendorName { get; set; }

    public string ModelName { get; set; }

    public string DeviceName { get; set; }

    public string MacAddr { get; set; }

    public string IpAddr { get; set; }

    public string SubnetAddr { get; set; }

    public string GatewayAddr { get; set; }

    public ushort Port { get; set; }

    public ushort HttpPort { get; set; }

    public string Password { get; set; }
}

[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class MONITORING_APP_INFO {

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int cpu { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint virtual_bytes { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint working_set_private { get; set; }
}
