/*
 * Declares a device manager contract. Lookup and DeviceList expose devices as read-only
 * collections. Auto lookup is started with a period, optionally with polling, and can be stopped
 * or have its period changed. Events report finished lookups, period changes, and added or removed
 * devices.
 */
using System;
using System.Collections.ObjectModel;

namespace Symelor.Shared.Drivers
{
    public interface IDeviceManager : IDisposable
    {
        event EventHandler AutoLookupDone;
        event EventHandler AutoLookupPeriodChanged;
        event EventHandler<DeviceEventArgs> DeviceAdded;
        event EventHandler<DeviceEventArgs> DeviceRemoved;

        ReadOnlyCollection<IDevice> Lookup();
        ReadOnlyCollection<IDevice> DeviceList { get; }
        bool IsAutoLookupRunning { get; }
        uint AutoLookupPeriod { get; set; }

        void StartAutoLookup(uint period);
        void StartAutoLookup(uint period, bool doPolling);
        void StopAutoLookup();
        bool IsDeviceAvailable(IDevice device);
    }
}
