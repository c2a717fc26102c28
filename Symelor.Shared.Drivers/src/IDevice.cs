/*
 * Declares a device contract with the same events, state, open, close and send members as IDriver,
 * plus the Driver behind it and a Name. It is disposable and equatable with other IDevice
 * instances.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Shared.Drivers
{
    public interface IDevice : IDisposable, IEquatable<IDevice>
    {
        event EventHandler<DeviceDataReceivedEventArgs> DataReceived;

        event EventHandler<ErrorEventArgs> ErrorOccured;

        event EventHandler<DeviceDriverStateEventArgs> DeviceDriverStateChanged;

        DeviceDriverState DeviceDriverState { get; }
        bool IsOpen { get; }
        IDriver Driver { get; }
        string Name { get; }

        bool Open();
        void Close();
        void SendData(List<byte> data);
    }
}
