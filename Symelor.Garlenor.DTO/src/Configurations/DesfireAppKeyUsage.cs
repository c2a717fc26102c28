/*
 * Byte key usages that XmlEnum writes to XML as their decimal values 0, 48 and 64, not as member
 * names.
 */
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum DesfireAppKeyUsage : byte
    {
        [MediaCompatible]
        [XmlEnum("0")]
        SkArios = 0,
        [MediaCompatible]
        [XmlEnum("48")]
        SkDesfireRw = 48,
        [MediaCompatible]
        [XmlEnum("64")]
        SkDesfireR = 64,
    }
}
