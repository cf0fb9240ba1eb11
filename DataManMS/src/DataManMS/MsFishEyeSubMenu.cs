namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsFishEyeSubMenu {
        
        private uint indexField;
        
        private uint typeField;
        
        private float panField;
        
        private float tiltField;
        
        private float zoomField;
        
        public uint Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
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
        
        public float Pan {
            get {
                return this.panField;
            }
            set {
                this.panField = value;
            }
        }
        
        public float Tilt {
            get {
                return this.tiltField;
            }
            set {
                this.tiltField = value;
            }
        }
        
        public float Zoom {
            get {
                return this.zoomField;
            }
            set {
                this.zoomField = value;
            }
        }
    }
}
