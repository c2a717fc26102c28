/*
 * Byte codes 0 to 3 with no Flags attribute; each value names one on or off choice, either for the
 * stamp or for WrpWrcRc.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum DataAndAccessSegmentCrcFlags : byte
    {
        [LegicMediaCompatible]
        StampOn     = 0,
        [LegicMediaCompatible]
        StampOff    = 0x1,
        [LegicMediaCompatible]
        WrpWrcRcOn  = 0x2,
        [LegicMediaCompatible]
        WrpWrcRcOff = 0x3,
    }
}
