namespace Symelor.Garlenor.PumoriController.Services.Clock
{
    /// <summary>
    /// Opcodes of the clock service: each request is answered by the next value.
    /// </summary>
    internal enum ClockElementOfProcedure : byte
    {
        GetClockRequest = 0x00,
        GetClockConfirmation = 0x01,
        SetClockRequest = 0x02,
        SetClockConfirmation = 0x03
    }
}
