namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result code for file overview service.
    /// </summary>
    internal enum FileOverviewResult : byte
    {
        Successful = 0,
        NoError = Successful,
        UnspecifiedError = 1,
        RequestedFrameNotAvailable = 2,
        /// <summary>
        /// 160 is 0xA0, the low byte of FileOverviewPermissionDenied.
        /// </summary>
        PermissionDenied = 160
    }
}
