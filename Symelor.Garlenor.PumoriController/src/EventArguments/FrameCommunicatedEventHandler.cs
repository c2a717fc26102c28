namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Frame communicated event handler
    /// </summary>
    /// <param name="sender">The event originator</param>
    /// <param name="args">The event arguments</param>
    internal delegate void FrameCommunicatedEventHandler(object sender, FrameCommunicatedEventArgs args);
}
