namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum SegmentEncryption
    {
        LegicEncryption = 0,
        DesEncryption = 1,
        TripleDesEncryption = 2,
        AES128Encryption = 3,
        AES256Encryption = 4,
    }
}
