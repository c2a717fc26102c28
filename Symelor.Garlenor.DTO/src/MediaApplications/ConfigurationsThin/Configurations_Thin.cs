namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=true)]
    public class MifareCardConfiguration : CardConfiguration {
        
        private bool includeBadgeConfigurationBySerializingField;
        
        private string nameField;
        
        private SiteConfiguration[] siteConfigurationsField;
        
        private SiteKeyState[] siteKeyStatesField;
        
        /// <remarks/>
        public bool IncludeBadgeConfigurationBySerializing {
            get {
                return this.includeBadgeConfigurationBySerializingField;
            }
            set {
                this.includeBadgeConfigurationBySerializingField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public SiteConfiguration[] SiteConfigurations {
            get {
                return this.siteConfigurationsField;
            }
            set {
                this.siteConfigurationsField = value;
            }
        }
        
        /// <remarks/>
        public SiteKeyState[] SiteKeyStates {
            get {
                return this.siteKeyStatesField;
            }
            set {
                this.siteKeyStatesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SiteConfiguration {
        
        private string nameField;
        
        private ushort siteSchemaVersionField;
        
        private TimeStamp modifiedField;
        
        private int createApplicationCounterField;
        
        private TimeStamp createApplicationExpirationField;
        
        private ApplyingKeyType siteKeyIndexField;
        
        private bool showReadOnlyKeyField;
        
        private byte[] maintenanceKeyField;
        
        private DesFireFile[] desFireFilesField;
        
        private ClassicFile[] classicFilesField;
        
        private DesFireForeignApplication[] desFireForeignApplicationsField;
        
        private ClassicForeignApplication[] classicForeignApplicationsField;
        
        private BadgeConfiguration[] badgeConfigurationsField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public ushort SiteSchemaVersion {
            get {
                return this.siteSchemaVersionField;
            }
            set {
                this.siteSchemaVersionField = value;
            }
        }
        
        /// <remarks/>
        public TimeStamp Modified {
            get {
                return this.modifiedField;
            }
            set {
                this.modifiedField = value;
            }
        }
        
        /// <remarks/>
        public int CreateApplicationCounter {
            get {
                return this.createApplicationCounterField;
            }
            set {
                this.createApplicationCounterField = value;
            }
        }
        
        /// <remarks/>
        public TimeStamp CreateApplicationExpiration {
            get {
                return this.createApplicationExpirationField;
            }
            set {
                this.createApplicationExpirationField = value;
            }
        }
        
        /// <remarks/>
        public ApplyingKeyType SiteKeyIndex {
            get {
                return this.siteKeyIndexField;
            }
            set {
                this.siteKeyIndexField = value;
            }
        }
        
        /// <remarks/>
        public bool ShowReadOnlyKey {
            get {
                return this.showReadOnlyKeyField;
            }
            set {
                this.showReadOnlyKeyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        public byte[] MaintenanceKey {
            get {
                return this.maintenanceKeyField;
            }
            set {
                this.maintenanceKeyField = value;
            }
        }
        
        /// <remarks/>
        public DesFireFile[] DesFireFiles {
            get {
                return this.desFireFilesField;
            }
            set {
                this.desFireFilesField = value;
            }
        }
        
        /// <remarks/>
        public ClassicFile[] ClassicFiles {
            get {
                return this.classicFilesField;
            }
            set {
                this.classicFilesField = value;
            }
        }
        
        /// <remarks/>
        public DesFireForeignApplication[] DesFireForeignApplications {
            get {
                return this.desFireForeignApplicationsField;
            }
            set {
                this.desFireForeignApplicationsField = value;
            }
        }
        
        /// <remarks/>
        public ClassicForeignApplication[] ClassicForeignApplications {
            get {
                return this.classicForeignApplicationsField;
            }
            set {
                this.classicForeignApplicationsField = value;
            }
        }
        
        /// <remarks/>
        public BadgeConfiguration[] BadgeConfigurations {
            get {
                return this.badgeConfigurationsField;
            }
            set {
                this.badgeConfigurationsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TimeStamp {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LegicBadgeConfiguration {
        
        private string nameField;
        
        private BaseSegmentType[] segmentsField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public BaseSegmentType[] Segments {
            get {
                return this.segmentsField;
            }
            set {
                this.segmentsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataAndLegicAccessBaseSegmentType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActuatorStatusSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdvantIDSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CardLinkSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(KGHSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubDividedSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TracebackSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LockerLockSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FreeSelectionSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OSSSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BiometricSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomIdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EDataIdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LegicAccessSegment))]
    public abstract class BaseSegmentType {
        
        private uint idField;
        
        private byte[] stampDataField;
        
        /// <remarks/>
        public uint Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        public byte[] StampData {
            get {
                return this.stampDataField;
            }
            set {
                this.stampDataField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActuatorStatusSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdvantIDSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CardLinkSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(KGHSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubDividedSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TracebackSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LockerLockSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FreeSelectionSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OSSSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BiometricSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomIdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EDataIdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LegicAccessSegment))]
    public abstract class DataAndLegicAccessBaseSegmentType : BaseSegmentType {
        
        private CrcType crcTypeField;
        
        private CrcFlagsPrime crcFlagsPrimeField;
        
        private ushort crcAdressField;
        
        /// <remarks/>
        public CrcType CrcType {
            get {
                return this.crcTypeField;
            }
            set {
                this.crcTypeField = value;
            }
        }
        
        /// <remarks/>
        public CrcFlagsPrime CrcFlagsPrime {
            get {
                return this.crcFlagsPrimeField;
            }
            set {
                this.crcFlagsPrimeField = value;
            }
        }
        
        /// <remarks/>
        public ushort CrcAdress {
            get {
                return this.crcAdressField;
            }
            set {
                this.crcAdressField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActuatorStatusSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdvantIDSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CardLinkSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(KGHSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubDividedSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TracebackSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LockerLockSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FreeSelectionSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OSSSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BiometricSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomIdentificationSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EDataIdentificationSegment))]
    public class DataSegment : DataAndLegicAccessBaseSegmentType {
        
        private SegmentEncryption segmentEncryptionField;
        
        private ushort readOnlyLengthField;
        
        private bool isWholeSegmentReadOnlyField;
        
        private ushort writeReadProtectionKeyLengthField;
        
        private ushort segmentDataLengthField;
        
        private byte[] dataField;
        
        /// <remarks/>
        public SegmentEncryption SegmentEncryption {
            get {
                return this.segmentEncryptionField;
            }
            set {
                this.segmentEncryptionField = value;
            }
        }
        
        /// <remarks/>
        public ushort ReadOnlyLength {
            get {
                return this.readOnlyLengthField;
            }
            set {
                this.readOnlyLengthField = value;
            }
        }
        
        /// <remarks/>
        public bool IsWholeSegmentReadOnly {
            get {
                return this.isWholeSegmentReadOnlyField;
            }
            set {
                this.isWholeSegmentReadOnlyField = value;
            }
        }
        
        /// <remarks/>
        public ushort WriteReadProtectionKeyLength {
            get {
                return this.writeReadProtectionKeyLengthField;
            }
            set {
                this.writeReadProtectionKeyLengthField = value;
            }
        }
        
        /// <remarks/>
        public ushort SegmentDataLength {
            get {
                return this.segmentDataLengthField;
            }
            set {
                this.segmentDataLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute()]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ActuatorStatusSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AdvantIDSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CardLinkSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class IdentificationSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class KGHSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SubDividedSegment : DataSegment {
        
        private SegmentPart[] segmentPartsField;
        
        /// <remarks/>
        public SegmentPart[] SegmentParts {
            get {
                return this.segmentPartsField;
            }
            set {
                this.segmentPartsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SegmentPart {
        
        private ushort offsetField;
        
        private uint lengthField;
        
        private SubDividedSegmentPartType subDividedSegmentPartTypeField;
        
        /// <remarks/>
        public ushort Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }
        
        /// <remarks/>
        public uint Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }
        
        /// <remarks/>
        public SubDividedSegmentPartType SubDividedSegmentPartType {
            get {
                return this.subDividedSegmentPartTypeField;
            }
            set {
                this.subDividedSegmentPartTypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TracebackSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LockerLockSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FreeSelectionSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OSSSegment : DataSegment {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BiometricSegment : DataSegment {
    }
}
