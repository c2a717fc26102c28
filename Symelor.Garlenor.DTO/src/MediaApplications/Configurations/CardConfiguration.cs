using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Generic card configuration
    /// </summary>
    [System.Serializable]
    [XmlInclude(typeof(MifareCardConfiguration))]
    [XmlInclude(typeof(LegicCardConfiguration))]
    public class CardConfiguration
    {
    }
}
