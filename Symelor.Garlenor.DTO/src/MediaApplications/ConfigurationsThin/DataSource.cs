namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DataSource
    {
        Data = 0,
        Stamp = 1,
        Manual = 2,
    }
}
