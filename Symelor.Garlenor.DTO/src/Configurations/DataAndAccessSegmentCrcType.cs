/*
 * Byte codes 0 to 2 that choose no CRC check, an 8-bit CRC or a 16-bit CRC.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum DataAndAccessSegmentCrcType : byte
    {
        [LegicMediaCompatible]
        NoCrcCheck  = 0,
        [LegicMediaCompatible]
        Crc8Bit     = 0x1,
        [LegicMediaCompatible]
        Crc16Bit    = 0x2,
    }
}
