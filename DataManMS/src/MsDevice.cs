[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsDevice {
    
    private MsUnit msUnitField;
    
    private MsTimeZoneInfo msTimeZoneInfoField;
    
    private string oIDField;
    
    private string dbGuidField;
    
    private string dbParentGuidField;
    
    private uint unitCapField;
    
    private uint unitCap2Field;
    
    private uint unitCap3Field;
    
    private uint unitCap4Field;
    
    private string vendorNameField;
    
    private string modelNameField;
    
    private string versionField;
    
    private uint addressTypeField;
    
    private string mACAddressField;
    
    private string addressField;
    
    private uint devicePortField;
    
    private uint hTTPPortField;
    
    private string userIDField;
    
    private string passwordField;
    
    private string ddnsIDField;
    
    private uint encField;
    
    private uint priorityField;
    
    private string displayNameField;
    
    private uint protocolTypeField;
    
    private uint deviceProtocolTypeField;
    
    private string address2Field;
    
    private string licenseKeyField;
    
    private string setupURIField;

    public MsUnit MsUnit {
        get {
            return this.msUnitField;
        }
        set {
            this.msUnitField = value;
        }
    }
    
    public MsTimeZoneInfo MsTimeZoneInfo {
        get {
            return this.msTimeZoneInfoField;
        }
        set {
            this.msTimeZoneInfoField = value;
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
    
    public string VendorName {
        get {
            return this.vendorNameField;
        }
        set {
            this.vendorNameField = value;
        }
    }
    
    public string ModelName {
        get {
            return this.modelNameField;
        }
        set {
            this.modelNameField = value;
        }
    }
    
    public string Version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
    
    public uint AddressType {
        get {
            return this.addressTypeField;
        }
        set {
            this.addressTypeField = value;
        }
    }
    
    public string MACAddress {
        get {
            return this.mACAddressField;
        }
        set {
            this.mACAddressField = value;
        }
    }
    
    public string Address {
        get {
            return this.addressField;
        }
        set {
            this.addressField = value;
        }
    }
    
    public uint DevicePort {
        get {
            return this.devicePortField;
        }
        set {
            this.devicePortField = value;
        }
    }
    
    public uint HTTPPort {
        get {
            return this.hTTPPortField;
        }
        set {
            this.hTTPPortField = value;
        }
    }
    
    public string UserID {
        get {
            return this.userIDField;
        }
        set {
            this.userIDField = value;
        }
    }
    
    public string Password {
        get {
            return this.passwordField;
        }
        set {
            this.passwordField = value;
        }
    }
    
    public string DdnsID {
        get {
            return this.ddnsIDField;
        }
        set {
            this.ddnsIDField = value;
        }
    }
    
    public uint Enc {
        get {
            return this.encField;
        }
        set {
            this.encField = value;
        }
    }
    
    public uint Priority {
        get {
            return this.priorityField;
        }
        set {
            this.priorityField = value;
        }
    }
    
    public string DisplayName {
        get {
            return this.displayNameField;
        }
        set {
            this.displayNameField = value;
        }
    }
    
    public uint ProtocolType {
        get {
            return this.protocolTypeField;
        }
        set {
            this.protocolTypeField = value;
        }
    }
    
    public uint DeviceProtocolType {
        get {
            return this.deviceProtocolTypeField;
        }
        set {
            this.deviceProtocolTypeField = value;
        }
    }
    
    public string Address2 {
        get {
            return this.address2Field;
        }
        set {
            this.address2Field = value;
        }
    }
    
    public string LicenseKey {
        get {
            return this.licenseKeyField;
        }
        set {
            this.licenseKeyField = value;
        }
    }
    
    public string SetupURI {
        get {
            return this.setupURIField;
        }
        set {
            this.setupURIField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsTimeZoneInfo {
    
    private int biasField;
    
    private string standardNameField;
    
    private MsStandardDate msStandardDateField;
    
    private int standardBiasField;
    
    private string daylightNameField;
    
    private MsDayLightDate msDayLightDateField;
    
    private int daylightBiasField;

    public int Bias {
        get {
            return this.biasField;
        }
        set {
            this.biasField = value;
        }
    }
    
    public string StandardName {
        get {
            return this.standardNameField;
        }
        set {
            this.standardNameField = value;
        }
    }
    
    public MsStandardDate MsStandardDate {
        get {
            return this.msStandardDateField;
        }
        set {
            this.msStandardDateField = value;
        }
    }
    
    public int StandardBias {
        get {
            return this.standardBiasField;
        }
        set {
            this.standardBiasField = value;
        }
    }
    
    public string DaylightName {
        get {
            return this.daylightNameField;
        }
        set {
            this.daylightNameField = value;
        }
    }
    
    public MsDayLightDate MsDayLightDate {
        get {
            return this.msDayLightDateField;
        }
        set {
            this.msDayLightDateField = value;
        }
    }
    
    public int DaylightBias {
        get {
            return this.daylightBiasField;
        }
        set {
            this.daylightBiasField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsStandardDate {
    
    private ushort yearField;
    
    private ushort monthField;
    
    private ushort dayofWeekField;
    
    private ushort dayField;
    
    private ushort hourField;
    
    private ushort minuteField;
    
    private ushort secondField;
    
    private ushort millisecondsField;

    public ushort Year {
        get {
            return this.yearField;
        }
        set {
            this.yearField = value;
        }
    }
    
    public ushort Month {
        get {
            return this.monthField;
        }
        set {
            this.monthField = value;
        }
    }
    
    public ushort DayofWeek {
        get {
            return this.dayofWeekField;
        }
        set {
            this.dayofWeekField = value;
        }
    }
    
    public ushort Day {
        get {
            return this.dayField;
        }
        set {
            this.dayField = value;
        }
    }
    
    public ushort Hour {
        get {
            return this.hourField;
        }
        set {
            this.hourField = value;
        }
    }
    
    public ushort Minute {
        get {
            return this.minuteField;
        }
        set {
            this.minuteField = value;
        }
    }
    
    public ushort Second {
        get {
            return this.secondField;
        }
        set {
            this.secondField = value;
        }
    }
    
    public ushort Milliseconds {
        get {
            return this.millisecondsField;
        }
        set {
            this.millisecondsField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class MsDayLightDate {
    
    private ushort yearField;
    
    private ushort monthField;
    
    private ushort dayofWeekField;
    
    private ushort dayField;
    
    private ushort hourField;
    
    private ushort minuteField;
    
    private ushort secondField;
    
    private ushort millisecondsField;

    public ushort Year {
        get {
            return this.yearField;
        }
        set {
            this.yearField = value;
        }
    }
    
    public ushort Month {
        get {
            return this.monthField;
        }
        set {
            this.monthField = value;
        }
    }
    
    public ushort DayofWeek {
        get {
            return this.dayofWeekField;
        }
        set {
            this.dayofWeekField = value;
        }
    }
    
    public ushort Day {
        get {
            return this.dayField;
        }
        set {
            this.dayField = value;
        }
    }
    
    public ushort Hour {
        get {
            return this.hourField;
        }
        set {
            this.hourField = value;
        }
    }
    
    public ushort Minute {
        get {
            return this.minuteField;
        }
        set {
            this.minuteField = value;
        }
    }
    
    public ushort Second {
        get {
            return this.secondField;
        }
        set {
            this.secondField = value;
        }
    }
    
    public ushort Milliseconds {
        get {
            return this.millisecondsField;
        }
        set {
            this.millisecondsField = value;
        }
    }
}
