namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsVideo {
        
        private MsUnit msUnitField;
        
        private string oIDField;
        
        private uint unitCapField;
        
        private uint unitCap2Field;
        
        private uint unitCap3Field;
        
        private uint unitCap4Field;
        
        private uint videoInfoSizeField;
        
        private MsVideoInfo msVideoInfoField;
        
        private uint fisheyeLensTypeField;
        
        private uint fisheyeLensLocationField;
        
        private uint fisheyeViewModeField;
        
        private int existVideoField;
        
        private MsFishEyeSubMenu[] msFishEyeSubMenuField;
        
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
        
        public uint UnitCap {
            get {
                return this.unitCapField;
            }
            set {
                this.unitCapField = value;
            }
        }
        
        public uint UnitCap2 {
            get {
                return this.unitCap2Field;
            }
            set {
                this.unitCap2Field = value;
            }
        }
        
        public uint UnitCap3 {
            get {
                return this.unitCap3Field;
            }
            set {
                this.unitCap3Field = value;
            }
        }
        
        public uint UnitCap4 {
            get {
                return this.unitCap4Field;
            }
            set {
                this.unitCap4Field = value;
            }
        }
        
        public uint VideoInfoSize {
            get {
                return this.videoInfoSizeField;
            }
            set {
                this.videoInfoSizeField = value;
            }
        }
        
        public MsVideoInfo MsVideoInfo {
            get {
                return this.msVideoInfoField;
            }
            set {
                this.msVideoInfoField = value;
            }
        }
        
        public uint FisheyeLensType {
            get {
                return this.fisheyeLensTypeField;
            }
            set {
                this.fisheyeLensTypeField = value;
            }
        }
        
        public uint FisheyeLensLocation {
            get {
                return this.fisheyeLensLocationField;
            }
            set {
                this.fisheyeLensLocationField = value;
            }
        }
        
        public uint FisheyeViewMode {
            get {
                return this.fisheyeViewModeField;
            }
            set {
                this.fisheyeViewModeField = value;
            }
        }
        
        public int ExistVideo {
            get {
                return this.existVideoField;
            }
            set {
                this.existVideoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MsFishEyeSubMenu")]
        public MsFishEyeSubMenu[] MsFishEyeSubMenu {
            get {
                return this.msFishEyeSubMenuField;
            }
            set {
                this.msFishEyeSubMenuField = value;
            }
        }
    }
}
