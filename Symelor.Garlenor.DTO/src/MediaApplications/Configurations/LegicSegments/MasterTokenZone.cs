/*
 * Uint zone values in which NotActive uses the maximum uint, 0xFFFFFFFF.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    public enum MasterTokenZone : uint
    {
        ZoneA = 0,
        ZoneB = 574,
        ZoneC = 830,
        NotActive = 0xFFFFFFFF,
    }
}
