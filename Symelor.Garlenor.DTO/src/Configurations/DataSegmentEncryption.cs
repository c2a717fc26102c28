/*
 * Byte codes 1 to 10 for data segment encryption: five cipher codes followed by mode and state
 * codes, all marked LegicMediaCompatible.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [LegicMediaCompatible]
    public enum DataSegmentEncryption : byte
    {
        /// <summary>
        /// No zero member exists, so a default of zero matches no encryption.
        /// </summary>
        [LegicMediaCompatible]
        LegicEncryption     = 0x1,
        [LegicMediaCompatible]
        DesEncryption       = 0x2,
        [LegicMediaCompatible]
        TripleDesEncryption = 0x3,
        [LegicMediaCompatible]
        Aes128Encryption    = 0x4,
        [LegicMediaCompatible]
        Aes256Encryption    = 0x5,
        /// <summary>
        /// Codes 6 to 10 share one field with the cipher codes 1 to 5, so a single value holds
        /// either a cipher or a mode.
        /// </summary>
        [LegicMediaCompatible]
        ModeA = 0x6,
        [LegicMediaCompatible]
        ModeB = 0x7,
        [LegicMediaCompatible]
        StartModeB = 0x8,
        [LegicMediaCompatible]
        ActiveModeB = 0x9,
        [LegicMediaCompatible]
        Encrypted = 0xA,
    }
}
