/*
 * Byte key usages whose XmlEnum names are their decimal values, so XML serialization writes 0, 16
 * or 32 instead of the member names.
 */
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum ClassicAppKeyUsage : byte
    {
        [MediaCompatible]
        [XmlEnum("0")]
        SkArios = 0,
        [MediaCompatible]
        [XmlEnum("16")]
        SkClassicA = 16,
        [MediaCompatible]
        [XmlEnum("32")]
        SkClassicB = 32,
    }
}
