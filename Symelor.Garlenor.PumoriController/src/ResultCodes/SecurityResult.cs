namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for security service.
    /// </summary>
    internal enum SecurityResult : byte
    {
        /// <summary>
        /// Nonzero values map to 0x28000000 plus the byte.
        /// </summary>
        Successful = 0x00,
        UnspecifiedError = 0x01,
        NonePin = 0x02,
        PinAlreadyEntered = 0x03,
        MemoryCardNotAvailable = 0x04,
        PinEnterWrong = 0x05
    }
}
