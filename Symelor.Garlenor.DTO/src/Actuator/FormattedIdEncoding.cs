/*
 * Byte codes 0 to 5 that name how a formatted id is encoded.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    public enum FormattedIdEncoding : byte
    {
        ASCII = 0,
        ASCIINum = 1,
        BCD = 2,
        Hex = 3,
        HexReal = 4,
        ZeroFill = 5,
    }
}
