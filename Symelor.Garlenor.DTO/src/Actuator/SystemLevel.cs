/*
 * Byte levels 0 to 3 plus 16, with two unrestricted markers at the extremes, 0 and 255.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum SystemLevel : byte
    {
        [PD1460Compatible] NoRestriction0 = 0,
        [PD1460Compatible] Residential = 1,
        [PD1460Compatible] Indirect = 2,
        [PD1460Compatible] Professional = 3,
        [PD1460Compatible] ThirdPartyOss = 16,
        [PD1460Compatible] NoRestrictionFf = 255,
    }
}
