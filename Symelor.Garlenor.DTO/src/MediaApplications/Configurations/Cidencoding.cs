/*
 * Card ID encodings in which codes 3 and 4 extend the ASCII, Hex and BCD values shared with the
 * thin CidEncoding.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    public enum CidEncoding
    {
        ASCII = 0x0,
        Hex = 0x1,
        BCD = 0x2,
        KSW_9x12_Clear = 0x3,
        Legic_9x12_Clear = 0x4
    }
}
