[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MONITORING_DISK_INFO {
    
    private string nameField;
    
    private uint total_spaceField;
    
    private uint free_spaceField;
    
    private uint rs_used_spaceField;
    
    private bool rs_used_spaceFieldSpecified;
    
    private uint other_used_spaceField;
    
    private bool other_used_spaceFieldSpecified;
    
    private double virtual_bytesField;
    
    private double avg_disk_bytes_readField;
    
    private double avg_disk_bytes_writeField;
    
    private double avg_disk_read_queue_lengthField;
    
    private double avg_disk_write_queue_lengthField;
    
    private double avg_disk_sec_readField;
    
    private double avg_disk_sec_writeField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint total_space {
        get {
            return this.total_spaceField;
        }
        set {
            this.total_spaceField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint free_space {
        get {
            return this.free_spaceField;
        }
        set {
            this.free_spaceField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint rs_used_space {
        get {
            return this.rs_used_spaceField;
        }
        set {
            this.rs_used_spaceField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool rs_used_spaceSpecified {
        get {
            return this.rs_used_spaceFieldSpecified;
        }
        set {
            this.rs_used_spaceFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint other_used_space {
        get {
            return this.other_used_spaceField;
        }
        set {
            this.other_used_spaceField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool other_used_spaceSpecified {
        get {
            return this.other_used_spaceFieldSpecified;
        }
        set {
            this.other_used_spaceFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double virtual_bytes {
        get {
            return this.virtual_bytesField;
        }
        set {
            this.virtual_bytesField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_bytes_read {
        get {
            return this.avg_disk_bytes_readField;
        }
        set {
            this.avg_disk_bytes_readField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_bytes_write {
        get {
            return this.avg_disk_bytes_writeField;
        }
        set {
            this.avg_disk_bytes_writeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_read_queue_length {
        get {
            return this.avg_disk_read_queue_lengthField;
        }
        set {
            this.avg_disk_read_queue_lengthField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_write_queue_length {
        get {
            return this.avg_disk_write_queue_lengthField;
        }
        set {
            this.avg_disk_write_queue_lengthField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_sec_read {
        get {
            return this.avg_disk_sec_readField;
        }
        set {
            this.avg_disk_sec_readField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double avg_disk_sec_write {
        get {
            return this.avg_disk_sec_writeField;
        }
        set {
            this.avg_disk_sec_writeField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MONITORING_CAMERA_INFO {
    
    private string oidField;
    
    private int disk_statusField;
    
    private int record_heightField;
    
    private int record_widthField;
    
    private int record_framerateField;
    
    private int record_bitrateField;
    
    private int rec_autodel_durationField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string oid {
        get {
            return this.oidField;
        }
        set {
            this.oidField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int disk_status {
        get {
            return this.disk_statusField;
        }
        set {
            this.disk_statusField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int record_height {
        get {
            return this.record_heightField;
        }
        set {
            this.record_heightField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int record_width {
        get {
            return this.record_widthField;
        }
        set {
            this.record_widthField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int record_framerate {
        get {
            return this.record_framerateField;
        }
        set {
            this.record_framerateField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int record_bitrate {
        get {
            return this.record_bitrateField;
        }
        set {
            this.record_bitrateField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int rec_autodel_duration {
        get {
            return this.rec_autodel_durationField;
        }
        set {
            this.rec_autodel_durationField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MONITORING_SERVER_INFO {
    
    private MONITORING_APP_INFO[] mONITORING_APP_INFOField;
    
    private MONITORING_DISK_INFO[] mONITORING_DISK_INFOField;
    
    private MONITORING_CAMERA_INFO[] mONITORING_CAMERA_INFOField;
    
    private int cpuField;
    
    private long occurenceTimeField;
    
    private uint total_memoryField;
    
    private uint memoryField;
    
    private double network_bytes_sentField;
    
    private double network_bytes_receivedField;
    
    private double network_usageField;
    
    [System.Xml.Serialization.XmlElementAttribute("MONITORING_APP_INFO")]
    public MONITORING_APP_INFO[] MONITORING_APP_INFO {
        get {
            return this.mONITORING_APP_INFOField;
        }
        set {
            this.mONITORING_APP_INFOField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("MONITORING_DISK_INFO")]
    public MONITORING_DISK_INFO[] MONITORING_DISK_INFO {
        get {
            return this.mONITORING_DISK_INFOField;
        }
        set {
            this.mONITORING_DISK_INFOField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("MONITORING_CAMERA_INFO")]
    public MONITORING_CAMERA_INFO[] MONITORING_CAMERA_INFO {
        get {
            return this.mONITORING_CAMERA_INFOField;
        }
        set {
            this.mONITORING_CAMERA_INFOField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int cpu {
        get {
            return this.cpuField;
        }
        set {
            this.cpuField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public long occurenceTime {
        get {
            return this.occurenceTimeField;
        }
        set {
            this.occurenceTimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint total_memory {
        get {
            return this.total_memoryField;
        }
        set {
            this.total_memoryField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint memory {
        get {
            return this.memoryField;
        }
        set {
            this.memoryField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double network_bytes_sent {
        get {
            return this.network_bytes_sentField;
        }
        set {
            this.network_bytes_sentField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double network_bytes_received {
        get {
            return this.network_bytes_receivedField;
        }
        set {
            this.network_bytes_receivedField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double network_usage {
        get {
            return this.network_usageField;
        }
        set {
            this.network_usageField = value;
        }
    }
}
