/*
 * Byte codes 0 to 3; Off, 0, is both the default value of the type and the mode a new
 * ActuatorSModule starts with.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum SmoduleMode : byte
    {
        [PD1364Compatible]
        [PD1460Compatible] Off   = 0,
        [PD1364Compatible]
        [PD1460Compatible] Pressed = 1,
        [PD1364Compatible]
        [PD1460Compatible] Delay = 2,
        [PD1364Compatible]
        [PD1460Compatible] Toggle = 3
    }
}
