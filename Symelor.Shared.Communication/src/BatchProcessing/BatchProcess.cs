/*
 * Runs a unit of work against a device connection in numbered steps and reports its progress and
 * its outcome. Execute passes the process to the connection's ExecuteBatchProcess. StartExecute
 * moves a Created process to Running, runs the subclass initialization and takes the first step
 * through ExecuteNext, which subclasses call again after each item or reply. Each step either runs
 * the next item, finishes the process or only reports progress, and FinishingBatchProcess and
 * Cancel both end in a single queued Executed event. Step handling is serialized on _batchLock,
 * while event queuing is serialized on EventQueueLock.
 */
using System;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Common;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Common.Threading;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public abstract class BatchProcess : IBatchProcess
    {
        #region Fields
        /// <summary>
        /// Held by StartExecute, ExecuteNext and Cancel. C# locks are reentrant, so a subclass that
        /// calls ExecuteNext from inside ExecuteInternal on the same thread does not block itself.
        /// </summary>
        private readonly object _batchLock = new object();
        #endregion


        #region Events
        public event EventHandler<EventArgs<ProgressInfo>> Executing;
        public event EventHandler<EventArgs<ProcessResult>> Executed;
        #endregion


        #region Properties
        /// <summary>
        /// True once State is Finished; ExecuteSynchronized polls this to end its wait.
        /// </summary>
        public bool IsExecuted { get { return State != ProcessState.Created && State == ProcessState.Finished; } }
        public ProcessState State { get; private set; }
        public ProcessResult BatchResult { get; private set; }
        public IDeviceConnection DeviceConnection { get; set; }
        public abstract int EstimatedSteps { get; }
        public abstract int EffectiveSteps { get; }
        /// <summary>
        /// Both events are enqueued here instead of being invoked directly. The queue is created on
        /// the first start, or when Executed is fired for a process that never started.
        /// </summary>
        private EventQueue EventQueue { get; set; }
        /// <summary>
        /// A new calculator is built on each start from EstimatedSteps. It is null before the first
        /// start, which FireExecutingEvent checks for.
        /// </summary>
        private ProgressCalculator ProgressCalculator { get; set; }

        private object EventQueueLock { get; set; }
        /// <summary>
        /// Set once Executed has been queued; from then on no Executing or Executed event is queued
        /// again.
        /// </summary>
        private bool IsEventQueueFinished { get; set; }
        #endregion


        #region Construction
        /// <summary>
        /// Leaves the process in Created with an Undefined result, which is the only state
        /// StartExecute acts on.
        /// </summary>
        protected BatchProcess()
        {
            EventQueueLock = new object();
            IsEventQueueFinished = false;
            State = ProcessState.Created;
            BatchResult = ProcessResult.Undefined;
            EventQueue = null;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Throws when no connection is set; otherwise the actual start is left to the connection's
        /// ExecuteBatchProcess.
        /// </summary>
        public void Execute()
        {
            if (DeviceConnection == null)
            {
                throw new NullReferenceException("DeviceConnection is not set!");
            }

            DeviceConnection.ExecuteBatchProcess(this);
        }

        public void Execute(IDeviceConnection deviceConnection)
        {
            DeviceConnection = deviceConnection;
            Execute();
        }

        /// <summary>
        /// Blocks the caller and polls IsExecuted every 5 ms. Once the timeout has passed,
        /// FinishingBatchProcess(Timeout) sets Finished unless the process already finished, and
        /// that ends the loop. For example, with a 2 s timeout and no result, the call returns
        /// after about 2 s with BatchResult Timeout.
        /// </summary>
        public void ExecuteSynchronized(TimeSpan timeout)
        {
            DateTime startTime = DateTime.Now;

            Execute();

            while (!IsExecuted)
            {
                // Timeoutcheck
                if (startTime.Add(timeout) < DateTime.Now)
                {
                    FinishingBatchProcess(ProcessResult.Timeout);
                }

                Thread.Sleep(5);
            }
        }

        public void ExecuteSynchronized(IDeviceConnection deviceConnection, TimeSpan timeout)
        {
            DeviceConnection = deviceConnection;
            ExecuteSynchronized(timeout);
        }

        /// <summary>
        /// A graceful cancel, which ends with the result Aborted.
        /// </summary>
        public void Cancel()
        {
            Cancel(false);
        }

        /// <summary>
        /// Both branches hold an intermediate state while CancelInternal runs, then set Finished
        /// and queue Executed: an immediate cancel gives Canceled, a graceful one Aborted. State
        /// and BatchResult are set whatever the current state is, but Executed is queued only if it
        /// was not queued before.
        /// </summary>
        public void Cancel(bool cancelImmediately)
        {
            // Locking
            lock (_batchLock)
            {
                // Cancel now - cancel process in a hurry
                if (cancelImmediately)
                {
                    State = ProcessState.CancelRunning;

                    CancelInternal(true);

                    State = ProcessState.Finished;
                    BatchResult = ProcessResult.Canceled;

                    FireExecutedEvent(BatchResult);
                }
                else
                {
                    State = ProcessState.CancelAndFinishRunning;

                    CancelInternal(false);

                    State = ProcessState.Finished;
                    BatchResult = ProcessResult.Aborted;

                    FireExecutedEvent(BatchResult);
                }
            }
        }

        /// <summary>
        /// A missing connection ends the process with Error. Only a Created process is started, so
        /// a second call on a running or finished process does nothing.
        /// </summary>
        internal void StartExecute()
        {
            // Locking
            lock (_batchLock)
            {
                if (DeviceConnection == null)
                {
                    FinishingBatchProcess(ProcessResult.Error);
                    return;
                }

                if (State == ProcessState.Created)
                {
                    if (EventQueue == null)
                    {
                        // The queue is created lazily, so progress events are queued only once the
                        // process has started.
                        EventQueue = new EventQueue($"Batch Process ({GetType().Name}) | Created: {DateTime.Now}");
                    }

                    State = ProcessState.Running;
                    BatchResult = ProcessResult.Undefined;
                    // Sized from EstimatedSteps at this moment. For example, a Job holding three
                    // commands of one step each gets 3.
                    ProgressCalculator = new ProgressCalculator(EstimatedSteps);

                    // Execute Command
                    if (InitializeExecution())
                    {
                        ExecuteNext();
                    }
                    else
                    {
                        // InitializeExecution refused the start, so the process ends with Error
                        // without running any item.
                        FinishingBatchProcess(ProcessResult.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Each call counts one step through UpdateProgress, so the call from StartExecute already
        /// makes CurrentStep 1. Trace for a command with one frame in
        /// ProcessOneAndWaitForItsResponse mode: the first call is step 1 and sends the frame; the
        /// Continue reply calls again, step 2 finds no items, IsProcessFinished is true, and the
        /// process ends with Success. An exception from ExecuteInternal ends it with Error.
        /// </summary>
        protected void ExecuteNext()
        {
            lock (_batchLock)
            {
                // Cleanup last command
                UpdateProgress();

                // Execute Command
                if (HasItemsToExecute())
                {
                    try
                    {
                        // Progress is queued before the item runs.
                        FireExecutingEvent();

                        ExecuteInternal();
                    }
                    catch (Exception e)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                        }

                        FinishingBatchProcess(ProcessResult.Error);
                    }
                }
                else if (IsProcessFinished())
                {
                    FinishingBatchProcess(ProcessResult.Success);
                }
                else
                {
                    // Nothing is left to run but the subclass is not finished, for example while
                    // replies are still outstanding. Progress is reported and the process waits
                    // for the next call.
                    FireExecutingEvent();
                }
            }
        }

        /// <summary>
        /// Skipped before the first start and after Executed was queued. The event carries a
        /// snapshot of the estimated steps and the current progress.
        /// </summary>
        protected void FireExecutingEvent()
        {
            lock (EventQueueLock)
            {
                if (!IsEventQueueFinished && ProgressCalculator != null)
                {
                    var info = new ProgressInfo(ProgressCalculator.EstimatedSteps, ProgressCalculator.CurrentProgress);
                    EventQueue.Enqueue(Executing, this, new EventArgs<ProgressInfo>(info));
                }
            }
        }

        /// <summary>
        /// Does nothing once State is Finished. The order is: record the result, force the step
        /// count to the end, queue a last Executing event, let the subclass clean up in
        /// FinalizeExecution, set Finished, then queue Executed.
        /// </summary>
        protected void FinishingBatchProcess(ProcessResult processResult)
        {
            if (State != ProcessState.Finished)
            {
                BatchResult = processResult;

                if (ProgressCalculator != null)
                {
                    ProgressCalculator.SetToFinished();
                }

                // fire last executing (set progress to 100%)
                FireExecutingEvent();

                FinalizeExecution();

                State = ProcessState.Finished;

                // Fire Executed
                FireExecutedEvent(processResult);
            }
        }

        /// <summary>
        /// Advances the step and reloads EffectiveSteps from the subclass; each setter recalculates
        /// CurrentProgress. This needs the ProgressCalculator that StartExecute creates.
        /// </summary>
        protected void UpdateProgress()
        {
            ProgressCalculator.CurrentStep++;
            ProgressCalculator.EffectiveSteps = EffectiveSteps;

            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Fine, string.Format("BatchProcess.UpdateProgress: {0} in {1}", ProgressCalculator, this));
            }
        }

        /// <summary>
        /// Only the first call has an effect. The finished flag is set even when Executed has no
        /// subscribers, so later Executing events are dropped as well.
        /// </summary>
        private void FireExecutedEvent(ProcessResult result)
        {
            lock (EventQueueLock)
            {
                if (!IsEventQueueFinished)
                {
                    IsEventQueueFinished = true;

                    if (Executed != null)
                    {
                        if (EventQueue == null)
                        {
                            EventQueue = new EventQueue($"Batch Process ({GetType().Name}) | Created: {DateTime.Now}");
                        }

                        EventQueue.Enqueue(Executed, this, new EventArgs<ProcessResult>(result), true);
                    }
                }
            }
        }

        /// <summary>
        /// These are the subclass hooks. ExecuteInternal runs one item, a false InitializeExecution
        /// fails the start, CancelInternal drops pending work, and HasItemsToExecute and
        /// IsProcessFinished steer ExecuteNext. FinalizeExecution runs before Finished is set, and
        /// FinishingBatchProcess ignores its return value.
        /// </summary>
        protected abstract void ExecuteInternal();
        protected abstract bool InitializeExecution();
        protected abstract void CancelInternal(bool cancelImmediately);
        protected abstract bool HasItemsToExecute();
        protected abstract bool IsProcessFinished();
        protected abstract bool FinalizeExecution();
        #endregion
    }
}
