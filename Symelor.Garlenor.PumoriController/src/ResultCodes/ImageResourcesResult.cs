namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    /// <summary>
    /// Result for image resources service.
    /// </summary>
    internal enum ImageResourcesResult : byte
    {
        Successful = 0,
        IdTooLarge = 1,
        /// <summary>
        /// Value 2 is unused. 3 keeps UnspecifiedError aligned with its CommandResult code.
        /// </summary>
        UnspecifiedError = 3
    }
}
