/*
 * Runs queued batch processes one at a time on a background thread. The watcher loop polls every
 * ThreadTimeout milliseconds. When no process is running and the queue is not empty, it dequeues
 * one, subscribes to its events, starts the watchdog and calls StartExecute. Executing events
 * reset the watchdog, and the Executed event stops it, unsubscribes and frees the slot for the
 * next process. If the watchdog elapses, the current process is cancelled immediately, which
 * queues its Executed event and so frees the slot too. _queueLock guards the queue and the free
 * flag, and _watchdogLock guards the watchdog and the cancel.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Timers;

using Symelor.Shared.Common.Processing;
using Symelor.Shared.Common.Timers;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public class BatchProcessManager : IDisposable
    {
        #region Fields
        private readonly object _queueLock = new object();
        /// <summary>
        /// Guards Watchdog, which Dispose sets to null, against the event handlers that touch it.
        /// </summary>
        private readonly object _watchdogLock = new object();
        #endregion


        #region Properties
        private Queue<BatchProcess> BatchProcessQueue { get; set; }
        private Thread BatchProcessThead { get; set; }
        /// <summary>
        /// False from the start of a process until its Executed event, which keeps at most one
        /// process running.
        /// </summary>
        private bool IsPoolFreeForNextBatchProcess { get; set; }
        private BatchProcess CurrentBatchProcess { get; set; }
        private WatchdogTimer Watchdog { get; set; }
        /// <summary>
        /// Cleared by Dispose to end the watcher loop, which checks it again inside _queueLock
        /// before starting a process.
        /// </summary>
        private bool _IsBatchProcessWatcherRunning = true;
        /// <summary>
        /// Pause between polls in milliseconds, 10 by default; it can only be set.
        /// </summary>
        private int _threadTimeout = 10;
        public int ThreadTimeout { set { _threadTimeout = value; } }
        #endregion


        #region Construction
        /// <summary>
        /// The timeout goes to the WatchdogTimer, whose Elapsed event cancels the running process.
        /// The watcher thread starts here and is a background thread.
        /// </summary>
        public BatchProcessManager(TimeSpan timeout)
        {
            IsPoolFreeForNextBatchProcess = true;
            Watchdog = new WatchdogTimer(timeout);
            Watchdog.Elapsed += OnWatchdogElapsed;
            BatchProcessQueue = new Queue<BatchProcess>();
            BatchProcessThead = new Thread(BatchProcessWatcher) { IsBackground = true, Name = "BatchProcessWatcher", Priority = ThreadPriority.Normal };
            BatchProcessThead.Start();
        }

        public void EnqueueBatchProcess(BatchProcess batchProcess)
        {
            lock (_queueLock)
            {
                BatchProcessQueue.Enqueue(batchProcess);
            }
        }

        /// <summary>
        /// Stops the loop, drops waiting processes, detaches from the current process without
        /// cancelling it, and stops the watchdog. The watcher thread is not waited for.
        /// </summary>
        public void Dispose()
        {
            _IsBatchProcessWatcherRunning = false;

            lock (_queueLock)
            {
                if (BatchProcessQueue != null)
                {
                    BatchProcessQueue.Clear();
                }
            }

            if (CurrentBatchProcess != null)
            {
                CurrentBatchProcess.Executed -= OnBatchProcessExecuted;
                CurrentBatchProcess.Executing -= OnBatchProcessExecuting;
                CurrentBatchProcess = null;
            }

            lock (_watchdogLock)
            {
                if (Watchdog != null)
                {
                    Watchdog.Stop();
                    Watchdog.Dispose();
                    Watchdog = null;
                }
            }
        }

        #endregion
        /// <summary>
        /// Only waiting processes are dropped; a running one is left alone.
        /// </summary>
        internal void ClearBatchProcessQueue()
        {
            lock (_queueLock)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Fine, BatchProcessQueue.Count.ToString() + " BatchProcesses will be cleared!");
                }

                BatchProcessQueue.Clear();
            }
        }

        #region Methods

        private void BatchProcessWatcher()
        {
            while (_IsBatchProcessWatcherRunning)
            {
                // Check Queue
                lock (_queueLock)
                {
                    if (_IsBatchProcessWatcherRunning && IsPoolFreeForNextBatchProcess && BatchProcessQueue.Count > 0)
                    {
                        CurrentBatchProcess = BatchProcessQueue.Dequeue();

                        // A process that is already Finished, for example one cancelled while it
                        // waited, is skipped without events, and the slot stays free.
                        if (CurrentBatchProcess.State != ProcessState.Finished)
                        {
                            IsPoolFreeForNextBatchProcess = false;

                            CurrentBatchProcess.Executed += OnBatchProcessExecuted;
                            CurrentBatchProcess.Executing += OnBatchProcessExecuting;

                            // Start Watchdog
                            Watchdog.Start();
                            // StartExecute runs on the watcher thread while _queueLock is held, so
                            // EnqueueBatchProcess callers wait until it returns.
                            CurrentBatchProcess.StartExecute();
                        }
                    }
                }

                Thread.Sleep(_threadTimeout);
            }
        }
        #endregion


        #region Eventhandler
        private void OnBatchProcessExecuting(object sender, Common.EventArgs<ProgressInfo> e)
        {
            lock (_watchdogLock)
            {
                // Reset the Watchdog, to prevent the Watchdog from beeing activated
                if (Watchdog != null) Watchdog.Reset();
            }
        }

        /// <summary>
        /// Unsubscribes from CurrentBatchProcess rather than from the sender, and frees the slot so
        /// the next loop iteration can dequeue.
        /// </summary>
        private void OnBatchProcessExecuted(object sender, Common.EventArgs<ProcessResult> e)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Fine, "Batch process has been executed in BatchProcessManager. Stopping Watchdog.");
            }

            lock (_watchdogLock)
            {
                // stop Watchdog.Timer
                if (Watchdog != null) Watchdog.Stop();
            }

            if (CurrentBatchProcess != null)
            {
                CurrentBatchProcess.Executed -= OnBatchProcessExecuted;
                CurrentBatchProcess.Executing -= OnBatchProcessExecuting;
            }

            lock (_queueLock)
            {
                IsPoolFreeForNextBatchProcess = true;
            }
        }

        /// <summary>
        /// Cancel(true) sets Finished and queues Executed, so OnBatchProcessExecuted later stops
        /// the watchdog and frees the slot.
        /// </summary>
        private void OnWatchdogElapsed(object sender, ElapsedEventArgs e)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Fine, "Watchdog-Timer in BatchProcessManager has elapsed.");
            }

            lock (_watchdogLock)
            {
                // Cancel the current command to prevent command response loss
                if (CurrentBatchProcess != null) CurrentBatchProcess.Cancel(true);
            }
        }
        #endregion
    }
}
