/*
 * Zero selects access with authentication; one selects access without it.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum MobileAccessAccessAuthentication : byte
    {
        [PD1460Compatible] WithAuthentication = 0,
        [PD1460Compatible] WithoutAuthentication = 1,
    }
}
