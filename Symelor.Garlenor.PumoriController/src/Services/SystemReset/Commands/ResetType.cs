namespace Symelor.Garlenor.PumoriController.Services.SystemReset.Commands
{
    /// <summary>
    /// Defines the type of reset.
    /// </summary>
    internal enum ResetType : byte
    {
        /// <summary>
        /// Sent as a single byte. Only 0 and 1 are defined.
        /// </summary>
        HardReset = 0x00,
        SoftReset = 0x01
    }
}
