/*
 * Device manager that finds serial ports through CimV2Searcher, using the Win32_PnPEntity WMI
 * class and the configured vendor and product ID pairs. It builds an FtdiSerialDriver and
 * FtdiSerialDevice for each port and lets DeviceManager merge them into its list. In event mode, a
 * UsbEventWatcher created on first subscription calls OnUsbEventArrived. That handler reruns
 * Lookup only for events whose target instance reports the expected service name.
 */
using System;
using System.Collections.Generic;
using System.Management;

using Symelor.Shared.Drivers.PortMonitoring;
using Symelor.Shared.Drivers.Serial;

namespace Symelor.Shared.Drivers.Virtual
{
    /// <summary>
    /// A virtual Com port device manager.
    /// Prepared for USB subscription event
    /// </summary>
    public class VirtualFtdiSerialDeviceManager : DeviceManager
    {
        #region Properties

        /// <summary>
        /// Null when the constructor receives a null or empty list; otherwise the list passed in is
        /// kept by reference.
        /// </summary>
        public List<VidPidPair> VidPidPairs { get; private set; }
        public SerialSettings SerialSettings { get; private set; }
        /// <summary>
        /// Only a single pair yields an ID. With zero or several pairs, for example two, this
        /// returns 0.
        /// </summary>
        public ushort VendorId
        {
            get
            {
                return VidPidPairs != null && VidPidPairs.Count == 1 ? VidPidPairs[0].VendorId : (ushort)0;
            }
        }
        public ushort ProductId
        {
            get
            {
                return VidPidPairs != null && VidPidPairs.Count == 1 ? VidPidPairs[0].ProductId : (ushort)0;
            }
        }
        private UsbEventWatcher UsbEventWatcher { get; set; }

        #endregion

        #region Constructor(s)

        public VirtualFtdiSerialDeviceManager(ushort vendorId, ushort productId, SerialSettings settings) : this(new VidPidPair(vendorId, productId), settings)
        {
        }
        public VirtualFtdiSerialDeviceManager(VidPidPair vendorIdProductIdPair, SerialSettings settings) : this(new List<VidPidPair> { vendorIdProductIdPair }, settings)
        {
        }
        public VirtualFtdiSerialDeviceManager(List<VidPidPair> vendorIdProductIdPairs, SerialSettings settings)
        {
            if (vendorIdProductIdPairs != null && vendorIdProductIdPairs.Count > 0)
            {
                VidPidPairs = vendorIdProductIdPairs;
            }

            SerialSettings = settings;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Releases the watcher, if one was created, and then runs the base Dispose, which stops
        /// auto lookup.
        /// </summary>
        public override void Dispose()
        {
            if (UsbEventWatcher != null)
            {
                UsbEventWatcher.Dispose();
            }
            base.Dispose();
        }

        #endregion

        #region AutoLookup

        /// <summary>
        /// The watcher is created once and reused, so restarting auto lookup resubscribes the same
        /// instance.
        /// </summary>
        protected override void SubscribeLookupEvent()
        {
            if (UsbEventWatcher == null)
            {
                UsbEventWatcher = new UsbEventWatcher(OnUsbEventArrived);
            }
            // 'Win32_PnPEntity' works for FTDI but not for other devices, except we are using WMI word searcher
            UsbEventWatcher.SubscribeLookupEvent((int)AutoLookupPeriod, "Win32_PnPEntity", VidPidPairs);
        }

        /// <summary>
        /// Assumes SubscribeLookupEvent already created the watcher. DeviceManager.StopAutoLookup
        /// calls this only when no polling thread exists.
        /// </summary>
        protected override void UnSubscribeLookupEvent()
        {
            UsbEventWatcher.UnSubscribeLookupEvent();
        }

        #endregion

        #region Lookup

        /// <summary>
        /// Every lookup creates new driver and device objects. The merge keeps only those with no
        /// equal entry already listed.
        /// </summary>
        protected override List<IDevice> LookupInternal()
        {
            var devices = GetAvailableDevices(VidPidPairs, SerialSettings);
            return devices?.ConvertAll(ConvertToIDevice);
        }

        #endregion

        #region Other private methods

        /// <summary>
        /// Creates one device per port name, with PortName set to the same name the driver was
        /// built with.
        /// </summary>
        private static List<FtdiSerialDevice> GetAvailableDevices(List<VidPidPair> vidPidPairs, SerialSettings settings)
        {
            var devices = new List<FtdiSerialDevice>();

            var portNames = PortMonitoring.VirtualComPort.CimV2Searcher.GetVirtualComPorts(vidPidPairs, "Win32_PnPEntity");

            foreach (var portName in portNames)
            {
                var driver = new FtdiSerialDriver(portName, settings);
                devices.Add(new FtdiSerialDevice(driver) { PortName = portName });
            }

            return devices;
        }
        private static IDevice ConvertToIDevice(FtdiSerialDevice device)
        {
            return device;
        }

        #endregion

        #region USB event arrived handler

        /// <summary>
        /// Reacts only to events whose TargetInstance is a management object with a Service value
        /// equal to the string in the check. When that value is a string, Equals makes this an
        /// exact, case-sensitive match. The lock in Lookup serializes this with any other lookup.
        /// </summary>
        private void OnUsbEventArrived(object sender, EventArrivedEventArgs e)
        {
            if (e.NewEvent != null && e.NewEvent["TargetInstance"] is ManagementBaseObject && (e.NewEvent["TargetInstance"] as ManagementBaseObject)["Service"] != null && (e.NewEvent["TargetInstance"] as ManagementBaseObject)["Service"].Equals("FTDIBUS"))
            {
                Lookup();
                FireAutoLookupDoneEvent();
            }
        }

        #endregion
    }
}
