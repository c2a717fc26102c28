using System;
using System.Collections.Generic;
using System.Timers;
using Symelor.Garlenor.DTO.Programmer;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;

using Timer = System.Timers.Timer;

namespace Symelor.Garlenor.PumoriController.Tasks
{
    #region class Task
    public abstract class Task
    {
        #region events
        #region TaskExecuting
        
        internal event TaskExecutingEventHandler Executing;
        #endregion

        #region TaskExecuted

        internal event TaskExecutedEventHandler Executed;
        #endregion

        #region FileTransfering

        internal event EventHandler<FileTransferingEventArgs> FileTransfering;
        #endregion

        #region SimpleFileTransfering
        /// <summary>
        /// This one is especially implemented for objects of type <see cref="ProgrammerFile" />. 
        /// </summary>
        internal event SimpleFileTransferingEventHandler SimpleFileTransfering;

        #endregion

        #endregion

        #region properties and depending stuff
        /// <summary>
        /// This is a queue that holds all the commands that need to be executed. The class is dynamic and new commands can be added
        /// or removed during runtime. This queue is used in a FIFO way which means when a command finished its execution the next
        /// command in the queue will be taken an executed.
        /// </summary>
        internal Queue<Command> Commands { get; set; }

        /// <summary>
        /// This timer executes the timeout method after a specific timespan. It's especially useful to avestigate execution
        /// problems of commands.
        /// </summary>
        private Timer CommandTimeoutTimer { get; set; }

        /// <summary>
        /// This field/property provides the possibility to easily abort an executing task at any time. But also
        /// before the task gets executed at all. The error code will be used when a command finishes during
        /// an abort process.
        /// </summary>
        private CommandResult AbortReason { get; set; }
        
        protected int NumberOfExecutedCommands { get; private set; }

        protected int NumberOfRemainingCommands
        {
            get { return Commands.Count; }
        }
        
        internal virtual bool IsCurrentKeyPlanRequired
        {
            get { return false; }
        }

        /// <summary>
        /// (Optional) Abstract total steps may be calculated during execution, therefore it's not able to
        /// initialize the task total steps during initialization.
        /// If is not specified than the value will be -1.
        /// </summary>
        public virtual int TotalSteps {
            get; protected set; }

        public int CurrentStep { get; private set; }

        #endregion

        #region Constructor

        protected Task()
        {
            // Default command timeout of 2000 ms, single shot; Execute overrides the interval per
            // command only when the command supplies TimeoutCommand.
            CommandTimeoutTimer = new Timer(2000) { Enabled = false, AutoReset = false };
            CommandTimeoutTimer.Elapsed += OnCommandTimeoutTimerElapsed;

            Commands = new Queue<Command>();
            NumberOfExecutedCommands = 0;
            CurrentStep = 0;
            TotalSteps = -1;
        }
        #endregion

        #region Event Handler

        private void OnCommandTimeoutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CommandTimeoutTimer.Stop();

            // The queue is cleared before the callbacks so nothing in TaskExecuted or in the
            // Executed subscribers can make the task continue with the next command.
            Commands.Clear();
            // The pending frame is dropped so a late reply to the timed-out command is not matched
            // to the next command.
            CommunicationManager.Instance.DiscardActiveFrame();
            TaskExecuted(CommandResult.CommunicationTimeoutExceeded);
            FireExecutedEvent(CommandResult.CommunicationTimeoutExceeded);
        }

        /// <summary>
        /// This event handler is invoked when a command is executing. Normally the event will be fired. The event handler just
        /// increases the |currentStep| and update invokes the executing task method.
        /// </summary>
        private void OnCommandExecuting(object sender, CommandExecutingEventArgs args)
        {
            // CurrentStep counts executing notifications across all commands, independent of the
            // per-command step values passed on to CommandExecuting.
            CurrentStep++;
            CommandExecuting(args.ExecutingCommand, args.TotalSteps, args.CurrentStep);
            FireExecutingEvent();
        }

        /// <summary>
        /// This handler is invoked when a command is executed. If the command finished successfully and the queue contains
        /// unexecuted commands then the task proceeds with the next command. If the command finished successfully but the
        /// queue is empty then the task will be finished too with the result successful. Also if the executing command finished
        /// with a result code that caused the task abortion then this task will be finished entirely.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            // Stopped first so the command timeout cannot fire while the result is processed or
            // the next command is being started.
            CommandTimeoutTimer.Stop();
            FireExecutingEvent();
            // unsubscribe executed command
            args.ExecutedCommand.Executing -= OnCommandExecuting;
            // Handlers are removed so a command object reused in another task does not call back
            // into this one.
            args.ExecutedCommand.Executed -= OnCommandExecuted;
            NumberOfExecutedCommands++;

            // switch on sender -> specific executed method
            bool fireExecutedEvent = CommandExecuted(args.ExecutedCommand, args.Result);

            // switch on CommandExecutedEventArgs
            fireExecutedEvent = fireExecutedEvent? CommandExecuted(args) : fireExecutedEvent;

            // A failed result whose overrides returned true does not abort; it falls through and
            // the task continues as if the command had succeeded.
            if (!fireExecutedEvent)
            { // abort   
                TaskExecuted(args.Result);
                FireExecutedEvent(args.Result);
                return;
            }

            if (Commands.Count > 0)
            {// proceed
                // The next command is started from inside this event handler, so a long chain of
                // commands nests through each command's Executed callback.
                Execute();
            }
            else
            {// finish task
                // An Abort called while the last command ran ends the task with its reason.
                CommandResult finishResult = AbortReason != 0 ? AbortReason : CommandResult.Successful;
                TaskExecuted(finishResult);
                FireExecutedEvent(finishResult);
            }
        }
        #endregion

        #region methods

        #region fire events
        private void FireExecutingEvent()
        {
            if (Executing != null)
                Executing(this, new TaskExecutingEventArgs(this, TotalSteps, CurrentStep));
        }

        private void FireExecutedEvent(CommandResult result)
        {
            if (Executed != null)
                Executed(this, new TaskExecutedEventArgs(this, result));
        }
        #endregion

        protected void AddCommand(ICommand command)
        {
            // A command that is not a Command is enqueued as null here and Execute would then
            // throw on it, while AddCommands throws an InvalidCastException right away.
            Commands.Enqueue(command as Command);
        }

        protected void AddCommands(List<ICommand> commands)
        {
            foreach (var command in commands)
            {
                Commands.Enqueue((Command) command);
            }
        }
        #region virtual/pure virtual methods

        protected virtual void CommandExecuting(ICommand executingCommand, int totalSteps, int currentStep)
        {
            // no default implementation available
        }

        /// <summary>
        /// Should be overriden to handle executed commands and it's return code.
        /// If it returns true then the task proceeds with the next command or aborts
        /// dependent to its error code and dependent to <see cref="CommandExecuted(CommandExecutedEventArgs)" />.
        /// </summary>
        /// <returns>It returns whether it's possible to proceed with the next command.</returns>
        protected virtual bool CommandExecuted(object executedCommand, CommandResult result)
        {
            return result == CommandResult.Successful;
        }

        /// <summary>
        /// Should be overriden to handle executed command. This method handles commands which don't have a specific
        /// parameter type to hold it's return code. If it returns true then the task proceeds with the next command
        /// or aborts dependent to its error code and dependent to <see cref="CommandExecuted(object, CommandResult)" />.
        /// </summary>
        /// <returns>It returns whether it's possible to proceed with the next command.</returns>
        protected virtual bool CommandExecuted(CommandExecutedEventArgs args)
        {
            return args.Result == CommandResult.Successful;
        }

        /// <summary>
        /// Is called when the task finished execution or a command returned an error code which caused the abortion
        /// of the entire task. Should be overriden to handle specific finished commands.
        /// </summary>
        protected virtual void TaskExecuted(CommandResult result)
        {
            // no default implementation available
        }
        #endregion

        /// <summary>
        /// Provides a shortcut for aborting a task during execution.
        /// </summary>
        /// <param name="abortReason">The result code reported when the task finishes.</param>
        protected void Abort(CommandResult abortReason)
        {
            // The reason is only reported when Execute later finds the queue empty; the command
            // currently running still finishes and its own result takes precedence.
            AbortReason = abortReason;

            if (Commands != null)
                Commands.Clear();
        }

        /// <summary>
        /// Calculates the total amount of steps of all commands. This method should be used at the first command execution.
        /// </summary>
        protected void CalculateTotalSteps()
        {
            // Example: commands with 3 and 5 steps give 8; if any command reports 0 or less, the
            // whole total becomes -1, meaning unknown.
            TotalSteps = 0;

            foreach (var command in Commands)
            {
                if (command.TotalSteps > 0)
                    TotalSteps += command.TotalSteps;
                else
                {
                    TotalSteps = -1;
                    return;
                }
            }
        }

        protected void FireFileTransferingEvent(int progress, ProgrammerFileHeader transferingFile,
            int numberOfTotalFiles, int numberOfCurrentFile)
        {
            if (FileTransfering != null)
            {
                FileTransfering(this,
                    new FileTransferingEventArgs
                    {
                        Progress = progress,
                        TransferingFile = transferingFile,
                        NumberOfCurrentFile = numberOfCurrentFile,
                        NumberOfTotalFiles = numberOfTotalFiles
                    });
            }
        }

        /// <summary>
        /// The arguments object also extends <see cref="FileTransferingEventArgs" />.
        /// Here's just the ProgrammerFile object provided but no file content and no header.
        /// </summary>
        protected void FireSimpleFileTransferingEvent(int progress, ProgrammerFile transferingFile,
            int numberOfTotalFiles, int numberOfCurrentFile)
        {
            if (SimpleFileTransfering != null)
            {
                SimpleFileTransfering(this, new SimpleFileTransferingEventArgs(null, 
                    progress, transferingFile, 
                    numberOfTotalFiles, numberOfCurrentFile));   
            }
        }

        /// <summary>
        /// Returns null both when ExecutedTasks is null and when no task of type T was executed.
        /// </summary>
        internal static T GetFirstExecutedTask<T>(Job job) where T : Task
        {
            if (job.ExecutedTasks != null)
            {
                foreach (var task in job.ExecutedTasks)
                {
                    var typeTask = task as T; // checks type itself
                    if (typeTask != null)
                        return typeTask;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null if ExecutedTasks is null but an empty list if it exists and has no task of
        /// type T, so callers have to handle both cases.
        /// </summary>
        internal static IList<T> GetExecutedTasks<T>(Job job) where T : Task
        {
            if (job.ExecutedTasks != null)
            {
                var list = new List<T>();

                foreach (var task in job.ExecutedTasks)
                {
                    var typeTask = task as T; // checks type itself
                    if (typeTask != null)
                        list.Add(typeTask);
                }

                return list;
            }
            return null;
        }


        internal void Execute()
        {
            if (Commands != null && Commands.Count > 0)
            {
                var command = Commands.Dequeue();

                command.Executing += OnCommandExecuting;
                command.Executed += OnCommandExecuted;

                // Without TimeoutCommand the timer is not started, and such a command can wait
                // forever for its result.
                if (command.TimeoutCommand.HasValue)
                {
                    CommandTimeoutTimer.Interval = command.TimeoutCommand.Value;
                    CommandTimeoutTimer.Start();
                }

                command.Execute();
            }
            else
            {
                // With an empty queue the task finishes with AbortReason, which is the enum
                // default unless Abort was called.
                FireExecutedEvent(AbortReason);
            }
        }
        #endregion
    }
    #endregion
}
