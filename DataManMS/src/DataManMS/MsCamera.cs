namespace DataManMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class MsCamera {
        
        private MsUnit msUnitField;
        
        private MsDevice msDeviceField;
        
        private string oIDField;
        
        private string nOIDField;
        
        private string dbGuidField;
        
        private string dbParentGuidField;
        
        private uint unitCapField;
        
        private uint unitCap2Field;
        
        private uint unitCap3Field;
        
        private uint unitCap4Field;
        
        private uint ptzCapField;
        
        private uint ptzCap2Field;
        
        private uint playCapField;
        
        private uint speedCapField;
        
        private uint speedSlowCapField;
        
        private uint videoOnField;
        
        private uint audioOnField;
        
        private uint covertOnField;
        
        private uint audioRecOnField;
        
        private uint scheduleUidField;
        
        private string scheduleGuidField;
        
        private uint recTypeField;
        
        private uint isStartmanualField;
        
        private uint motionPreField;
        
        private uint motionPostField;
        
        private uint alarmPreField;
        
        private uint alarmPostField;
        
        private uint vLossPreField;
        
        private uint ivPreField;
        
        private uint ivPostField;
        
        private uint audioPreField;
        
        private uint audioPostField;
        
        private uint usabelAlarmInCountField;
        
        private uint eventDurationField;
        
        private uint videoSourceCountField;
        
        private uint liveVideoSource1Field;
        
        private uint liveVideoSource2Field;
        
        private uint recordVideoSourceField;
        
        private uint mobileVideoSourceField;
        
        private uint recordVideoSource2Field;
        
        private uint normalResolutionField;
        
        private uint normalQualityField;
        
        private uint normalFrameRateField;
        
        private uint resolutionCapField;
        
        private uint frameRateCapField;
        
        private uint qualityCapField;
        
        private uint normalRecFrameTypeField;
        
        private uint normalRecFpsField;
        
        private uint eventRecFrameTypeField;
        
        private uint eventRecFpsField;
        
        private uint normalRecMaxFrameTypeField;
        
        private uint normalRecMaxFpsField;
        
        private uint eventRecMaxFrameTypeField;
        
        private uint eventRecMaxFpsField;
        
        private uint diskField;
        
        private uint archiveDiskField;
        
        private uint activateIndexField;
        
        private uint videoCodecField;
        
        private uint audioCodecField;
        
        private uint audioEncoderField;
        
        private uint talkSampleRateField;
        
        private uint talkBitsPerSampleField;
        
        private uint talkBitsPerSample1Field;
        
        private uint talkChannelField;
        
        private uint talkFrameSizeField;
        
        private uint scheduleRomoteBackupUidField;
        
        private uint recAutoDelDurationField;
        
        private string remoteNameField;
        
        private string remoteModelField;
        
        private uint currentDiskField;
        
        private uint currentDiskWriteBandWidthField;
        
        private uint changedActivateField;
        
        private uint eventStatusField;
        
        private uint talkStatusField;
        
        private uint recExpHourField;
        
        private uint bitrateField;
        
        private uint edgeStorageBackupOnField;
        
        private uint recEncryptOnField;
        
        private uint eventRecOnField;
        
        private string innerOIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public MsUnit MsUnit {
            get {
                return this.msUnitField;
            }
            set {
                this.msUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public MsDevice MsDevice {
            get {
                return this.msDeviceField;
            }
            set {
                this.msDeviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string OID {
            get {
                return this.oIDField;
            }
            set {
                this.oIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string NOID {
            get {
                return this.nOIDField;
            }
            set {
                this.nOIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DbGuid {
            get {
                return this.dbGuidField;
            }
            set {
                this.dbGuidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string DbParentGuid {
            get {
                return this.dbParentGuidField;
            }
            set {
                this.dbParentGuidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public uint UnitCap {
            get {
                return this.unitCapField;
            }
            set {
                this.unitCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public uint UnitCap2 {
            get {
                return this.unitCap2Field;
            }
            set {
                this.unitCap2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public uint UnitCap3 {
            get {
                return this.unitCap3Field;
            }
            set {
                this.unitCap3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public uint UnitCap4 {
            get {
                return this.unitCap4Field;
            }
            set {
                this.unitCap4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public uint PtzCap {
            get {
                return this.ptzCapField;
            }
            set {
                this.ptzCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public uint PtzCap2 {
            get {
                return this.ptzCap2Field;
            }
            set {
                this.ptzCap2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public uint PlayCap {
            get {
                return this.playCapField;
            }
            set {
                this.playCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public uint SpeedCap {
            get {
                return this.speedCapField;
            }
            set {
                this.speedCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public uint SpeedSlowCap {
            get {
                return this.speedSlowCapField;
            }
            set {
                this.speedSlowCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public uint VideoOn {
            get {
                return this.videoOnField;
            }
            set {
                this.videoOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public uint AudioOn {
            get {
                return this.audioOnField;
            }
            set {
                this.audioOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public uint CovertOn {
            get {
                return this.covertOnField;
            }
            set {
                this.covertOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public uint AudioRecOn {
            get {
                return this.audioRecOnField;
            }
            set {
                this.audioRecOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public uint ScheduleUid {
            get {
                return this.scheduleUidField;
            }
            set {
                this.scheduleUidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string ScheduleGuid {
            get {
                return this.scheduleGuidField;
            }
            set {
                this.scheduleGuidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public uint RecType {
            get {
                return this.recTypeField;
            }
            set {
                this.recTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public uint IsStartmanual {
            get {
                return this.isStartmanualField;
            }
            set {
                this.isStartmanualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public uint MotionPre {
            get {
                return this.motionPreField;
            }
            set {
                this.motionPreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public uint MotionPost {
            get {
                return this.motionPostField;
            }
            set {
                this.motionPostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public uint AlarmPre {
            get {
                return this.alarmPreField;
            }
            set {
                this.alarmPreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public uint AlarmPost {
            get {
                return this.alarmPostField;
            }
            set {
                this.alarmPostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public uint VLossPre {
            get {
                return this.vLossPreField;
            }
            set {
                this.vLossPreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public uint IvPre {
            get {
                return this.ivPreField;
            }
            set {
                this.ivPreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public uint IvPost {
            get {
                return this.ivPostField;
            }
            set {
                this.ivPostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public uint AudioPre {
            get {
                return this.audioPreField;
            }
            set {
                this.audioPreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public uint AudioPost {
            get {
                return this.audioPostField;
            }
            set {
                this.audioPostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public uint UsabelAlarmInCount {
            get {
                return this.usabelAlarmInCountField;
            }
            set {
                this.usabelAlarmInCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public uint EventDuration {
            get {
                return this.eventDurationField;
            }
            set {
                this.eventDurationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public uint VideoSourceCount {
            get {
                return this.videoSourceCountField;
            }
            set {
                this.videoSourceCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public uint LiveVideoSource1 {
            get {
                return this.liveVideoSource1Field;
            }
            set {
                this.liveVideoSource1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public uint LiveVideoSource2 {
            get {
                return this.liveVideoSource2Field;
            }
            set {
                this.liveVideoSource2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public uint RecordVideoSource {
            get {
                return this.recordVideoSourceField;
            }
            set {
                this.recordVideoSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public uint MobileVideoSource {
            get {
                return this.mobileVideoSourceField;
            }
            set {
                this.mobileVideoSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public uint RecordVideoSource2 {
            get {
                return this.recordVideoSource2Field;
            }
            set {
                this.recordVideoSource2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public uint NormalResolution {
            get {
                return this.normalResolutionField;
            }
            set {
                this.normalResolutionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public uint NormalQuality {
            get {
                return this.normalQualityField;
            }
            set {
                this.normalQualityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public uint NormalFrameRate {
            get {
                return this.normalFrameRateField;
            }
            set {
                this.normalFrameRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public uint ResolutionCap {
            get {
                return this.resolutionCapField;
            }
            set {
                this.resolutionCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public uint FrameRateCap {
            get {
                return this.frameRateCapField;
            }
            set {
                this.frameRateCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public uint QualityCap {
            get {
                return this.qualityCapField;
            }
            set {
                this.qualityCapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=46)]
        public uint NormalRecFrameType {
            get {
                return this.normalRecFrameTypeField;
            }
            set {
                this.normalRecFrameTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=47)]
        public uint NormalRecFps {
            get {
                return this.normalRecFpsField;
            }
            set {
                this.normalRecFpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=48)]
        public uint EventRecFrameType {
            get {
                return this.eventRecFrameTypeField;
            }
            set {
                this.eventRecFrameTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=49)]
        public uint EventRecFps {
            get {
                return this.eventRecFpsField;
            }
            set {
                this.eventRecFpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=50)]
        public uint NormalRecMaxFrameType {
            get {
                return this.normalRecMaxFrameTypeField;
            }
            set {
                this.normalRecMaxFrameTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=51)]
        public uint NormalRecMaxFps {
            get {
                return this.normalRecMaxFpsField;
            }
            set {
                this.normalRecMaxFpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=52)]
        public uint EventRecMaxFrameType {
            get {
                return this.eventRecMaxFrameTypeField;
            }
            set {
                this.eventRecMaxFrameTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=53)]
        public uint EventRecMaxFps {
            get {
                return this.eventRecMaxFpsField;
            }
            set {
                this.eventRecMaxFpsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=54)]
        public uint Disk {
            get {
                return this.diskField;
            }
            set {
                this.diskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=55)]
        public uint ArchiveDisk {
            get {
                return this.archiveDiskField;
            }
            set {
                this.archiveDiskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=56)]
        public uint ActivateIndex {
            get {
                return this.activateIndexField;
            }
            set {
                this.activateIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=57)]
        public uint VideoCodec {
            get {
                return this.videoCodecField;
            }
            set {
                this.videoCodecField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=58)]
        public uint AudioCodec {
            get {
                return this.audioCodecField;
            }
            set {
                this.audioCodecField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=59)]
        public uint AudioEncoder {
            get {
                return this.audioEncoderField;
            }
            set {
                this.audioEncoderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=60)]
        public uint TalkSampleRate {
            get {
                return this.talkSampleRateField;
            }
            set {
                this.talkSampleRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=61)]
        public uint TalkBitsPerSample {
            get {
                return this.talkBitsPerSampleField;
            }
            set {
                this.talkBitsPerSampleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TalkBitsPerSample", Order=62)]
        public uint TalkBitsPerSample1 {
            get {
                return this.talkBitsPerSample1Field;
            }
            set {
                this.talkBitsPerSample1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=63)]
        public uint TalkChannel {
            get {
                return this.talkChannelField;
            }
            set {
                this.talkChannelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=64)]
        public uint TalkFrameSize {
            get {
                return this.talkFrameSizeField;
            }
            set {
                this.talkFrameSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=65)]
        public uint ScheduleRomoteBackupUid {
            get {
                return this.scheduleRomoteBackupUidField;
            }
            set {
                this.scheduleRomoteBackupUidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=66)]
        public uint RecAutoDelDuration {
            get {
                return this.recAutoDelDurationField;
            }
            set {
                this.recAutoDelDurationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=67)]
        public string RemoteName {
            get {
                return this.remoteNameField;
            }
            set {
                this.remoteNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=68)]
        public string RemoteModel {
            get {
                return this.remoteModelField;
            }
            set {
                this.remoteModelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=69)]
        public uint CurrentDisk {
            get {
                return this.currentDiskField;
            }
            set {
                this.currentDiskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=70)]
        public uint CurrentDiskWriteBandWidth {
            get {
                return this.currentDiskWriteBandWidthField;
            }
            set {
                this.currentDiskWriteBandWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=71)]
        public uint ChangedActivate {
            get {
                return this.changedActivateField;
            }
            set {
                this.changedActivateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=72)]
        public uint EventStatus {
            get {
                return this.eventStatusField;
            }
            set {
                this.eventStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=73)]
        public uint TalkStatus {
            get {
                return this.talkStatusField;
            }
            set {
                this.talkStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=74)]
        public uint RecExpHour {
            get {
                return this.recExpHourField;
            }
            set {
                this.recExpHourField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=75)]
        public uint Bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=76)]
        public uint EdgeStorageBackupOn {
            get {
                return this.edgeStorageBackupOnField;
            }
            set {
                this.edgeStorageBackupOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=77)]
        public uint RecEncryptOn {
            get {
                return this.recEncryptOnField;
            }
            set {
                this.recEncryptOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=78)]
        public uint EventRecOn {
            get {
                return this.eventRecOnField;
            }
            set {
                this.eventRecOnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=79)]
        public string InnerOID {
            get {
                return this.innerOIDField;
            }
            set {
                this.innerOIDField = value;
            }
        }
    }
}
