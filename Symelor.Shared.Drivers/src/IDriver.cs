/*
 * Declares the driver contract. Open returns a bool, while Close and SendData act on the driver.
 * Events report received data, errors and DeviceDriverState changes, and the driver is disposable.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Shared.Drivers
{
    public interface IDriver : IDisposable
    {
        event EventHandler<DeviceDataReceivedEventArgs> DataReceived;

        event EventHandler<ErrorEventArgs> ErrorOccured;

        event EventHandler<DeviceDriverStateEventArgs> DeviceDriverStateChanged;

        bool IsOpen { get; }
        DeviceDriverState DeviceDriverState { get; }

        bool Open();
        void Close();
        void SendData(List<byte> data);
    }
}
