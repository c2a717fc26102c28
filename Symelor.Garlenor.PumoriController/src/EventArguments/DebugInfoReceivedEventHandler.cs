namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Raised when the actuator is sending debugging information.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="args">Operation arguments</param>
    internal delegate void DebugInfoReceivedEventHandler(object sender, DebugInfoReceivedEventArgs args);
}
