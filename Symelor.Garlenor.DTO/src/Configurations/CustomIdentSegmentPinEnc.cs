/*
 * Byte codes 0 to 2 for how the Pin value is encoded: hex, ASCII or BCD.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum CustomIdentSegmentPinEnc : byte
    {
        [LegicMediaCompatible]
        Hex     = 0,
        [LegicMediaCompatible]
        Ascii   = 0x1,
        [LegicMediaCompatible]
        Bcd     = 0x2,
    }
}
