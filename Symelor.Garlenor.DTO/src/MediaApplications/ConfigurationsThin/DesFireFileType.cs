namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum DesFireFileType
    {
        Data = 0,
        Backup = 1,
        Value = 2,
        LinearRecord = 3,
        CyclicRecord = 4,
    }
}
