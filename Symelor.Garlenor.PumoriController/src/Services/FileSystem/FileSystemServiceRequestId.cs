namespace Symelor.Garlenor.PumoriController.Services.FileSystem
{
    /// <summary>
    /// File system requests without an opcode literal of their own in the commands.
    /// </summary>
    internal enum FileSystemServiceRequestId : byte
    {
        FileCommandListRequest = 0x00,
        FormatDriveRequest = 0x1A
    }
}
