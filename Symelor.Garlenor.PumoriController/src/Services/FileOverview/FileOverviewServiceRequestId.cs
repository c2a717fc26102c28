namespace Symelor.Garlenor.PumoriController.Services.FileOverview
{
    /// <summary>
    /// Requests of the file overview service.
    /// </summary>
    internal enum FileOverviewServiceRequestId : byte
    {
        KeyPlansListRequest = 0x00,
        KeyPlanInfoRequest = 0x02,
        NumberOfElementsRequest = 0x04,
        ActuatorSummaryFileRequest = 0x06,
        ProgrammerLockRequest = 0x08
    }
}
