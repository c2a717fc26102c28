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
    }
}
