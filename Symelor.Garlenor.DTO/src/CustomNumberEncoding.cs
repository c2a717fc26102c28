/*
 * Int codes 0 to 2 for ASCII, hex or BCD number encoding.
 */
namespace Symelor.Garlenor.DTO
{
    public enum CustomNumberEncoding : int
    {
        ASCII = 0,
        Hex = 1,
        BCD = 2
    }
}
