namespace Symelor.Garlenor.DTO.MediaApplications.ConfigurationsThin
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ClassicAppKeyUsage
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0 = 0,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("16")]
        Item16 = 1,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("32")]
        Item32 = 2,
    }
}
