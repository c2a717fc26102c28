namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Defines the result of a firmware update operation.
    /// </summary>
    public enum FirmwareUpdateResult
    {
        /// <summary>
        /// Successful updated.
        /// </summary>
        Successful,
        /// <summary>
        /// Implicit values 1 to 4 follow declaration order, so new members must be appended.
        /// </summary>
        UnspecifiedError,
        FileNotFound,
        FileAccessError,
        ConnectionError,
    }
}
