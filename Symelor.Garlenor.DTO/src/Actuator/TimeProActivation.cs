/*
 * Byte codes 0 to 2 that choose whether TimePro activation and deactivation are delayed.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum TimeProActivation : byte
    {
        [PD1460Compatible] NoDelay = 0,
        [PD1460Compatible] DelayedActivationDeactivation = 1,
        [PD1460Compatible] DelayedActivation = 2,
    }
}
