namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum CrcType
    {
        NoCrcCheck = 0,
        Crc8Bit = 1,
        Crc16Bit = 2,
    }
}
