/*
 * Adds CRC settings shared by data and LEGIC access segments. The XmlInclude list lets
 * XmlSerializer write and read any listed subclass through a member typed as this base, recording
 * the concrete type. XmlSerializer rejects a subclass that is not listed.
 */
using System;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    [XmlInclude(typeof(DataSegment))]
    [XmlInclude(typeof(LegicAccessSegment))]
    [XmlInclude(typeof(ActuatorStatusSegment))]
    [XmlInclude(typeof(AdvantIDSegment))]
    [XmlInclude(typeof(CardLinkSegment))]
    [XmlInclude(typeof(IdentificationSegment))]
    [XmlInclude(typeof(KGHSegment))]
    [XmlInclude(typeof(SubDividedSegment))]
    [XmlInclude(typeof(TracebackSegment))]
    [XmlInclude(typeof(LockerLockSegment))]
    [XmlInclude(typeof(FreeSelectionSegment))]
    [XmlInclude(typeof(OSSSegment))]
    [XmlInclude(typeof(BiometricSegment))]
    [XmlInclude(typeof(CustomIdentificationSegment))]
    public abstract class DataAndLegicAccessBaseSegmentType : BaseSegmentType
    {
        public CrcType CrcType { get; set; }
        public CrcFlagsPrime CrcFlagsPrime { get; set; }
        public UInt16 CrcAdress { get; set; }      
    }
}
