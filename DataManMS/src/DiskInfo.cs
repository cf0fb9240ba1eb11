[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class DiskInfo {
    
    private uint uIDField;
    
    private uint typeField;
    
    private uint parentUid_pField;
    
    private string dbParentGuidField;
    
    private uint eventTypeField;
    
    private uint subTypeField;
    
    private uint diskTypeField;
    
    private string diskNameField;
    
    private uint freeSpaceField;
    
    private uint usedSpaceField;
    
    private uint totalSpaceField;
    
    private uint diskStatusField;
    
    private uint writeBandWidthField;
    
    private uint displayOptionField;
    
    private string nASPathField;
    
    private string nASIDField;
    
    private string nASPWField;
    
    private string windowsIDField;
    
    private string windowsPWField;
    
    private int retryTimeField;
    
    private int retryCountField;

    public uint UID {
        get {
            return this.uIDField;
        }
        set {
            this.uIDField = value;
        }
    }
    
    public uint Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    public uint ParentUid_p {
        get {
            return this.parentUid_pField;
        }
        set {
            this.parentUid_pField = value;
        }
    }
    
    public string DbParentGuid {
        get {
            return this.dbParentGuidField;
        }
        set {
            this.dbParentGuidField = value;
        }
    }
    
    public uint EventType {
        get {
            return this.eventTypeField;
        }
        set {
            this.eventTypeField = value;
        }
    }
    
    public uint SubType {
        get {
            return this.subTypeField;
        }
        set {
            this.subTypeField = value;
        }
    }
    
    public uint DiskType {
        get {
            return this.diskTypeField;
        }
        set {
            this.diskTypeField = value;
        }
    }
    
    public string DiskName {
        get {
            return this.diskNameField;
        }
        set {
            this.diskNameField = value;
        }
    }
    
    public uint FreeSpace {
        get {
            return this.freeSpaceField;
        }
        set {
            this.freeSpaceField = value;
        }
    }
    
    public uint UsedSpace {
        get {
            return this.usedSpaceField;
        }
        set {
            this.usedSpaceField = value;
        }
    }
    
    public uint TotalSpace {
        get {
            return this.totalSpaceField;
        }
        set {
            this.totalSpaceField = value;
        }
    }
    
    public uint DiskStatus {
        get {
            return this.diskStatusField;
        }
        set {
            this.diskStatusField = value;
        }
    }
    
    public uint WriteBandWidth {
        get {
            return this.writeBandWidthField;
        }
        set {
            this.writeBandWidthField = value;
        }
    }
    
    public uint DisplayOption {
        get {
            return this.displayOptionField;
        }
        set {
            this.displayOptionField = value;
        }
    }
    
    public string NASPath {
        get {
            return this.nASPathField;
        }
        set {
            this.nASPathField = value;
        }
    }
    
    public string NASID {
        get {
            return this.nASIDField;
        }
        set {
            this.nASIDField = value;
        }
    }
    
    public string NASPW {
        get {
            return this.nASPWField;
        }
        set {
            this.nASPWField = value;
        }
    }
    
    public string WindowsID {
        get {
            return this.windowsIDField;
        }
        set {
            this.windowsIDField = value;
        }
    }
    
    public string WindowsPW {
        get {
            return this.windowsPWField;
        }
        set {
            this.windowsPWField = value;
        }
    }
    
    public int RetryTime {
        get {
            return this.retryTimeField;
        }
        set {
            this.retryTimeField = value;
        }
    }
    
    public int RetryCount {
        get {
            return this.retryCountField;
        }
        set {
            this.retryCountField = value;
        }
    }
}
