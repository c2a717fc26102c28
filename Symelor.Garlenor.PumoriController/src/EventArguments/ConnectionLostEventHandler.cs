namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Handles the ConnectionLost event.
    /// </summary>
    /// <param name="sender">Instance that raises this event.</param>
    /// <param name="args">Event arguments.</param>
    public delegate void ConnectionLostEventHandler(object sender, ConnectionLostEventArgs args);
}
