/*
 * Byte line codes in which N, T and U are 1 to 3 and E100 to E300 are 0x10 to 0x30.
 */
namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    public enum ActuatorLine : byte
    {
        NLine = 0x01,
        TLine = 0x02,
        ULine = 0x03,
        E100 = 0x10,
        E200 = 0x20,
        E300 = 0x30
    }
}
