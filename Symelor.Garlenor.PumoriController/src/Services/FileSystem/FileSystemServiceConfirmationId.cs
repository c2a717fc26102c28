namespace Symelor.Garlenor.PumoriController.Services.FileSystem
{
    /// <summary>
    /// Confirmations of <see cref="FileSystemServiceRequestId"/>: request value plus one.
    /// </summary>
    internal enum FileSystemServiceConfirmationId : byte
    {
        FileCommandListConfirmation = 0x01,
        FormatDriveConfirmation = 0x1B
    }
}
