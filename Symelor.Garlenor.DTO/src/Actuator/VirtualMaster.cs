/*
 * Byte codes 0, 0xA0 and 0xB0; Programmer is an alias of Pd.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    public enum VirtualMaster : byte
    {
        [PD1364Compatible]
        None = 0,
        Pd = 0xA0,
        [PD1364Compatible]
        Actuator = 0xB0,
        Programmer = Pd
    }
}
