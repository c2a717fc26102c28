/*
 * Byte codes with single-bit values 0x01, 0x02 and 0x04 but no Flags attribute; only None carries
 * the PD1460 marker.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum CryptoType : byte
    {
        [PD1364Compatible] [PD1460Compatible]  None = 0x00,
        [PD1364Compatible] Default = 0x01,
        [PD1364Compatible] User = 0x02,
        [PD1364Compatible] Uid = 0x04
    }
}
