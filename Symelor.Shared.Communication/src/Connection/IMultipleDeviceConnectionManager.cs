using System;
using Symelor.Shared.Drivers;
using System.Collections.Generic;

namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Keeps one connection of type TC per device, keyed by the device instance.
    /// </summary>
    public interface IMultipleDeviceConnectionManager<TC> : IBaseDeviceConnectionManager where TC : DeviceConnection
    {
        /// <summary>
        /// The device instance itself is the key, so lookups depend on how IDevice implements
        /// equality.
        /// </summary>
        Dictionary<IDevice, TC> DeviceConnections { get; }

        /// <summary>
        /// Occurs if connection state has changed of one of the multiple connections.
        /// </summary>
        event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Connects a device
        /// </summary>
        /// <param name="device"></param>
        void Connect(IDevice device);

        /// <summary>
        /// Connects a device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="timeout"></param>
        void Connect(IDevice device, TimeSpan timeout);

        /// <summary>
        /// Disconnect a device.
        /// </summary>
        /// <param name="device"></param>
        void Disconnect(IDevice device);

        /// <summary>
        /// Gets the firmware version of the current connected device.
        /// </summary>
        /// <returns>String with the version number.</returns>
        string GetFirmwareVersion(IDevice device);
    }
}
