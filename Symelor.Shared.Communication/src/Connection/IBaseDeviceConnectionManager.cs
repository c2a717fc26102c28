using System;

namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Channel setup shared by the single and multiple device managers.
    /// </summary>
    public interface IBaseDeviceConnectionManager : IDisposable
    {
        /// <summary>
        /// Sets the connection channel (COM port or USB) to connect with.
        /// </summary>
        /// <param name="connectionChannel">Choose if the connection uses USB or a serial port.</param>
        void SetConnectionChannel(ConnectionChannel connectionChannel);

        /// <summary>
        /// Sets the connection channel (COM port or USB) to connect with.
        /// </summary>
        /// <param name="portName">Insert the serial port number i.e. "COM17" to use this port.</param>
        void SetConnectionChannel(string portName);

        /// <summary>
        /// Sets the connection channel (COM port or USB) to connect with.
        /// </summary>
        /// <param name="connectionChannel">Choose if the connection uses USB or a serial port.</param>
        /// <param name="portName">Insert the serial port number i.e. "COM17" to use this port. This can be omitted by inserting "USB" for USB connection or <c>null</c> for "automatic search".</param>
        void SetConnectionChannel(ConnectionChannel connectionChannel, string portName);
    }
}
