namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element and Lc/Header field 'CriptModel'
    /// </summary>
    public enum SegmentEncryption : byte
    {
        /// <summary>
        /// Starts at 1; the ConfigurationsThin enum of the same name starts at 0, so values need
        /// converting between them.
        /// </summary>
        LegicEncryption = 1,
        DesEncryption = 2,
        TripleDesEncryption = 3,
        AES128Encryption = 4,
        AES256Encryption = 5,
    }
}
