/*
 * Byte codes for identifier kinds: media UIDs, site-key CIDs, serial, card, LEGIC, KTN and
 * Bluetooth formats, with two sentinels at the top of the byte range.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    public enum UidType : byte
    {
        /// <summary>
        /// Site key slots 0 to 7 map to values 2 to 9.
        /// </summary>
        UidSymelorMedia = 0,
        UidForeignMedia = 1,
        CidSiteKey0 = 2,
        CidSiteKey1 = 3,
        CidSiteKey2 = 4,
        CidSiteKey3 = 5,
        CidSiteKey4 = 6,
        CidSiteKey5 = 7,
        CidSiteKey6 = 8,
        CidSiteKey7 = 9,
        /// <summary>
        /// Value 10 accepts any site key.
        /// </summary>
        CidAnySiteKey = 10,
        SerialNumber = 11,
        CardNumberFormat1 = 12,
        CardNumberFormat2 = 13,
        LegicNumberFormat1 = 14,
        LegicNumberFormat2 = 15,
        LegicNumberFormat3 = 16,
        LegicNumberFormat4 = 17,
        LegicNumberFormat5 = 18,
        LegicNumberFormat6 = 19,
        LegicNumberFormat7 = 20,
        KTNNumber = 21,
        BluetoothUid = 22,
        /// <summary>
        /// Unknown at 0xFE and NotSet at 0xFF are separate values, and neither overlaps the 0 to 22
        /// range of real codes.
        /// </summary>
        Unknown = 0xFE,
        UidMediaUnknown = Unknown,
        NotSet = 0xFF,
        Uid = UidSymelorMedia,
        UidProgrammingmedium = UidSymelorMedia,
        UidUsermedium = UidForeignMedia,
    }
}
