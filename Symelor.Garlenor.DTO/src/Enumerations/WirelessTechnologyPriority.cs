/*
 * Each value N names the same technology as the WirelessTechnology flag 1 << N, so Iso14443A is 2
 * here and 0x04 there.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum WirelessTechnologyPriority : byte
    {
        LegicPrime = 0X00,
        Iso15693 = 0X01,
        Iso14443A = 0X02,
        Iso14443B = 0X03,
        InsideContactless = 0X04,
        Felica = 0X05,
    }
}
