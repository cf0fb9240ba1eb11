[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsCamCfgExport {
    
    private string oIDField;
    
    private string dbGuidField;
    
    private string fileNameField;
    
    private int fileSizeField;
    
    public string OID {
        get {
            return this.oIDField;
        }
        set {
            this.oIDField = value;
        }
    }
    
    public string DbGuid {
        get {
            return this.dbGuidField;
        }
        set {
            this.dbGuidField = value;
        }
    }
    
    public string FileName {
        get {
            return this.fileNameField;
        }
        set {
            this.fileNameField = value;
        }
    }
    
    public int FileSize {
        get {
            return this.fileSizeField;
        }
        set {
            this.fileSizeField = value;
        }
    }
}
