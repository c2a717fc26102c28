/*
 * Byte write modes: any write, decrement only, increment only, or 0x03 as invalid.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum WriteExceptionMode : byte
    {
        AnyWrite = 0X00,
        OnlyDecremential = 0X01,
        OnlyIncremential = 0X02,
        InvalidMode = 0X03
    }
}
