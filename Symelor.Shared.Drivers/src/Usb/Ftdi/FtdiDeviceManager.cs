/*
 * Finds FTDI devices for one or more vendor/product pairs and refreshes the list when Windows
 * reports Plug and Play changes through WMI. A lookup queries each pair in turn and merges the
 * results without duplicates. Subscribing creates the event watcher once and watches
 * Win32_PnPEntity at the AutoLookupPeriod interval. When an entity whose service is FTDIBUS is
 * created, a background thread repeats the lookup for six seconds. For any other event class, one
 * lookup runs only when the entity has a service and it is not FTDIBUS.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Threading;

using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers.PortMonitoring;

namespace Symelor.Shared.Drivers.Usb.Ftdi
{
    public class FtdiDeviceManager : DeviceManager
    {
        /// <summary>
        /// Stays null when the constructor receives a null or empty list.
        /// </summary>
        public List<VidPidPair> VidPidPairs { get; private set; }

        /// <summary>
        /// Returns an id only when there is exactly one pair; with none or with two or more pairs
        /// the result is 0.
        /// </summary>
        public UInt16 VendorId
        {
            get
            {
                if ((VidPidPairs != null) && (VidPidPairs.Count == 1))
                {
                    return VidPidPairs[0].VendorId;
                }
                return 0;
            }
        }

        public UInt16 ProductId
        {
            get
            {
                if ((VidPidPairs != null) && (VidPidPairs.Count == 1))
                {
                    return VidPidPairs[0].ProductId;
                }
                return 0;
            }
        }

        public FtdiSettings FtdiSettings { get; private set; }

        #region UsbEventWatcher

        private UsbEventWatcher UsbEventWatcher { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FtdiDeviceManager" /> class.
        /// </summary>
        public FtdiDeviceManager(UInt16 vendorId, UInt16 productId, FtdiSettings settings)
            : this(new VidPidPair(vendorId, productId), settings)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtdiDeviceManager" /> class.
        /// </summary>
        public FtdiDeviceManager(VidPidPair vendorIdProductIdPair, FtdiSettings settings)
            : this(new List<VidPidPair> { vendorIdProductIdPair }, settings)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtdiDeviceManager" /> class.
        /// </summary>
        public FtdiDeviceManager(List<VidPidPair> vendorIdProductIdPairs, FtdiSettings settings)
        {
            if ((vendorIdProductIdPairs != null) && (vendorIdProductIdPairs.Count > 0))
            {
                VidPidPairs = vendorIdProductIdPairs;
            }
            FtdiSettings = settings;
        }

        #endregion

        public override void Dispose()
        {
            // The watcher is disposed before the base class so no event reaches a half-disposed
            // manager through it.
            UsbEventWatcher?.Dispose();
            base.Dispose();
        }

        protected override void SubscribeLookupEvent()
        {
            // The watcher is built once and reused by later subscribe calls, keeping the same
            // event handler.
            if (UsbEventWatcher == null)
            {
                UsbEventWatcher = new UsbEventWatcher(OnUsbEventArrived);
            }
            UsbEventWatcher.SubscribeLookupEvent((int)AutoLookupPeriod, "Win32_PnPEntity", VidPidPairs);
        }

        protected override void UnSubscribeLookupEvent()
        {
            UsbEventWatcher?.UnSubscribeLookupEvent();
        }

        protected override List<IDevice> LookupInternal()
        {
            List<FtdiDevice> result = null;
            // Each pair is queried separately; the first non-null list becomes the result and
            // later lists are merged in.
            foreach (var vidPid in VidPidPairs)
            {
                var devices = FtdiDevice.GetAvailableDevices(vidPid.VendorId, vidPid.ProductId, FtdiSettings);
                if (devices == null)
                {
                    continue;
                }
                if (result == null)
                {
                    result = devices;
                }
                else
                {
                    foreach (var device in devices)
                    {
                        // Contains uses FtdiDevice.Equals, so a device reported under two pairs is
                        // kept once: [d1,d2] then [d2,d3] gives [d1,d2,d3].
                        if (!result.Contains(device))
                        {
                            result.Add(device);
                        }
                    }
                }
            }
            // Null when every pair returned null; ConvertAll only upcasts each device to IDevice.
            return result?.ConvertAll(ConvertToIDevice);
        }

        private static IDevice ConvertToIDevice(FtdiDevice device)
        {
            return device;
        }

        private void OnUsbEventArrived(object sender, EventArrivedEventArgs e)
        {
            if (e.NewEvent == null)
            {
                return;
            }

            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
            {
                // Creation events count only when TargetInstance is a ManagementBaseObject whose
                // Service equals "FTDIBUS".
                if (!(e.NewEvent["TargetInstance"] is ManagementBaseObject targetInstance) || targetInstance["Service"] == null || !targetInstance["Service"].Equals("FTDIBUS"))
                {
                    return;
                }

                // The background thread lets the handler return at once and does not keep the
                // process alive; the done event fires right after the thread starts, before its
                // lookups finish.
                var thread = new Thread(LookupForATime) { IsBackground = true };
                thread.Start();
                FireAutoLookupDoneEvent();
            }
            else
            {
                // Here the condition is inverted: the event is ignored when Service is missing or
                // equals "FTDIBUS".
                if (!(e.NewEvent["TargetInstance"] is ManagementBaseObject targetInstance) || targetInstance["Service"] == null || targetInstance["Service"].Equals("FTDIBUS"))
                {
                    return;
                }

                Lookup();
                FireAutoLookupDoneEvent();
            }
        }

        private void LookupForATime()
        {
            // Lookup runs, then sleeps 100 ms, until six seconds of wall-clock time have passed,
            // so at most about 60 lookups take place.
            var maxWaitTime = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 6);
            var startTime = DateTime.Now;
            while (startTime.Add(maxWaitTime) > DateTime.Now)
            {
                Lookup();
                Thread.Sleep(millisecondsTimeout: 100);
            }
        }
    }
}
