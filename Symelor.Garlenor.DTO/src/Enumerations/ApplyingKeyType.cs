/*
 * Byte key selectors: site key indexes 0 to 7, KCA at 8, AnySiteKeyIndex at 14 and
 * UserMediaKeyIndex0 at 15, which leaves 9 to 13 unused. XmlEnum writes the index members as plain
 * digits, and SiteKey3 is an alias of index 3.
 */
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum ApplyingKeyType : byte
    {
        [XmlEnum("0")] SiteKeyIndex0 = 0,
        [XmlEnum("1")] SiteKeyIndex1 = 1,
        [XmlEnum("2")] SiteKeyIndex2 = 2,
        [XmlEnum("3")] SiteKeyIndex3 = 3,
        [XmlEnum("4")] SiteKeyIndex4 = 4,
        [XmlEnum("5")] SiteKeyIndex5 = 5,
        [XmlEnum("6")] SiteKeyIndex6 = 6,
        [XmlEnum("7")] SiteKeyIndex7 = 7,
        [XmlEnum("KCA")] KCA = 8,
        [XmlEnum("AnySiteKeyIndex")] AnySiteKeyIndex = 14,
        [XmlEnum("UserMediaKeyIndex0")] UserMediaKeyIndex0 = 15,
        SiteKey3 = SiteKeyIndex3,
    }
}
