/*
 * Runs a queue of commands against one device connection. ExecuteInternal dequeues a command,
 * moves it to ExecutingCommands, gives it the task's connection, subscribes to its events and
 * starts it. With ProcessOneAndWaitForItsResponse the next command waits for OnCommandExecuted,
 * while the other two process types call ExecuteNext at once. OnCommandExecuted asks
 * AnalyzeCommandData about the finished command, moves it to ExecutedCommands and then either ends
 * the task with a mapped result or continues with ExecuteNext. The queue and both lists are shared
 * between these paths and are changed under _commandLock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Symelor.Shared.Common;
using Symelor.Shared.Common.Processing;

namespace Symelor.Shared.Communication.BatchProcessing
{
    /// <summary>
    /// Base class for task that operate on a single device. This class must not be derived directly. Use ReadTask or WriteTask instead.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class Task<T> : BatchProcess, ITask
    {
        /// <summary>
        /// Gets or sets result value of the task. This was implemented for possibility to get a result value before the task is executed. A normal result value can be get only after task execution.
        /// </summary>
        public T TaskResultValue { get; protected set; }

        /// <summary>
        /// Process type used to send the commands. Default is ProcessOneAndWaitForItsResponse.
        /// </summary>
        public ProcessType ProcessType { get; set; }

        #region Implementation of IBatchProcess

        /// <summary>
        /// The whole task reports as a single progress step, however many commands it queues.
        /// </summary>
        public override int EstimatedSteps
        {
            get { return 1; }
        }

        public override int EffectiveSteps
        {
            get { return 1; }
        }

        #endregion

        /// <summary>
        /// Commands whose Executed event has been handled, in completion order.
        /// </summary>
        protected List<BatchProcess> ExecutedCommands { get; set; }

        /// <summary>
        /// Commands that were started but not yet reported as executed; the task counts as finished
        /// only when this list is empty.
        /// </summary>
        protected List<BatchProcess> ExecutingCommands { get; set; }

        /// <summary>
        /// Returns a copy of the pending queue taken at call time, so later enqueues or dequeues do
        /// not show in it.
        /// </summary>
        protected ReadOnlyCollection<BatchProcess> CommandQueueList
        {
            get
            {
                return new ReadOnlyCollection<BatchProcess>(Commands.ToArray());
            }
        }

        private Queue<BatchProcess> Commands { get; set; }

        /// <summary>
        /// Guards Commands, ExecutingCommands and ExecutedCommands, which are touched both by the
        /// executing path and by command event handlers.
        /// </summary>
        private readonly object _commandLock = new object();

        #region Construction / Destruction

        protected Task()
        {
            Commands = new Queue<BatchProcess>();
            ExecutedCommands = new List<BatchProcess>();
            ExecutingCommands = new List<BatchProcess>();

            //default, subtype can change this.
            ProcessType = ProcessType.ProcessOneAndWaitForItsResponse;
        }

        #endregion

        #region private/protected methods

        /// <summary>
        /// Adds the command.
        /// </summary>
        /// <param name="command">The command.</param>
        protected void AddCommand(BatchProcess command)
        {
            lock (_commandLock)
            {
                Commands.Enqueue(command);
            }
        }

        /// <summary>
        /// Analyzes command data returned by a command.
        /// </summary>
        /// <param name="executedCommand">The previously executed command.</param>
        /// <returns></returns>
        protected virtual AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            // By default, a command that ended with DeviceError or CommunicationError stops the
            // task and every other result continues, so without an override the task never stops
            // early with Ok.
            if (executedCommand.BatchResult == ProcessResult.DeviceError || executedCommand.BatchResult == ProcessResult.CommunicationError)
            {
                return AnalyzeFeedback.Error;
            }

            return AnalyzeFeedback.Continue;
        }

        protected override bool HasItemsToExecute()
        {
            return Commands.Count > 0;
        }

        protected override bool InitializeExecution()
        {
            return true;
        }

        protected override void CancelInternal(bool cancelImmediately)
        {
            lock (_commandLock)
            {
                // clear all pending commands
                foreach (ICommand command in Commands)
                {
                    // Pending commands are never started, so they are disposed and dropped here.
                    command.Dispose();
                }

                Commands.Clear();

                // cancel all executing commands
                if (cancelImmediately)
                {
                    // Commands already running are cancelled only on an immediate cancel;
                    // otherwise they run to completion and still reach OnCommandExecuted.
                    foreach (ICommand command in ExecutingCommands)
                    {
                        command.Cancel(true);
                    }
                }
            }
        }

        protected override void ExecuteInternal()
        {
            lock (_commandLock)
            {
                if (Commands.Count == 0)
                {
                    // nothing to do
                    return;
                }

                // add next command to executing list
                var nextCommand = Commands.Dequeue();
                ExecutingCommands.Add(nextCommand);

                nextCommand.DeviceConnection = DeviceConnection;

                // Remove event handler first, cause it can be that the task will be reexecuted
                nextCommand.Executed -= OnCommandExecuted;
                nextCommand.Executing -= OnCommandExecuting;

                // Detaching before attaching means a command that is executed again does not get
                // each handler twice, which would analyze and advance the task twice per
                // completion.
                nextCommand.Executed += OnCommandExecuted;
                nextCommand.Executing += OnCommandExecuting;

                nextCommand.StartExecute();

                // Only ProcessOneAndWaitForItsResponse (alias Serial) leaves the next start to
                // OnCommandExecuted; the other two types go on without waiting for this command's
                // response.
                if (ProcessType == ProcessType.ProcessAllBeforeWaitForResponse ||
                    ProcessType == ProcessType.ProcessAndForget)
                {
                    ExecuteNext();
                }
            }
        }

        protected override bool IsProcessFinished()
        {
            lock (_commandLock)
            {
                // Pending commands do not count here; only commands still in flight keep the task
                // unfinished.
                return ExecutingCommands.Count == 0;
            }
        }

        protected override bool FinalizeExecution()
        {
            return true;
        }

        #endregion

        #region event handler

        private void OnCommandExecuting(object sender, EventArgs<ProgressInfo> args)
        {
            //forward progress information
            FireExecutingEvent();
        }

        private void OnCommandExecuted(object sender, EventArgs<ProcessResult> args)
        {
            var command = sender as ICommand;
            if (command == null)
            {
                return;
            }

            // Analysis runs before the command is moved to ExecutedCommands, so an override still
            // sees it listed as executing.
            var analyzeFeedback = AnalyzeCommandData(command);

            // Remove event handler
            command.Executing -= OnCommandExecuting;
            command.Executed -= OnCommandExecuted;

            var finishedCommand = sender as BatchProcess;
            if (finishedCommand != null)
            {
                lock (_commandLock)
                {
                    ExecutingCommands.Remove(finishedCommand);
                    ExecutedCommands.Add(finishedCommand);
                }
            }

            // Because enum aliases share values, Timeout, Abort, TaskFinished and the other Error
            // aliases all land here and end the task with DeviceError, even when the command
            // itself reported CommunicationError.
            if (analyzeFeedback == AnalyzeFeedback.Error)
            {
                FinishingBatchProcess(ProcessResult.DeviceError);
                return;
            }

            if (analyzeFeedback == AnalyzeFeedback.RedundanceError)
            {
                FinishingBatchProcess(ProcessResult.RedundanceStateError);
                return;
            }

            // Finished and its aliases, such as Done or Success, end the task with Ok and leave
            // any queued commands unstarted.
            if (analyzeFeedback == AnalyzeFeedback.Finished)
            {
                FinishingBatchProcess(ProcessResult.Ok);
                return;
            }

            // Continue, WaitNext and FunctionNotImplemented all fall through to starting the next
            // step.
            ExecuteNext();
        }

        #endregion
    }

    #region helper classes/enums

    /// <summary>
    /// Result of AnalyzeCommandData. Aliases carry the same value as their target, so code cannot
    /// tell them apart: TaskCompleted equals Error, not Finished, and Wait equals Continue.
    /// </summary>
    public enum AnalyzeFeedback
    {
        Continue,
        Finished,
        Error,
        WaitNext,
        FunctionNotImplemented,
        RedundanceError,
        FrameAnalyzed = Finished,
        Success = Finished,
        TaskSuccessful = Finished,
        TaskCompletedSuccessfully = Finished,
        FinishedSuccessful = Finished,
        AllCommandExecutedSuccessful = Finished,
        TaskCompletion = Finished,
        StopWithResult = Finished,
        OK = Finished,
        Processed = Finished,
        Done = Finished,
        TaskFinish = Finished,
        ExitWithoutError = Finished,
        FrameNotRecognized = WaitNext,
        StillWaiting = WaitNext,
        AnalyzeNextFrame = WaitNext,
        Timeout = Error,
        RuningCommandNoFurtherFrameNeededAnymore = Error,
        TaskFinished = Error,
        TaskCompleted = Error,
        StopWithFailure = Error,
        TaskFailure = Error,
        Failed = Error,
        Unrecoverable = Error,
        TaskExecutionStop = Error,
        ExecuteEpilogue = Error,
        Abort = Error,
        RestartOnError = Error,
        WaitForNewCommandData = Continue,
        Wait = Continue,
        SearchNextSegment = Continue
    }
    #endregion
}
