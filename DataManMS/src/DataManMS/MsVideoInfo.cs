namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsVideoInfo {
        
        private ushort codecCountField;
        
        private ushort currentCocecIDField;
        
        private MsCodecInfo[] msCodecInfoField;
        
        public ushort CodecCount {
            get {
                return this.codecCountField;
            }
            set {
                this.codecCountField = value;
            }
        }
        
        public ushort CurrentCocecID {
            get {
                return this.currentCocecIDField;
            }
            set {
                this.currentCocecIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MsCodecInfo")]
        public MsCodecInfo[] MsCodecInfo {
            get {
                return this.msCodecInfoField;
            }
            set {
                this.msCodecInfoField = value;
            }
        }
    }
}
