/*
 * Byte media type codes from 0x7F to 0xFF near the top of the byte range, with 0 for an unset
 * value.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    public enum MediaTypeV3 : byte
    {
        Unkown = 0,
        [PD1364Compatible]
        MasterA = 0x7F,
        [PD1364Compatible]
        MasterB = 0xBF,
        [PD1364Compatible]
        MasterS = 0xCF,
        [PD1364Compatible]
        Extern = 0xEF,
        [PD1364Compatible]
        User = 0xFD,
        [PD1364Compatible]
        UserWithoutSymelorCode = 0xFE,
        [PD1364Compatible]
        None = 0xFF
    }
}
