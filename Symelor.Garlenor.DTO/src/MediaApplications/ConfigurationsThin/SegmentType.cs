namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum SegmentType
    {
        Undefined = 0,
        GAM = 1,
        SAM = 2,
        IAM = 3,
        XAM = 4,
        Data = 5,
        LegicAccess = 6,
    }
}
