/*
 * Byte codes for the card link data structures. Only 0x00 to 0x04 are distinct, and every later
 * member aliases one of them, so a byte read from a card maps to at most five cases.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Byte version codes of card link structures.
    /// </summary>
    public enum DataStructureType : byte
    {
        CardLinkServiceLegic = 0x00,
        CardLinkElolegicV1 = 0x01,
        CardLinkMifareV1 = 0x02,
        CardLinkTemporaryMaster = 0x03,
        CardLinkServiceART = 0x04,
        CardLinkServiceFM1 = CardLinkServiceLegic,
        CardLinkService = CardLinkServiceLegic,
        CardLinkAccess = CardLinkElolegicV1,
        CardLinkAccessPhone = CardLinkMifareV1,
        CardLinkPasspartou = CardLinkServiceART,
        /// <summary>
        /// Service_1_0 and Service_1_1 are 0x00 and 0x04. Access_1_0 and Access_1_1 are 0x01 and
        /// 0x02.
        /// </summary>
        Service_1_0 = CardLinkServiceLegic,
        Access_1_0 = CardLinkElolegicV1,
        Access_1_1 = CardLinkMifareV1,
        TemporaryMaster_1_0 = CardLinkTemporaryMaster,
        Service_1_1 = CardLinkServiceART
    }
}
