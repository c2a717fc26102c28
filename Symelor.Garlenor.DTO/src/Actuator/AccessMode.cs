/*
 * Lists the access modes an actuator can run in as byte codes 0 to 8, and every member carries the
 * PD1460Compatible marker, like the enum itself.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum AccessMode : byte
    {
        [PD1460Compatible] Whitelist = 0,
        [PD1460Compatible] CardLink = 1,
        [PD1460Compatible] Mixed = 2,
        [PD1460Compatible] Oss = 3,
        [PD1460Compatible] WhitelistAndAccessOnCard = 4,
        [PD1460Compatible] NoAccessAuthorization = 5,
        [PD1460Compatible] Controlled = 6,
        [PD1460Compatible] Gateway = 7,
        [PD1460Compatible] SeparateLoginOfProgrammingMaster = 8,
    }
}
