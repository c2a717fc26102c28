/*
 * Connects a data-buffered handler to a device: the device's byte chunks feed OnDataReceived, its
 * errors feed OnDeviceErrorOccured, and Dispose detaches both.
 */
using Symelor.Shared.Drivers;

namespace Symelor.Shared.Communication.Framing
{
    public abstract class DeviceFrameHandler : DataBufferedFrameHandler
    {
        /// <summary>
        /// Private, so subclasses must use the device constructor.
        /// </summary>
        private DeviceFrameHandler()
        {
        }

        internal void SetDevice(IDevice device)
        {
            // A null device is ignored, and the current device stays attached.
            if (device != null)
            {
                // The old subscriptions are dropped first, so the replaced device no longer feeds
                // this handler.
                if (Device != null)
                {
                    Device.DataReceived -= OnDataReceived;
                    Device.ErrorOccured -= OnDeviceErrorOccured;
                }

                Device = device;
                Device.DataReceived += OnDataReceived;
                Device.ErrorOccured += OnDeviceErrorOccured;
            }
        }

        /// <summary>
        /// Constructs a <see cref="DeviceFrameHandler" />.
        /// </summary>
        /// <remarks>
        /// Constructor is protected, cause it should not be instatiated directly...
        /// </remarks>
        protected DeviceFrameHandler(IDevice device) : this()
        {
            Device = device;

            Device.DataReceived += OnDataReceived;
            Device.ErrorOccured += OnDeviceErrorOccured;
        }

        public override void Dispose()
        {
            if (Device != null)
            {
                Device.DataReceived -= OnDataReceived;
                Device.ErrorOccured -= OnDeviceErrorOccured;
            }

            // With Device null, SendFrameInternal no longer writes to a device.
            Device = null;

            base.Dispose();
        }
    }
}
