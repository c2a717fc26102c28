/*
 * Event data carrying the driver state captured when the event was raised; the value does not
 * change afterwards.
 */
using System;

namespace Symelor.Shared.Drivers
{
    [Serializable]
    public class DeviceDriverStateEventArgs : EventArgs
    {
        public DeviceDriverState DeviceDriverState { get; private set; }
        public DeviceDriverStateEventArgs(DeviceDriverState deviceDriverState)
        {
            DeviceDriverState = deviceDriverState;
        }
    }
}
