/*
 * Wraps one function call, its context and its result and progress handlers as a unit of work
 * queued on a TaskRunner. The ITask members are the hooks through which that work becomes a Task,
 * reports progress and delivers its result arguments. In synchronous mode, the constructing thread
 * blocks on a private monitor. It waits until the executed-handler path sets a flag and pulses
 * that monitor, which is how Run can return a result. When requested, the runner is disposed once
 * the result has been delivered.
 */
using System;
using System.Threading;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.SmartCom.Controller
{
    /// <summary>
    /// Generic over the function's context and both event argument types; the new() constraints let
    /// failed result arguments be built locally when task creation throws.
    /// </summary>
    internal class TaskExecution<TContext, TExecutedEventArgs, TExecutingEventArgs> : ITask
      where TContext : ContextBase
      where TExecutedEventArgs : ExecutedEventArgs, new()
      where TExecutingEventArgs : ExecutingEventArgs, new()
    {
        public TaskExecution(TaskRunner taskRunner, FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> function, TContext context, EventHandler<TExecutedEventArgs> executedHandler, EventHandler<TExecutingEventArgs> executingHandler, bool doRunAsync, bool doDisposeWhenFinished)
        {
            _TaskRunner = taskRunner;
            this._Function = function;
            this._Context = context;
            this._ExecutedHandler = executedHandler;
            this._ExecutingHandler = executingHandler;
            this._DoRunAsync = doRunAsync;
            this._DoDisposeWhenFinished = doDisposeWhenFinished;

            // Queuing comes before the wait, so a synchronous caller can only be released by the
            // queued work reaching InvokeExecutedHandler.
            _TaskRunner.Queue(this);

            if (!_DoRunAsync)
            {
                lock (_ExecutionLock)
                {
                    // The flag is rechecked in a loop because the executed path may finish before
                    // this thread takes the lock. Its Pulse would then find no waiter, and only
                    // the flag stops this thread from waiting forever.
                    while (!_IsExecuted)
                    {
                        Monitor.Wait(_ExecutionLock);
                    }
                }
            }
        }

        /// <summary>
        /// The lambda stores the result arguments in a captured local. Because doRunAsync is false,
        /// the constructor returns only after InvokeExecutedHandler's finally block has run, so the
        /// local is already filled when it is returned.
        /// </summary>
        public static TExecutedEventArgs Run(TaskRunner taskRunner, FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> function, TContext context, EventHandler<TExecutingEventArgs> executingHandler, bool doDisposeWhenFinished)
        {
            TExecutedEventArgs executedEventArgs = default(TExecutedEventArgs);

            Run(taskRunner, function, context, (sender, eventArgs) => { executedEventArgs = eventArgs; }, executingHandler, false, doDisposeWhenFinished);

            return executedEventArgs;
        }

        public static void RunAsync(TaskRunner taskRunner, FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> function, TContext context, EventHandler<TExecutedEventArgs> executedHandler, EventHandler<TExecutingEventArgs> executingHandler, bool doDisposeWhenFinished)
        {
            Run(taskRunner, function, context, executedHandler, executingHandler, true, doDisposeWhenFinished);
        }

        public static void Run(TaskRunner taskRunner, FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> function, TContext context, EventHandler<TExecutedEventArgs> executedHandler, EventHandler<TExecutingEventArgs> executingHandler, bool doRunAsync, bool doDisposeWhenFinished)
        {
            // No reference is kept here; queuing in the constructor hands the instance to the
            // runner.
            new TaskExecution<TContext, TExecutedEventArgs, TExecutingEventArgs>(taskRunner, function, context, executedHandler, executingHandler, doRunAsync, doDisposeWhenFinished);
        }
        
        /// <summary>
        /// Returns null when conversion throws or yields no task. In that case the executed handler
        /// is called directly, so listeners still get a result and a synchronous caller is
        /// released.
        /// </summary>
        public Task CreateTask()
        {
            Task task = null;
            TExecutedEventArgs executedEventArgs = default(TExecutedEventArgs);

            try
            {
                task = TaskConverter.CreateTask<TContext, TExecutedEventArgs, TExecutingEventArgs>(this._Function, this._Context, out executedEventArgs);
            }
            catch (Exception ex)
            {
                executedEventArgs = new TExecutedEventArgs()
                {
                    GeneralResult = ExecutionResult.Failed,
                    Message = "Could not create task out of " + _Context.GetType() + " with " + typeof(TExecutedEventArgs) + Environment.NewLine + ex.StackTrace
                };
            }

            // Covers both a thrown exception and the converter returning null without throwing; in
            // the latter case its out arguments are passed on as they are.
            if (task == null)
            {
                InvokeExecutedHandler(executedEventArgs);
            }

            return task;
        }

        public bool HasExecutingHandler
        {
            get { return this._ExecutingHandler != null; }
        }

        public void InvokeExecutingHandler(ExecutingEventArgs eventArgs)
        {
            if (this._ExecutingHandler == null) return;

            try
            {
                // Converts the shared progress arguments into this handler's own type. Failures in
                // conversion or in the handler are logged, not rethrown.
                TExecutingEventArgs localEventArgs = TaskConverter.CreateExecutingEventArgs<TExecutingEventArgs>(eventArgs);

                this._ExecutingHandler(SmartComProgrammerController.Instance, localEventArgs);
            }
            catch (Exception ex)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "Exception in executing handler of SmartCom task " + this + "." + Environment.NewLine + ex.ToString());
            }
        }

        public void InvokeExecutedHandler(Task task)
        {
            // No result arguments are built when nobody is listening for them and no
            // synchronous caller is waiting to be released.
            if (this._ExecutedHandler != null || !this._DoRunAsync)
            {
                TExecutedEventArgs eventArgs = TaskConverter.CreateExecutedEventArgs<TExecutedEventArgs>(task);

                InvokeExecutedHandler(eventArgs);
            }
        }

        internal void InvokeExecutedHandler(TExecutedEventArgs executedEventArgs)
        {
            try
            {
                if (this._ExecutedHandler != null)
                {
                    this._ExecutedHandler(SmartComProgrammerController.Instance, executedEventArgs);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "Exception in executed handler of SmartCom task " + this + "." + Environment.NewLine + ex.ToString());
            }
            finally
            {
                // Runs even when the handler throws. Without this signal, a synchronous caller
                // would stay blocked in the constructor.
                if (!this._DoRunAsync)
                {
                    lock (this._ExecutionLock)
                    {
                        this._IsExecuted = true;
                        Monitor.Pulse(this._ExecutionLock);
                    }
                }

                // Disposal comes after the waiter is released, so the runner passed in is treated
                // as owned by this execution.
                if (this._DoDisposeWhenFinished)
                {
                    this._TaskRunner.Dispose();
                }
            }
        }

        /// <summary>
        /// Supplies the name used in log messages: the function's method name when there is one;
        /// otherwise the result type when the context is the plain base type, or else the context
        /// type.
        /// </summary>
        public override string ToString()
        {
            if (this._Function != null)
            {
                return this._Function.Method.Name;
            }
            else if (typeof(TContext) == typeof(ContextBase))
            {
                return typeof(TExecutedEventArgs).Name;
            }
            else
            {
                return typeof(TContext).Name;
            }
        }

        private TaskRunner _TaskRunner;
        private FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> _Function;
        private TContext _Context;
        private EventHandler<TExecutedEventArgs> _ExecutedHandler;
        private EventHandler<TExecutingEventArgs> _ExecutingHandler;
        private bool _DoRunAsync;
        /// <summary>
        /// Guards _IsExecuted and carries the Wait/Pulse pair between the constructing thread and
        /// the thread delivering the result.
        /// </summary>
        private object _ExecutionLock = new object();
        /// <summary>
        /// Written only under _ExecutionLock and only in synchronous mode.
        /// </summary>
        private bool _IsExecuted;
        private bool _DoDisposeWhenFinished;
    }
}
