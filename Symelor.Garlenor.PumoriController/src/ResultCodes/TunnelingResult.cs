namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for tunneling service.
    /// </summary>
    internal enum TunnelingResult : byte
    {
        /// <summary>
        /// Nonzero values map to 0x06000000 plus the byte.
        /// </summary>
        Successful = 0,
        UnspecifiedError = 1
    }
}
