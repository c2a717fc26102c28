/*
 * Declares a cancelable, executable unit of device work that reports progress through Executing
 * and its outcome through Executed, and can run on a given connection or synchronously within a
 * timeout.
 */
using System;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Common;
using Symelor.Shared.Common.Processing;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public interface IBatchProcess : IExecutable, ICancelable
    {
        event EventHandler<EventArgs<ProgressInfo>> Executing;
        event EventHandler<EventArgs<ProcessResult>> Executed;

        bool IsExecuted { get; }

        ProcessState State { get; }

        ProcessResult BatchResult { get; }

        void Execute(IDeviceConnection deviceConnection);

        void ExecuteSynchronized(TimeSpan timeout);

        void ExecuteSynchronized(IDeviceConnection deviceConnection, TimeSpan timeout);
    }
}
