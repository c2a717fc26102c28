using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Event handler for received frame.
    /// </summary>
    /// <param name="sender">sender object.</param>
    /// <param name="args">Args with received frame(s).</param>
    public delegate void FrameReceivedEventHandler(object sender, FrameReceivedEventArgs args);
}
