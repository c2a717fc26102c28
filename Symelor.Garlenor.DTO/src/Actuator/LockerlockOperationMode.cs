/*
 * Byte modes numbered from 1, so the default value 0 matches no member.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum LockerlockOperationMode : byte
    {
        [PD1364Compatible]
        [PD1460Compatible]  Toggle = 1,
        [PD1364Compatible]
        [PD1460Compatible]  Mixed = 2,
        [PD1364Compatible]
        [PD1460Compatible]  Standard = 3
    }
}
