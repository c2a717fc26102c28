/*
 * Byte codes 0 to 2 that tell where the Cn value comes from: data, stamp or manual entry.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum CustomIdentSegmentCnDataSource : byte
    {
        [LegicMediaCompatible]
        Data    = 0,
        [LegicMediaCompatible]
        Stamp   = 0x1,
        [LegicMediaCompatible]
        Manual  = 0x2,
    }
}
