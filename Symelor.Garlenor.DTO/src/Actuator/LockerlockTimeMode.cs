/*
 * Byte time modes 1 to 6 with no zero member, so a default value names none of them. AlwaysActive,
 * 6, carries only the PD1364 marker.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum LockerlockTimeMode : byte
    {
        [PD1364Compatible]
        [PD1460Compatible]  None                  = 1,
        [PD1364Compatible]
        [PD1460Compatible]  Manual                = 2,
        [PD1364Compatible]
        [PD1460Compatible]  UserOpens             = 3,
        [PD1364Compatible]
        [PD1460Compatible]  NoUserRights          = 4,
        [PD1364Compatible]
        [PD1460Compatible]  MaxUsageDuration      = 5,
        [PD1364Compatible]  AlwaysActive          = 6,
    }
}
