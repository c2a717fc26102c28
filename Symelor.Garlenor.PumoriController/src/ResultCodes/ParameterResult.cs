namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for parameter service.
    /// </summary>
    internal enum ParameterResult : byte
    {
        Successful = 0,
        UnspecifiedError = 1,
        InvalidParameterId = 2,
        /// <summary>
        /// 160 is 0xA0.
        /// </summary>
        PermissionDenied = 160
    }
}
