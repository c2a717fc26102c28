namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Tells answers to the master's own requests apart from frames the device sends unprompted.
    /// </summary>
    public enum FrameReceivedType
    {
        /// <summary>
        /// Frame was received as a requested answer to a send request frame.
        /// </summary>
        Requested,

        /// <summary>
        /// Frame was received as a new request from the device.
        /// </summary>
        Unrequested
    }
}
