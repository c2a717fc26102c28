/*
 * Event data holding a received byte list. The list is stored by reference, and the parameterless
 * constructor supplies an empty one.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Shared.Drivers
{
    [Serializable]
    public class DeviceDataReceivedEventArgs : EventArgs
    {
        public List<byte> Data { get; private set; }
        public DeviceDataReceivedEventArgs() : this(new List<byte>()) { }
        public DeviceDataReceivedEventArgs(List<byte> data)
        {
            Data = data;
        }
    }
}
