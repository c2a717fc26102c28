/*
 * A DeviceManager for plain serial ports. It has no change events and rebuilds the device list
 * from the OS port names on each lookup.
 */
using System.Collections.Generic;


namespace Symelor.Shared.Drivers.Serial
{
    public class SerialDeviceManager : DeviceManager
    {
        public SerialSettings SerialSettings { get; private set; }

        public SerialDeviceManager(SerialSettings settings)
        {
            SerialSettings = settings;
        }

        /// <summary>
        /// No event source is attached, so port changes show up only on the next LookupInternal
        /// call.
        /// </summary>
        protected override void SubscribeLookupEvent()
        {
        }

        protected override void UnSubscribeLookupEvent()
        {
        }

        protected override List<IDevice> LookupInternal()
        {
            return SerialDevice.GetAvailableDevices(SerialSettings).ConvertAll(ConvertToIDevice);
        }

        /// <summary>
        /// Method group for ConvertAll that upcasts each SerialDevice to IDevice.
        /// </summary>
        private static IDevice ConvertToIDevice(SerialDevice device)
        {
            return device;
        }
    }
}
