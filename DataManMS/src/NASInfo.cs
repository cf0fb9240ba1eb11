[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class NASInfo {
    
    private string diskNameField;
    
    private string nASPathField;
    
    private string nASIDField;
    
    private string nASPWField;
    
    private string windowsIDField;
    
    private string windowsPWField;
    
    private int retryTimeField;
    
    private int retryCountField;
    
    public string DiskName {
        get {
            return this.diskNameField;
        }
        set {
            this.diskNameField = value;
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
