namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for clock service.
    /// </summary>
    internal enum ClockResult : byte
    {
        Successful = 0,
        UnspecifiedError = 1,
        ClockNotRunning = 2,
        /// <summary>
        /// 160 is 0xA0, the low byte of ClockPermissionDenied 0x270000A0.
        /// </summary>
        PermissionDenied = 160
    }
}
