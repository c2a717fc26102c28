namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for text resources service.
    /// </summary>
    internal enum TextResourcesResult : byte
    {
        /// <summary>
        /// Value 3 is unused, as noted on TextTooLong.
        /// </summary>
        Successful = 0,
        UnspecifiedError = 1,
        IdTooLarge = 2,
        TextTooLong = 4 // for compatibility with image resources result codes, value changed from 3 to 4 !!
    }
}
