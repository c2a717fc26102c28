namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for reset command.
    /// </summary>
    internal enum SystemResetResult : byte
    {
        /// <summary>
        /// Only the byte values 0 and 1 are defined.
        /// </summary>
        Successful = 0,
        UnspecifiedError = 1
    }
}
