namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum CrcFlagsPrime
    {
        AllOff = 0,
        StampOn = 1,
        WrpWrcRcOn = 2,
        AllOn = 3,
    }
}
