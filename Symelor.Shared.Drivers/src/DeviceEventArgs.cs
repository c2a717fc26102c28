/*
 * Event data naming the device a device manager added or removed.
 */
using System;

namespace Symelor.Shared.Drivers
{
    public class DeviceEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }
        public DeviceEventArgs(IDevice device)
        {
            Device = device;
        }
    }
}
