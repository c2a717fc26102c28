namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum CustomIdentSegmentPinEnc
    {
        Hex = 0,
        Ascii = 1,
        Bcd = 2,
    }
}
