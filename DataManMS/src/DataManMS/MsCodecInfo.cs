namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsCodecInfo {
        
        private ushort codecIDField;
        
        private uint changedItmeField;
        
        private uint codecTypeField;
        
        private ushort qualityCountField;
        
        private ushort qualityValueField;
        
        private ushort compressionCountField;
        
        private ushort compressionValueField;
        
        private ushort frameRateValueField;
        
        private ushort bitrateControlCountField;
        
        private ushort bitrateControlValueField;
        
        private ushort bitrateValueField;
        
        private ushort gopSizeMinField;
        
        private ushort gopSizeMaxField;
        
        private ushort gopSizeValueField;
        
        private ushort resolutionInfoCountField;
        
        private ushort resolutionInofValueField;
        
        private ushort profileModeField;
        
        private MsResolution[] msResolutionField;
        
        public ushort CodecID {
            get {
                return this.codecIDField;
            }
            set {
                this.codecIDField = value;
            }
        }
        
        public uint ChangedItme {
            get {
                return this.changedItmeField;
            }
            set {
                this.changedItmeField = value;
            }
        }
        
        public uint CodecType {
            get {
                return this.codecTypeField;
            }
            set {
                this.codecTypeField = value;
            }
        }
        
        public ushort QualityCount {
            get {
                return this.qualityCountField;
            }
            set {
                this.qualityCountField = value;
            }
        }
        
        public ushort QualityValue {
            get {
                return this.qualityValueField;
            }
            set {
                this.qualityValueField = value;
            }
        }
        
        public ushort CompressionCount {
            get {
                return this.compressionCountField;
            }
            set {
                this.compressionCountField = value;
            }
        }
        
        public ushort CompressionValue {
            get {
                return this.compressionValueField;
            }
            set {
                this.compressionValueField = value;
            }
        }
        
        public ushort FrameRateValue {
            get {
                return this.frameRateValueField;
            }
            set {
                this.frameRateValueField = value;
            }
        }
        
        public ushort BitrateControlCount {
            get {
                return this.bitrateControlCountField;
            }
            set {
                this.bitrateControlCountField = value;
            }
        }
        
        public ushort BitrateControlValue {
            get {
                return this.bitrateControlValueField;
            }
            set {
                this.bitrateControlValueField = value;
            }
        }
        
        public ushort BitrateValue {
            get {
                return this.bitrateValueField;
            }
            set {
                this.bitrateValueField = value;
            }
        }
        
        public ushort GopSizeMin {
            get {
                return this.gopSizeMinField;
            }
            set {
                this.gopSizeMinField = value;
            }
        }
        
        public ushort GopSizeMax {
            get {
                return this.gopSizeMaxField;
            }
            set {
                this.gopSizeMaxField = value;
            }
        }
        
        public ushort GopSizeValue {
            get {
                return this.gopSizeValueField;
            }
            set {
                this.gopSizeValueField = value;
            }
        }
        
        public ushort ResolutionInfoCount {
            get {
                return this.resolutionInfoCountField;
            }
            set {
                this.resolutionInfoCountField = value;
            }
        }
        
        public ushort ResolutionInofValue {
            get {
                return this.resolutionInofValueField;
            }
            set {
                this.resolutionInofValueField = value;
            }
        }
        
        public ushort ProfileMode {
            get {
                return this.profileModeField;
            }
            set {
                this.profileModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MsResolution")]
        public MsResolution[] MsResolution {
            get {
                return this.msResolutionField;
            }
            set {
                this.msResolutionField = value;
            }
        }
    }
}
