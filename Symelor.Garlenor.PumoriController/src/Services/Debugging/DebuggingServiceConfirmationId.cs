namespace Symelor.Garlenor.PumoriController.Services.Debugging
{
    /// <summary>
    /// Debug texts sent by the programmer (the host sends its commands with 0x00).
    /// </summary>
    internal enum DebuggingServiceConfirmationId : byte
    {
        DebugInfoConfirmation = 0x01
    }
}
