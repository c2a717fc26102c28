namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    /// <summary>
    /// Signature type for update progress event handler.
    /// </summary>
    /// <param name="percentDone">Percentage which is done in the current update step.</param>
    public delegate void UpdateProgressHandler( int percentDone );
}
