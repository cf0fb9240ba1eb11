namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsAlarmOut {
        
        private MsUnit msUnitField;
        
        private string oIDField;
        
        private string dbGuidField;
        
        private string dbParentGuidField;
        
        private uint unitCapField;
        
        private int eventStatusField;
        
        public MsUnit MsUnit {
            get {
                return this.msUnitField;
            }
            set {
                this.msUnitField = value;
            }
        }
        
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
        
        public string DbParentGuid {
            get {
                return this.dbParentGuidField;
            }
            set {
                this.dbParentGuidField = value;
            }
        }
        
        public uint UnitCap {
            get {
                return this.unitCapField;
            }
            set {
                this.unitCapField = value;
            }
        }
        
        public int EventStatus {
            get {
                return this.eventStatusField;
            }
            set {
                this.eventStatusField = value;
            }
        }
    }
}
