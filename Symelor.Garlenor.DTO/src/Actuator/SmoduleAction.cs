/*
 * Byte codes for an Smodule action. Open to DisableTimePro are set explicitly to 0 to 4, and the
 * five later members take 5 to 9 from their declaration order, so inserting a member above them
 * would shift their stored values.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum SmoduleAction : byte
    {
        [PD1364Compatible]
        [PD1460Compatible] Open = 0,
        [PD1364Compatible]
        [PD1460Compatible] Closed = 1,
        [PD1364Compatible]
        [PD1460Compatible] Media = 2,
        [PD1364Compatible]
        [PD1460Compatible] Allowed = 3,
        [PD1364Compatible]
        [PD1460Compatible] DisableTimePro = 4,
        [PD1460Compatible] PassLockAuthorisedMedia,
        [PD1460Compatible] PassLockAuthorisedMasterMedia,
        [PD1460Compatible] EscapeReturn,
        [PD1460Compatible] EnhancedAuthorization,
        [PD1460Compatible] PassLockEnhancedAuthorization,
    }
}
