namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    /// <summary>
    /// Signature type for update finished handler.
    /// </summary>
    /// <param name="cause">Reports if the update was finished
    /// successfully or not. If not, it gives the reason for unsuccessful finish of the process.</param>
    public delegate void UpdateFinishedHandler( UpdateStatusCode cause );
}
