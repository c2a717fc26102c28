/*
 * Runs child batch processes one after another as a single process on the job's connection.
 * AddTask queues children only while the job is still Created. Each ExecuteInternal call dequeues
 * one child, subscribes to it and starts it directly. A child's Executing event is passed on as
 * the job's progress. A child that finishes with Success leads to ExecuteNext and the next child,
 * while any other result ends the job with that result. Step counts are summed over finished and
 * waiting children.
 */
using Symelor.Shared.Communication.Connection;
using System.Collections.Generic;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public sealed class Job : BatchProcess, IJob
    {
        #region Fields
        private readonly object _TaskLock = new object();
        #endregion


        #region Properties
        /// <summary>
        /// Returns a copy, so callers cannot change the internal list.
        /// </summary>
        public List<BatchProcess> ExecutedTasks
        {
            get
            {
                var result = new List<BatchProcess>();
                result.AddRange(ExecutedTasksInternal);
                return result;
            }
        }

        /// <summary>
        /// The child started most recently; it stays set after that child finishes.
        /// </summary>
        public BatchProcess CurrentTask { get; private set; }
        /// <summary>
        /// Counts the children accepted by AddTask; it is never decreased.
        /// </summary>
        public int TaskCounter { get; private set; }
        /// <summary>
        /// Sums both finished and waiting children, so the total stays the same as children move
        /// from the queue to the finished list; three commands give 3.
        /// </summary>
        public override int EstimatedSteps
        {
            get
            {
                var result = 0;

                foreach (var batchProcess in ExecutedTasksInternal)
                {
                    result += batchProcess.EstimatedSteps;
                }

                foreach (var batchProcess in Tasks.ToArray())
                {
                    result += batchProcess.EstimatedSteps;
                }

                return result;
            }
        }

        public override int EffectiveSteps
        {
            get
            {
                var result = 0;

                foreach (var batchProcess in ExecutedTasksInternal)
                {
                    result += batchProcess.EffectiveSteps;
                }

                foreach (var batchProcess in Tasks.ToArray())
                {
                    result += batchProcess.EffectiveSteps;
                }

                return result;
            }
        }


        /// <summary>
        /// Tasks placed here directly, rather than through AddTask, also get the job's connection
        /// when they start.
        /// </summary>
        public Queue<BatchProcess> Tasks { get; set; }

        private List<BatchProcess> ExecutedTasksInternal { get; set; }
        #endregion


        #region Construction
        /// <summary>
        /// The connection can be set later; AddTask copies whichever connection is set at that
        /// time.
        /// </summary>
        public Job()
            : this(null)
        {
        }

        public Job(IDeviceConnection deviceConnection)
        {
            ExecutedTasksInternal = new List<BatchProcess>();
            Tasks = new Queue<BatchProcess>();
            DeviceConnection = deviceConnection;
            TaskCounter = 0;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Children added after the job has left Created are ignored.
        /// </summary>
        public void AddTask(BatchProcess task)
        {
            lock (_TaskLock)
            {
                if (State == Common.Processing.ProcessState.Created)
                {
                    task.DeviceConnection = DeviceConnection;
                    TaskCounter++;
                    Tasks.Enqueue(task);
                }
            }
        }

        /// <summary>
        /// The connection is passed to each child again when it starts, and the next child always waits
        /// for the current child's Executed event.
        /// </summary>
        protected override void ExecuteInternal()
        {
            lock (_TaskLock)
            {
                if (Tasks.Count > 0)
                {
                    CurrentTask = Tasks.Dequeue();

                    CurrentTask.Executing += OnTaskExecuting;
                    CurrentTask.Executed += OnTaskExecuted;

                    CurrentTask.DeviceConnection = DeviceConnection;
                    // The child starts directly on this thread, not through a BatchProcessManager.
                    // A manager running the job still sees progress through the forwarded
                    // Executing events.
                    CurrentTask.StartExecute();
                }
            }
        }

        protected override bool InitializeExecution()
        {
            return true;
        }

        /// <summary>
        /// Waiting children are dropped. Only an immediate cancel also cancels the running child,
        /// and it does so immediately as well.
        /// </summary>
        protected override void CancelInternal(bool cancelImmediately)
        {
            lock (_TaskLock)
            {
                Tasks.Clear();

                if (cancelImmediately && CurrentTask != null)
                {
                    CurrentTask.Cancel(true);
                }
            }
        }

        protected override bool HasItemsToExecute()
        {
            lock (_TaskLock)
            {
                return Tasks.Count > 0;
            }
        }
        /// <summary>
        /// Checked by ExecuteNext after a child succeeded. Trace with two children: the start step
        /// 1 runs A, A's success step 2 runs B, B's success step 3 finds the queue empty and ends
        /// with Success. The calculator caps progress at the estimated 2.
        /// </summary>
        protected override bool IsProcessFinished()
        {
            lock (_TaskLock)
            {
                return Tasks.Count == 0;
            }
        }
        protected override bool FinalizeExecution()
        {
            return true;
        }
        #endregion


        #region Eventhandling
        private void OnTaskExecuting(object sender, Common.EventArgs<Common.Processing.ProgressInfo> args)
        {
            FireExecutingEvent();
        }

        /// <summary>
        /// Any result other than Success (Error, Timeout, Canceled, Aborted) ends the job, and the
        /// remaining children never run.
        /// </summary>
        private void OnTaskExecuted(object sender, Common.EventArgs<Common.Processing.ProcessResult> args)
        {
            var task = sender as BatchProcess;

            if(task == null)
            {
                return;
            }

            task.Executing -= OnTaskExecuting;
            task.Executed -= OnTaskExecuted;

            ExecutedTasksInternal.Add(task);

            if (args.Data == Common.Processing.ProcessResult.Success)
            {
                ExecuteNext();
            }
            else
            {
                FinishingBatchProcess(args.Data);
            }
        }
        #endregion
    }
}
