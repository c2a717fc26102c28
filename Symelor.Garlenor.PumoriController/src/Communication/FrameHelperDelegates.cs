namespace Symelor.Garlenor.PumoriController.Communication
{
    /// <summary>
    /// Sends a single frame over the wire.
    /// </summary>
    /// <param name="byteFrame">Frame to send.</param>
    /// <returns>
    /// True if frame was sent successful or
    /// false if an error occurred.
    /// </returns>
    internal delegate bool SendFrameDelegate(byte[] byteFrame);
}
