namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum SubDividedSegmentPartType
    {
        DataSegment = 0,
        ActuatorStatusSegment = 1,
        AdvantidSegment = 2,
        CardlinkSegment = 3,
        IdentificationSegment = 4,
        KghSegment = 5,
        TracebackSegment = 6,
        LockerlockSegment = 7,
        BiometricSegment = 8,
        FreeSelectionSegment = 9,
        OssSegment = 10,
    }
}
