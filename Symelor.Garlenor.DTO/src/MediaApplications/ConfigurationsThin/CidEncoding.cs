namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum CidEncoding
    {
        ASCII = 0,
        Hex = 1,
        BCD = 2,
    }
}
