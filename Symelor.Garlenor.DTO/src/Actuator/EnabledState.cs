/*
 * Two-byte state in which the top values 0xfffe and 0xffff sit apart from 0 and 1 and act as the
 * Unknown and DoNotChange markers.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    public enum EnabledState : ushort
    {
        [PD1364Compatible]
        Disabled = 0,               // 0
        [PD1364Compatible]
        Enabled = 0x0001,           // 1
        [PD1364Compatible]
        Unknown = 0xfffe,           // 65534
        [PD1364Compatible]
        DoNotChange = 0xffff        // 65535
    }
}
