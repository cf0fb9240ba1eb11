namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsResolution {
        
        private ushort widthField;
        
        private ushort heightField;
        
        private ushort framerateMaxField;
        
        private ushort bitrateCbrMinField;
        
        private ushort bitrateCbrMaxField;
        
        private ushort bitrateVbrMinField;
        
        private ushort bitrateVbrMaxField;
        
        private ushort bitrateCbrDefaultField;
        
        private ushort bitrateVbrDefaultField;
        
        public ushort Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        public ushort Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
        
        public ushort FramerateMax {
            get {
                return this.framerateMaxField;
            }
            set {
                this.framerateMaxField = value;
            }
        }
        
        public ushort BitrateCbrMin {
            get {
                return this.bitrateCbrMinField;
            }
            set {
                this.bitrateCbrMinField = value;
            }
        }
        
        public ushort BitrateCbrMax {
            get {
                return this.bitrateCbrMaxField;
            }
            set {
                this.bitrateCbrMaxField = value;
            }
        }
        
        public ushort BitrateVbrMin {
            get {
                return this.bitrateVbrMinField;
            }
            set {
                this.bitrateVbrMinField = value;
            }
        }
        
        public ushort BitrateVbrMax {
            get {
                return this.bitrateVbrMaxField;
            }
            set {
                this.bitrateVbrMaxField = value;
            }
        }
        
        public ushort BitrateCbrDefault {
            get {
                return this.bitrateCbrDefaultField;
            }
            set {
                this.bitrateCbrDefaultField = value;
            }
        }
        
        public ushort BitrateVbrDefault {
            get {
                return this.bitrateVbrDefaultField;
            }
            set {
                this.bitrateVbrDefaultField = value;
            }
        }
    }
}
