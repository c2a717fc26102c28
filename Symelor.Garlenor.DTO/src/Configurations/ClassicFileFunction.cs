/*
 * Byte codes for the function of a file on a Classic medium, numbered 1 to 6, with 0 as Invalid
 * and three alias names.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum ClassicFileFunction : byte
    {
        /// <summary>
        /// Function codes start at 1; the set is smaller than the DESFire one.
        /// </summary>
        [MediaCompatible]
        ClassicIdentification    = 0x01,
        [MediaCompatible]
        ClassicActuatorStatus    = 0x02,
        [MediaCompatible]
        ClassicLockerLock        = 0x03,
        [MediaCompatible]
        ClassicCardLinkData      = 0x04,
        [MediaCompatible]
        ClassicKca               = 0x05,
        [MediaCompatible]
        ClassicFreeSelection     = 0x06,
        /// <summary>
        /// Invalid is declared after the real codes but holds zero, so a default-initialised value
        /// reads as Invalid.
        /// </summary>
        [MediaCompatible]
        Invalid = 0x00,
        [MediaCompatible]
        ClassicActuator = ClassicActuatorStatus,
        [MediaCompatible]
        ClassicCardLink = ClassicCardLinkData,
        [MediaCompatible]
        ClassicKCA = ClassicKca,
    }
}
