/*
 * Byte codes for segment encryption with aliases: Disable is 0, Aes means AES128Encryption (4),
 * and StandardSecurity and Enciphered both mean LegicEncryption (1).
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element and Lc/Header field 'CriptModel'
    /// </summary>
    public enum SegmentEncryption : byte
    {
        /// <summary>
        /// These codes are one higher than the same names in ConfigurationsThin.SegmentEncryption,
        /// where LegicEncryption is 0, so convert between them by name, not by cast.
        /// </summary>
        LegicEncryption = 1,
        DesEncryption = 2,
        TripleDesEncryption = 3,
        AES128Encryption = 4,
        AES256Encryption = 5,
        Disable = 0,
        Aes = AES128Encryption,
        StandardSecurity = LegicEncryption,
        Enciphered = LegicEncryption,
        ModeA = 6,
        ModeB = 7,
        StartModeB = 8,
        ActiveModeB = 9,
        Encrypted = 10,
    }
}
