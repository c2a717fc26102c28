/*
 * Watches WMI for instance operation events on a given class whose PNPDeviceID contains a given
 * USB vendor and product ID. All events go to one EventArrived handler supplied at construction.
 * SubscribeLookupEvent takes a lock and builds a root\CIMV2 scope. It switches the thread culture
 * to en-GB and stops any earlier watchers. Then it creates and starts one ManagementEventWatcher
 * per VID/PID pair. If any step throws, every watcher is disposed and the exception is passed on.
 * UnSubscribeLookupEvent stops and disposes all watchers and nulls the list. Dispose delegates to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Threading;
using Symelor.Shared.Common.Extensions;


namespace Symelor.Shared.Drivers.PortMonitoring
{
    public class UsbEventWatcher
    {
        #region Member & Constructor

        private event EventArrivedEventHandler EventArrived;

        private List<ManagementEventWatcher> ManagementEventWatchers { get; set; }
        private readonly object _lockObject = new object();

        public UsbEventWatcher(EventArrivedEventHandler eventArrived)
        {
            EventArrived = eventArrived;
        }

        #endregion

        /// <summary>
        /// Convenience overload that wraps the single vendor/product pair in a one-element list and
        /// runs the list version.
        /// </summary>
        public void SubscribeLookupEvent(int withinInterval, string targetInstance, ushort vendorId, ushort productId)
        {
            SubscribeLookupEvent(withinInterval, targetInstance, new List<VidPidPair>{new VidPidPair(vendorId, productId)});
        }

        /// <summary>
        /// withinInterval is read as milliseconds (2000 gives a two-second WITHIN interval). An
        /// empty list leaves no watchers running. A null list throws inside the try, so any
        /// watchers are torn down before the exception is rethrown.
        /// </summary>
        public void SubscribeLookupEvent(int withinInterval, string targetInstance, List<VidPidPair> vidPidPairs)
        {
            lock (_lockObject)
            {
                // One scope is shared by every watcher this call creates. It has privileges
                // enabled and impersonation set.
                var scope = new ManagementScope(@"root\CIMV2") { Options = { EnablePrivileges = true, Impersonation = ImpersonationLevel.Impersonate} };
          
                var cultureInfo = Thread.CurrentThread.CurrentCulture;
                // Fix for German regional settings
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-GB");
                try
                {
                    // Watchers from a previous subscription are detached and stopped before their
                    // list is replaced.
                    if (ManagementEventWatchers != null && ManagementEventWatchers.Count > 0)
                    {
                        foreach (var managementEventWatcher in ManagementEventWatchers)
                        {
                            managementEventWatcher.EventArrived -= EventArrived;
                            managementEventWatcher.Stop();
                        }
                    }

                    ManagementEventWatchers = new List<ManagementEventWatcher>();

                    // n pairs produce n independent watchers. The VID and PID text comes from the
                    // ToByteArrayBigEndian and ToHexStringBigEndian extensions. The % on both
                    // sides of each LIKE lets the ID match anywhere in PNPDeviceID.
                    foreach (var vidPidPair in vidPidPairs)
                    {
                        // Query woher man ob das Device angesteckt oder entfernt wurde.
                        // Sowie die passende VID/PID Kombination hat.
                        var query = "TargetInstance ISA '" + EscapeWql(targetInstance) +
                                    "' AND TargetInstance.PNPDeviceID LIKE '%VID_" + vidPidPair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian() +
                                    "%' AND TargetInstance.PNPDeviceID LIKE '%PID_" + vidPidPair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian() + "%'";

                        // __InstanceOperationEvent is the WMI parent of the creation, deletion and
                        // modification events, so one query covers plugging in, removal and
                        // changes to a matching device.
                        var wqlEventQuery = new WqlEventQuery
                        {
                            EventClassName = "__InstanceOperationEvent",
                            WithinInterval = new TimeSpan(0, 0, 0, 0, withinInterval),
                            Condition = query
                        };

                        var managementEventWatcher = new ManagementEventWatcher(scope, wqlEventQuery);

                        // The watcher is added to the list before Start, so a Start that throws
                        // still leaves it reachable for the cleanup in the catch block.
                        ManagementEventWatchers.Add(managementEventWatcher);
                        managementEventWatcher.EventArrived += EventArrived;
                        managementEventWatcher.Start();
                    }
                }
                catch (Exception ex)
                {
                    // Cleans up every watcher created so far in this call, then rethrows.
                    UnSubscribeLookupEvent();
                    throw ex;
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
            }
        }

        /// <summary>
        /// Backslashes are doubled first, then each quote gets a backslash in front; the reverse
        /// order would double the backslash just added. Example: a'b\c becomes a\'b\\c. A null
        /// value stays null.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public void UnSubscribeLookupEvent()
        {
            // A null or empty list means nothing is subscribed, so a repeated call does nothing.
            if (ManagementEventWatchers != null && ManagementEventWatchers.Count > 0)
            {
                foreach (var managementEventWatcher in ManagementEventWatchers)
                {
                    managementEventWatcher.EventArrived -= EventArrived;
                    managementEventWatcher.Stop();
                    managementEventWatcher.Dispose();
                }

                ManagementEventWatchers.Clear();
                ManagementEventWatchers = null;
            }
        }

        public void Dispose()
        {
            UnSubscribeLookupEvent();
            GC.SuppressFinalize(this);
        }
    }
}
