/*
 * Classifies each Mifare Classic block as manufacturer data, a MAD part, a sector trailer or data.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    public enum ClassicBlockType
    {
        ManufacturerData, // 0
        MadPart1, // 1
        MadPart2, // 2
        MadPart3, // 3
        SectorTrailer, // 4
        Data // 5
    }
}
