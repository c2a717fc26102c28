using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
    /// <summary>
    /// Is being raised on progress of file uploading and downloading.
    /// </summary>
    /// <param name="sender">Originator of the event.</param>
    /// <param name="args">Arguments of the event.</param>
    public delegate void SimpleFileTransferingEventHandler(object sender, SimpleFileTransferingEventArgs args);
}
