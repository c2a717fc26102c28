/*
 * Byte codes for the function of a DESFire data file, numbered 1 to 8 with 0 as Invalid, plus a
 * DesFire-spelled alias for each code.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum DesfireDataFileFunction : byte
    {
        /// <summary>
        /// Codes 1 to 4 match the Classic set; from 5 onward the meanings differ.
        /// </summary>
        [MediaCompatible]
        DesfireIdentification    = 0x01,
        [MediaCompatible]
        DesfireActuatorStatus    = 0x02,
        [MediaCompatible]
        DesfireLockerLock        = 0x03,
        [MediaCompatible]
        DesfireCardLinkData      = 0x04,
        /// <summary>
        /// Example: byte 6 reads as DesfireTraceBack here but as ClassicFreeSelection in the
        /// Classic set, so the media type must be known before casting a raw code.
        /// </summary>
        [MediaCompatible]
        DesfireBiomertic         = 0x05,
        [MediaCompatible]
        DesfireTraceBack         = 0x06,
        [MediaCompatible]
        DesfireBasicFile         = 0x07,
        [MediaCompatible]
        DesfireFreeSelection     = 0x08,
        /// <summary>
        /// Zero is Invalid, so a default value matches no file function.
        /// </summary>
        [MediaCompatible]
        Invalid = 0x00,
        [MediaCompatible]
        DesFireIdentification = DesfireIdentification,
        [MediaCompatible]
        DesFireActuator = DesfireActuatorStatus,
        [MediaCompatible]
        DesFireLockerLock = DesfireLockerLock,
        [MediaCompatible]
        DesFireCardLink = DesfireCardLinkData,
        [MediaCompatible]
        DesFireBiometric = DesfireBiomertic,
        [MediaCompatible]
        DesFireTraceBack = DesfireTraceBack,
        [MediaCompatible]
        DesFireBasic = DesfireBasicFile,
        [MediaCompatible]
        DesFireFreeSelection = DesfireFreeSelection,
    }
}
