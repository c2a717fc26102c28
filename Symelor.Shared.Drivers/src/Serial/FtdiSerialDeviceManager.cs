/*
 * A DeviceManager for serial ports opened through FtdiSerialDriver. It has no change events, and
 * each lookup enumerates the ports again.
 */
using System.Collections.Generic;


namespace Symelor.Shared.Drivers.Serial
{
    public class FtdiSerialDeviceManager : DeviceManager
    {
        public SerialSettings SerialSettings { get; private set; }

        public FtdiSerialDeviceManager(SerialSettings settings)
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
            return FtdiSerialDevice.GetAvailableDevices(SerialSettings).ConvertAll(ConvertToIDevice);
        }

        /// <summary>
        /// Method group for ConvertAll that upcasts each device to IDevice.
        /// </summary>
        private static IDevice ConvertToIDevice(FtdiSerialDevice device)
        {
            return device;
        }
    }
}
