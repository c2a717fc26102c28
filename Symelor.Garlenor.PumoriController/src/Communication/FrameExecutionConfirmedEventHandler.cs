namespace Symelor.Garlenor.PumoriController.Communication
{
    /// <summary>
    /// Define signature type for FrameExecutionConfirmed callback via event.
    /// </summary>
    /// <param name="sender">Standard parameter of every event.</param>
    /// <param name="args">Standard parameter of every event.</param>
    internal delegate void FrameExecutionConfirmedEventHandler(object sender, FrameExecutionConfirmedEventArgs args);
}
