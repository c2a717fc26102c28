namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    /// <summary>
    /// Status codes for firmware update.
    /// </summary>
    public enum UpdateStatusCode
    {
        /// <summary>
        /// Names resemble FirmwareResult, but numbers differ. Here ProgrammerNotFound is 1, while
        /// FirmwareResult.ProgrammerNotFound is 2, and there is no PermissionDenied. Map between
        /// them by name, not by number.
        /// </summary>
        OK,                     // Update successful finished.
        ProgrammerNotFound,     // Programming adapter was not found during firmware update.
        TimeOut,                // Timeout while updating firmware
        UserCancelled,          // User cancelled update.
        PeerAbort,              // Programming adapter aborted.
        DriverError,            // Communcation driver problem (locked)
        IncompatibleFirmware,   // Firmware is not compatible with programming adapter
        FileNotAccessible       // File is missing or corrupt or in wrong format
    }
}
