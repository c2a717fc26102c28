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
        CardLinkServiceART = 0x04
    }
}
