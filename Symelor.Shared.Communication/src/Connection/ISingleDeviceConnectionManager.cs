using System;
using System.Collections.Generic;
using Symelor.Shared.Drivers;

namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Manages at most one device connection at a time.
    /// </summary>
    public interface ISingleDeviceConnectionManager<TC> : IBaseDeviceConnectionManager where TC : DeviceConnection
    {
        /// <summary>
        /// Null when there is no current device and connection pair.
        /// </summary>
        KeyValuePair<IDevice, TC>? DeviceConnection { get; }

        event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
        ConnectionState ConnectionState { get; }
        /// <summary>
        /// AutoConnect connects when a message is sent without a connection; ManualConnect makes
        /// that send fail.
        /// </summary>
        ConnectionMode ConnectionMode { get; set; }

        TC Connection { get; }

        /// <summary>
        /// Connects a device.
        /// </summary>
        void Connect();

        /// <summary>
        /// Connects a device.
        /// </summary>
        /// <param name="timeout">Sets the connection timeout period.</param>
        void Connect(TimeSpan timeout);

        /// <summary>
        /// Disconnect the current connected device.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Gets the firmware version of the current connected device.
        /// </summary>
        /// <returns>String with the version number.</returns>
        string FirmwareVersion { get; }
    }
}
