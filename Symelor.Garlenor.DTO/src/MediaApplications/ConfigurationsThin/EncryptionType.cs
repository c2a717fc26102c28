namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum EncryptionType
    {
        Plain = 0,

        Macing = 1,

        Full3Des = 2,

        FullyEnciphered = 3,
    }
}
