namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Command frame received event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    internal delegate void CommandFrameReceivedEventHandler(object sender, CommandFrameReceivedEventArgs args);
}
