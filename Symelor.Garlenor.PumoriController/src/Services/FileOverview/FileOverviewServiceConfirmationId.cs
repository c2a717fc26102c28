namespace Symelor.Garlenor.PumoriController.Services.FileOverview
{
    /// <summary>
    /// Confirmations of <see cref="FileOverviewServiceRequestId"/>: request value plus one.
    /// </summary>
    internal enum FileOverviewServiceConfirmationId : byte
    {
        KeyPlansListConfirmation = 0x01,
        KeyPlanInfoConfirmation = 0x03,
        NumberOfElementsConfirmation = 0x05,
        ActuatorSummaryFileConfirmation = 0x07,
        ProgrammerLockConfirmation = 0x09
    }
}
