/*
 * Generic virtual serial device manager: the searcher type T chooses which static
 * GetVirtualComPorts finds the ports. Each port becomes a SerialDriver wrapped in a SerialDevice
 * for DeviceManager to merge. Event mode subscribes through a UsbEventWatcher on the
 * Win32_SerialPort class, and any arrived event triggers a fresh Lookup and AutoLookupDone.
 */
using System.Collections.Generic;
using System.Management;

using Symelor.Shared.Drivers.PortMonitoring;
using Symelor.Shared.Drivers.PortMonitoring.VirtualComPort;
using Symelor.Shared.Drivers.Serial;

namespace Symelor.Shared.Drivers.Virtual
{
    /// <summary>
    /// A virtual Com port device manager.
    /// Prepared for USB subscription event
    /// </summary>
    public class VirtualSerialDeviceManager<T> : DeviceManager where T : GeneralSearcher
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

        public VirtualSerialDeviceManager(ushort vendorId, ushort productId, SerialSettings settings) : this(new VidPidPair(vendorId, productId), settings)
        {
        }
        public VirtualSerialDeviceManager(VidPidPair vendorIdProductIdPair, SerialSettings settings) : this(new List<VidPidPair> { vendorIdProductIdPair }, settings)
        {
        }
        public VirtualSerialDeviceManager(List<VidPidPair> vendorIdProductIdPairs, SerialSettings settings)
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
        /// Subscribes with Win32_SerialPort. The watcher is created once and reused across
        /// restarts.
        /// </summary>
        protected override void SubscribeLookupEvent()
        {
            if (UsbEventWatcher == null)
            {
                UsbEventWatcher = new UsbEventWatcher(OnUsbEventArrived);
            }
            UsbEventWatcher.SubscribeLookupEvent((int)AutoLookupPeriod, "Win32_SerialPort", VidPidPairs);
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

        private static List<SerialDevice> GetAvailableDevices(List<VidPidPair> vidPidPairs, SerialSettings settings)
        {
            var devices = new List<SerialDevice>();
            var portNames = new List<string>();

            // T is compared by exact type, so a subclass of a listed searcher matches no branch.
            // portNames then stays empty, the lookup returns no devices, and the merge removes
            // every listed device.
            if (typeof(T) == typeof(WmiSearcher))
            {
                portNames = WmiSearcher.GetVirtualComPorts(vidPidPairs);
            }
            else if (typeof(T) == typeof(RegistrySearcher))
            {
                portNames = RegistrySearcher.GetVirtualComPorts(vidPidPairs);
            }
            else if (typeof(T) == typeof(CimV2Searcher))
            {
                portNames = CimV2Searcher.GetVirtualComPorts(vidPidPairs);
            }
            else if (typeof(T) == typeof(GeneralSearcher))
            {
                portNames = GeneralSearcher.GetVirtualComPorts(vidPidPairs);
            }
            
            // Creates one device per port name, with PortName set to the same name the driver was
            // built with.
            foreach (var portName in portNames)
            {
                var driver = new SerialDriver(portName, settings);
                devices.Add(new SerialDevice(driver) { PortName = portName });
            }

            return devices;
        }
        private static IDevice ConvertToIDevice(SerialDevice device)
        {
            return device;
        }

        #endregion

        #region USB event arrived handler

        /// <summary>
        /// Every event reruns Lookup without inspecting its contents. The lock in Lookup serializes
        /// this with any other lookup.
        /// </summary>
        private void OnUsbEventArrived(object sender, EventArrivedEventArgs e)
        {
            Lookup();
            FireAutoLookupDoneEvent();
        }

        #endregion
    }
}
