/*
 * Byte codes for transponder types. The values are sparse, from 0x01 to 0x70, so an arbitrary cast
 * byte may not match any member.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum TxpType : byte
    {
        MIM022 = 0x01,
        MIM256 = 0x03,
        MIM1024 = 0x04,
        ISO15693 = 0x20,
        ATC1024_MV110 = 0x22,
        ATC128_MV210__ATC256_MV210 = 0x25,
        ClientTxp = 0x26,
        ISO14443A = 0x40,
        ATC2048_MP110 = 0x42,
        ATC512_MP110 = 0x43,
        ATC4096_MP310 = 0x60,
        ATC4096_MP311 = 0x63,
        AFS4096_JP10 = 0x70
    }
}
