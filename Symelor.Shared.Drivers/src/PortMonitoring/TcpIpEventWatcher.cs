/*
 * Keeps a list of WMI ManagementEventWatcher objects that all share one EventArrived handler,
 * which is given at construction. SubscribeLookupEvent runs under a lock. It switches the thread
 * culture to en-GB and restores it afterwards. It detaches and stops any watchers left from a
 * previous call and puts an empty list in their place. UnSubscribeLookupEvent detaches, stops and
 * disposes every watcher and sets the list to null, and Dispose only calls it. A null or empty
 * list means no watcher is held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Threading;


namespace Symelor.Shared.Drivers.PortMonitoring
{
    public class TcpIpEventWatcher
    {
        #region Member & Constructor

        /// <summary>
        /// The same delegate instance is attached to and removed from each watcher, so the -= calls
        /// match what was added.
        /// </summary>
        private event EventArrivedEventHandler EventArrived;

        private List<ManagementEventWatcher> ManagementEventWatchers { get; set; }
        /// <summary>
        /// Only SubscribeLookupEvent takes this lock, so two subscribe calls cannot work on the
        /// watcher list at the same time.
        /// </summary>
        private readonly object _lockObject = new object();

        public TcpIpEventWatcher(EventArrivedEventHandler eventArrived)
        {
            EventArrived = eventArrived;
        }

        #endregion

        public void SubscribeLookupEvent(int withinInterval, string targetInstance)
        {
           

            lock (_lockObject)
            {
                // Saved before the switch so the finally block can put the caller's culture back
                // whether the body succeeds or throws.
                var cultureInfo = Thread.CurrentThread.CurrentCulture;
                // Fix for German regional settings
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-GB");
                try
                {
                    // Old watchers are detached and stopped before the list is replaced, so the
                    // handler no longer receives their events.
                    if (ManagementEventWatchers != null && ManagementEventWatchers.Count > 0)
                    {
                        foreach (var managementEventWatcher in ManagementEventWatchers)
                        {
                            managementEventWatcher.EventArrived -= EventArrived;
                            managementEventWatcher.Stop();
                        }
                    }

                    ManagementEventWatchers = new List<ManagementEventWatcher>();

                }
                catch (Exception ex)
                {
                    // On any failure, every watcher is torn down and the list is nulled before the
                    // exception goes back to the caller.
                    UnSubscribeLookupEvent();

                    throw ex;
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
            }
           
        }

        public void UnSubscribeLookupEvent()
        {
            // When the list is null or empty this does nothing, so calling it a second time has no
            // effect.
            if (ManagementEventWatchers != null && ManagementEventWatchers.Count > 0)
            {
                foreach (var managementEventWatcher in ManagementEventWatchers)
                {
                    managementEventWatcher.EventArrived -= EventArrived;
                    managementEventWatcher.Stop();
                    managementEventWatcher.Dispose();
                }

                ManagementEventWatchers.Clear();
                // Null is the unsubscribed state that both methods test for.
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
