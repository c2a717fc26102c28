/*
 * Keeps a list of devices found by a derived class's LookupInternal and reconciles it on each
 * Lookup. New matches raise DeviceAdded; devices no longer found are disposed and raise
 * DeviceRemoved. Lookups run on demand, on a background polling thread that repeats every
 * AutoLookupPeriod milliseconds, or in event mode after SubscribeLookupEvent hands change
 * notifications to the derived class. _lookupLock serializes whole lookups, while _lookupListLock
 * guards the list during merging and availability checks. StartAutoLookup and StopAutoLookup share
 * the IsAutoLookupRunning flag, which also ends the polling loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers
{
    public abstract class DeviceManager : IDeviceManager
    {
        #region Fields

        /// <summary>
        /// Owned by the manager: devices removed from it are disposed here, and callers only ever
        /// get a read-only view.
        /// </summary>
        private readonly List<IDevice> _deviceList;
        /// <summary>
        /// Set only in polling mode. StopAutoLookup uses its presence to choose between joining the
        /// thread and unsubscribing the event.
        /// </summary>
        private Thread _lookupThread;
        private bool _disposed;

        #endregion

        #region Event handling

        /// <summary>
        /// LookupInternal returns the devices present now, or null to have every listed device
        /// removed. SubscribeLookupEvent and UnSubscribeLookupEvent start and stop event-mode
        /// notification.
        /// </summary>
        protected abstract void SubscribeLookupEvent();
        protected abstract void UnSubscribeLookupEvent();
        protected abstract List<IDevice> LookupInternal();

        public event EventHandler AutoLookupDone;
        public event EventHandler AutoLookupPeriodChanged;
        public event EventHandler<DeviceEventArgs> DeviceAdded;
        public event EventHandler<DeviceEventArgs> DeviceRemoved;

        #endregion

        #region Properties

        /// <summary>
        /// AsReadOnly wraps the live list without copying, so the returned view reflects later
        /// merges.
        /// </summary>
        public ReadOnlyCollection<IDevice> DeviceList
        {
            get
            {
                return _deviceList.AsReadOnly();
            }
        }
        public bool IsAutoLookupRunning { get; private set; }
        /// <summary>
        /// The setter raises AutoLookupPeriodChanged only when the value actually differs. The
        /// polling loop rereads the period after each lookup.
        /// </summary>
        public uint AutoLookupPeriod
        {
            get
            {
                return _lookupPeriod;
            }
            set
            {
                if (!_lookupPeriod.Equals(value))
                {
                    _lookupPeriod = value;
                    FireAutoLookupPeriodChangedEvent();
                }
            }
        }

        #endregion

        #region Lock

        /// <summary>
        /// _lookupLock serializes whole Lookup calls from callers, the polling thread and event
        /// handlers. _lookupListLock guards only the list scans in MergeLookupDeviceList and
        /// IsDeviceAvailable.
        /// </summary>
        private readonly object _lookupLock = new object();
        private readonly object _lookupListLock = new object();

        #endregion

        #region Declaration(s) & Constructor(s)

        /// <summary>
        /// The default period is in milliseconds: 2000 gives 20 polling ticks of 100 ms between
        /// lookups.
        /// </summary>
        private uint _lookupPeriod = 2000;

        protected DeviceManager()
        {
            _deviceList = new List<IDevice>();
        }

        #endregion

        #region IDeviceManager implementation

        /// <summary>
        /// The returned collection is the same live view as DeviceList, not a snapshot of this
        /// lookup.
        /// </summary>
        public ReadOnlyCollection<IDevice> Lookup()
        {
            lock (_lookupLock)
            {
                var lookupDevices = LookupInternal();
                MergeLookupDeviceList(lookupDevices);
                return DeviceList;
            }
        }

        #endregion

        #region AutoLookup methods

        /// <summary>
        /// A second call while already running only updates the period. In event mode, the first
        /// lookup and the subscription happen synchronously on the caller's thread. A
        /// ManagementException from either switches to polling, which starts a background thread
        /// that does its own initial lookup.
        /// </summary>
        public void StartAutoLookup(uint period, bool doPolling)
        {
            AutoLookupPeriod = period;
            if (!IsAutoLookupRunning)
            {
                IsAutoLookupRunning = true;
                if (!doPolling)
                {
                    try
                    {
                        AutoLookup(false);
                    }
                    catch (ManagementException e)
                    {
                        doPolling = true;
                        if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), e);
                    }
                }
                if (doPolling && _lookupThread == null)
                {
                    _lookupThread = new Thread(AutoLookup) { IsBackground = true, Name = "Device Management Lookup thread", Priority = ThreadPriority.BelowNormal };
                    _lookupThread.Start();
                }
            }
        }
        /// <summary>
        /// This overload always polls.
        /// </summary>
        public void StartAutoLookup(uint period)
        {
            StartAutoLookup(period, true);
        }
        /// <summary>
        /// Clearing the flag ends the polling loop once its current tick or lookup finishes, so the
        /// 200 ms Join usually suffices. The thread reference is dropped either way, and as a
        /// background thread it does not keep the process alive.
        /// </summary>
        public void StopAutoLookup()
        {
            if (IsAutoLookupRunning)
            {
                IsAutoLookupRunning = false;
                if (_lookupThread != null)
                {
                    if (_lookupThread.IsAlive)
                    {
                        _lookupThread.Join(200);
                    }
                    _lookupThread = null;
                }
                else
                {
                    // Without a thread the manager is in event mode, so the subscription is
                    // removed instead. A ManagementException is logged and not rethrown.
                    try
                    {
                        UnSubscribeLookupEvent();
                    }
                    catch (ManagementException e)
                    {
                        if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), e);
                    }
                }
            }
        }

        #endregion

        #region IsDeviceAvailable methods

        /// <summary>
        /// Matching calls device.Equals against each listed entry, so the result depends on the
        /// device type's equality rather than on reference identity. A null device gives false.
        /// </summary>
        public bool IsDeviceAvailable(IDevice device)
        {
            bool ret = false;
            if (device != null)
            {
                // This scan takes the list lock, so it does not run at the same time as a merge
                // changing the list.
                lock (_lookupListLock)
                {
                    foreach (var listedDevice in _deviceList)
                    {
                        if (device.Equals(listedDevice))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        #endregion

        #region IDisposable implementation

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool dispose)
        {
            if (!_disposed)
            {
                if (dispose)  // Move this call at the beginning of the derived classes implementation to avoid ObjectDisposedException in the derived classes.
                {
                    StopAutoLookup();
                }
                _disposed = true;
            }
        }

        #endregion

        #region Events related support methods

        /// <summary>
        /// Protected so derived event-mode handlers can announce a finished lookup the same way the
        /// polling loop does.
        /// </summary>
        protected void FireAutoLookupDoneEvent()
        {
            AutoLookupDone?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Lookup related methods

        /// <summary>
        /// Example: a period of 2000 gives 20 iterations, so with 100 ms sleeps a lookup runs
        /// roughly every 2 s plus the lookup's own time. A period under 100 gives 0 iterations, and
        /// a lookup then runs on every tick.
        /// </summary>
        private void AutoLookup(bool doPolling)
        {
            var iterations = (int)(AutoLookupPeriod / 100);
            var idx = 0;

            // This first lookup is outside any try, so in event mode its exceptions reach the
            // catch in StartAutoLookup.
            Lookup(); // Initial lookup

            FireAutoLookupDoneEvent(); // this was needed for connecting to a F13 module when the application was already running

            // Event mode stops here and leaves further lookups to the subscription.
            if (!doPolling)
            {
                SubscribeLookupEvent();
                return;
            }

            while (IsAutoLookupRunning)
            {
                Interlocked.Increment(ref idx);
                if (idx >= iterations)
                {
                    // Failures in later lookups are logged, and the loop keeps polling.
                    try
                    {
                        Lookup();
                        FireAutoLookupDoneEvent();
                    }
                    catch (Exception e)
                    {
                        if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), e);
                    }
                    idx = 0;
                    // Rereading the period here lets a changed AutoLookupPeriod take effect from
                    // the next cycle.
                    iterations = (int)(AutoLookupPeriod / 100);
                }
                Thread.Sleep(100);
            }
        }
        private void AutoLookup()
        {
            AutoLookup(true);
        }
        /// <summary>
        /// Example: list {A, B} and lookup {B, C} give discarded {A}. C is added and DeviceAdded
        /// raised; then A is disposed, removed and DeviceRemoved raised, leaving {B, C}. The
        /// lookup's own B object is not added, because an equal entry is already listed. A null or
        /// empty lookup removes every listed device.
        /// </summary>
        private void MergeLookupDeviceList(List<IDevice> lookupDevices)
        {
            lock (_lookupListLock)
            {
                var discardedTmpDevices = new List<IDevice>();
                bool found;
                if (lookupDevices == null)
                {
                    // Copies first, because RemoveDevice changes _deviceList, which cannot be
                    // modified while it is being enumerated.
                    discardedTmpDevices.AddRange(_deviceList);
                    foreach (var discardedTmpDevice in discardedTmpDevices)
                    {
                        RemoveDevice(discardedTmpDevice);
                    }
                }
                else
                {
                    found = false;
                    foreach (var device in _deviceList)
                    {
                        foreach (var lookupDevice in lookupDevices)
                        {
                            if (device.Equals(lookupDevice))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            discardedTmpDevices.Add(device);
                        }
                        found = false;
                    }
                    foreach (var device in lookupDevices)
                    {
                        foreach (var listedDevice in _deviceList)
                        {
                            if (listedDevice.Equals(device))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            AddDevice(device);
                        }
                        found = false;
                    }
                    // Removals are collected and done after both scans, since removing inside the
                    // first loop would change _deviceList while it is enumerated.
                    foreach (var discardedTmpDevice in discardedTmpDevices)
                    {
                        RemoveDevice(discardedTmpDevice);
                    }
                }
            }
        }
        /// <summary>
        /// Disposal comes before removal. A Dispose failure is logged, and the device is still
        /// removed and announced. This locks the list object itself, a different lock from
        /// _lookupListLock; both are reentrant for the thread already holding them.
        /// </summary>
        private void RemoveDevice(IDevice device)
        {
            if (device != null)
            {
                lock (_deviceList)
                {
                    if (_deviceList.Contains(device))
                    {
                        try
                        {
                            device.Dispose();
                        }
                        catch (Exception e)
                        {
                            if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), e);
                        }
                        _deviceList.Remove(device);
                        FireDeviceRemovedEvent(device);
                    }
                }
            }
        }
        /// <summary>
        /// Contains uses the device's Equals, so a device equal to one already listed is not added
        /// twice.
        /// </summary>
        private void AddDevice(IDevice device)
        {
            lock (_deviceList)
            {
                if (!_deviceList.Contains(device))
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "AddDevice: " + device);
                    _deviceList.Add(device);
                    FireDeviceAddedEvent(device);
                }
            }
        }

        #endregion

        #region Events firing

        private void FireAutoLookupPeriodChangedEvent()
        {
            AutoLookupPeriodChanged?.Invoke(this, EventArgs.Empty);
        }
        private void FireDeviceAddedEvent(IDevice device)
        {
            DeviceAdded?.Invoke(this, new DeviceEventArgs(device));
        }
        private void FireDeviceRemovedEvent(IDevice device)
        {
            DeviceRemoved?.Invoke(this, new DeviceEventArgs(device));
        }

        #endregion
    }
}
