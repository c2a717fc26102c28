/*
 * Base for a task made of child batch processes, which subclasses queue with the protected
 * AddTask. Each ExecuteInternal call dequeues and starts one child. ProcessType can make the task
 * start the next child right away instead of waiting for each child's Executed event. When a child
 * finishes, AnalyzeTaskData, which subclasses may override, decides whether to go on, fail or
 * finish early. _TaskLock guards the queue, the finished list and the step totals.
 */
using System;
using System.Collections.Generic;
using Symelor.Shared.Communication.Connection;

namespace Symelor.Shared.Communication.BatchProcessing
{
    public abstract class MultiTask<T> : BatchProcess, ITask
    {
        #region Fields
        /// <summary>
        /// Children whose Executed event has been handled; together with Tasks they give the step
        /// totals.
        /// </summary>
        private List<BatchProcess> ExecutedTasks { get; set; }
        private Queue<BatchProcess> Tasks { get; set; }
        private readonly object _TaskLock = new object();
        #endregion


        #region Properties
        /// <summary>
        /// Not set by the constructor. ProcessAllBeforeWaitForResponse and ProcessAndForget start
        /// the next child right after the current one starts.
        /// </summary>
        public ProcessType ProcessType { get; set; }
        /// <summary>
        /// Set by subclasses.
        /// </summary>
        public T TaskResultValue { get; protected set; }
        public BatchProcess CurrentTask { get; private set; }
        public override int EstimatedSteps
        {
            get
            {
                var result = 0;

                lock (_TaskLock)
                {
                    foreach (var batchProcess in ExecutedTasks)
                    {
                        result += batchProcess.EstimatedSteps;
                    }

                    foreach (var batchProcess in Tasks.ToArray())
                    {
                        result += batchProcess.EstimatedSteps;
                    }
                }

                return result;
            }
        }

        public override int EffectiveSteps
        {
            get
            {
                var result = 0;

                lock (_TaskLock)
                {
                    foreach (var batchProcess in ExecutedTasks)
                    {
                        result += batchProcess.EffectiveSteps;
                    }

                    foreach (var batchProcess in Tasks.ToArray())
                    {
                        result += batchProcess.EffectiveSteps;
                    }
                }

                return result;
            }
        }
        #endregion


        #region Construction
        protected MultiTask()
        {
            ExecutedTasks = new List<BatchProcess>();
            Tasks = new Queue<BatchProcess>();
        }
        #endregion


        #region Methods
        /// <summary>
        /// ExecuteNext is called only after _TaskLock is released, keeping the lock order
        /// _batchLock before _TaskLock that ExecuteNext uses through HasItemsToExecute. In the two
        /// chaining modes the task ends with Success as soon as the last child has started, because
        /// IsProcessFinished checks only the queue.
        /// </summary>
        protected override void ExecuteInternal()
        {
            var executeNextTask = false;

            lock (_TaskLock)
            {
                if (Tasks.Count > 0)
                {
                    CurrentTask = Tasks.Dequeue();
                    CurrentTask.DeviceConnection = DeviceConnection;

                    CurrentTask.Executing += OnTaskExecuting;
                    CurrentTask.Executed += OnTaskExecuted;

                    CurrentTask.StartExecute();

                    if (ProcessType == ProcessType.ProcessAllBeforeWaitForResponse ||
                        ProcessType == ProcessType.ProcessAndForget)
                    {
                        executeNextTask = true;
                    }
                }
            }

            // When task should not wait for responses -> execute next task instantly
            if (executeNextTask)
            {
                ExecuteNext();
            }
        }

        protected override bool InitializeExecution()
        {
            return true;
        }

        /// <summary>
        /// Waiting children are dropped. An immediate cancel also stops the running child, but
        /// through the graceful Cancel(), so that child ends as Aborted.
        /// </summary>
        protected override void CancelInternal(bool cancelImmediately)
        {
            lock (_TaskLock)
            {
                Tasks.Clear();

                if (cancelImmediately && CurrentTask != null)
                {
                    CurrentTask.Cancel();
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

        /// <summary>
        /// A null task is ignored. The connection is copied now and again when the child starts.
        /// </summary>
        protected void AddTask(BatchProcess task)
        {
            lock (_TaskLock)
            {
                if (task != null)
                {
                    task.DeviceConnection = DeviceConnection;
                    Tasks.Enqueue(task);
                }
            }
        }

        /// <summary>
        /// By default, Error or Timeout gives Error, and every other result, Canceled and Aborted
        /// included, gives Continue. Overrides can return Finished or RedundanceError to end the
        /// task early.
        /// </summary>
        protected virtual AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask.BatchResult == Common.Processing.ProcessResult.Error || executedTask.BatchResult == Common.Processing.ProcessResult.Timeout)
            {
                return AnalyzeFeedback.Error;
            }

            return AnalyzeFeedback.Continue;
        }
        #endregion


        #region Eventhandling
        private void OnTaskExecuting(object sender, Common.EventArgs<Common.Processing.ProgressInfo> args)
        {
            FireExecutingEvent();
        }

        /// <summary>
        /// The analysis and bookkeeping run under _TaskLock, and the task is finished or continued
        /// only after the lock is released. Error gives Error and RedundanceError gives Canceled.
        /// Finished gives Success even if children are still queued, and anything else starts the
        /// next step.
        /// </summary>
        private void OnTaskExecuted(object sender, Common.EventArgs<Common.Processing.ProcessResult> args)
        {
            AnalyzeFeedback analyzeResult;

            lock (_TaskLock)
            {
                var task = sender as BatchProcess;

                if (task == null)
                {
                    return;
                }

                analyzeResult = AnalyzeTaskData(task as ITask);

                task.Executing -= OnTaskExecuting;
                task.Executed -= OnTaskExecuted;

                ExecutedTasks.Add(task);
            }

            if (analyzeResult == AnalyzeFeedback.Error)
            {
                FinishingBatchProcess(Common.Processing.ProcessResult.Error);
            }
            else if (analyzeResult == AnalyzeFeedback.RedundanceError)
            {
                FinishingBatchProcess(Common.Processing.ProcessResult.Canceled);
            }
            else if (analyzeResult == AnalyzeFeedback.Finished)
            {
                FinishingBatchProcess(Common.Processing.ProcessResult.Success);
            }
            else
            {
                ExecuteNext();
            }
        }
        #endregion
    }
}
