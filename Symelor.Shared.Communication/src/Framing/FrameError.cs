namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Specifies different errors that can occurr while exchanging a frame between master and device
    /// </summary>
    public enum FrameError
    {
        /// <summary>
        /// Frame was processed successfully without any error.
        /// </summary>
        None,

        /// <summary>
        /// An unspecified error has occured while processing the frame
        /// </summary>
        UnspecifiedError,

        /// <summary>
        /// An error was occured while writing data, i.z. to a SerialPort, USB, Serverport or a ethernet port
        /// </summary>
        DataSendingError,

        /// <summary>
        /// Attempt to send data with closed port
        /// </summary>
        DeviceClosed,

        /// <summary>
        /// Included in an answer frame. Device can not send an answer, because a timeout occured.
        /// </summary>
        Timeout
    }
}
