/*
 * Byte technology codes. Elostar and IButton use the low values 1 and 2, and the others step by
 * 0x10 from 0x10 to 0x30.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    public enum MediaTechnologyV3 : byte
    {
        [PD1364Compatible]
        Unkown = 0,
        [PD1364Compatible]
        Elostar = 1,
        [PD1364Compatible]
        Legicprime = 0x10,
        [PD1364Compatible]
        Iso15693 = 0x20,
        [PD1364Compatible]
        Iso14443a = 0x30,
        [PD1364Compatible]
        IButton = 0x02,
    }
}
