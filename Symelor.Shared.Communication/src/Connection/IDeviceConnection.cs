/*
 * A device link that sends and receives frames, reports state changes, connects and disconnects,
 * runs batch processes and creates jobs for one device.
 */
using System;
using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Drivers;

namespace Symelor.Shared.Communication.Connection
{
    public interface IDeviceConnection : IFrameControlling, IDisposable
    {
        event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;

        bool Connect();

        void Disconnect();
        void ExecuteBatchProcess(BatchProcess batchProcess);

        IJob CreateJob();

        ConnectionState State { get; set; }
        ConnectionMode Mode { get; set; }
        string DeviceFirmware { get; set; }

        IDevice Device { get; }
    }
}
