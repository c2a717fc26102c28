/*
 * Runs queued SmartCom task definitions one at a time on thread-pool threads, connecting before
 * each task and either disconnecting or keeping the link open afterward. Queue hands a definition
 * straight to Run when nothing is executing and otherwise stores it; Run dispatches the next
 * stored definition when it ends. Run holds the instance lock for a whole task and steps through
 * its jobs, blocking on Monitor.Wait(this) until OnJobFinished pulses. Connect and Disconnect
 * block on _ConnectionLock until OnConnectionStateChanged reports a settled state or a timeout
 * expires. Progress, file-transfer and master-presentation callbacks from jobs become
 * ExecutingEventArgs raised to both the definition's own handler and the public Executing event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.SmartCom.Controller
{

    /// <summary>
    /// Three monitors are used: the instance guards configuration, flags, Connect, Disconnect and a
    /// whole Run; _TaskQueue guards the queue and the executing slot; _ConnectionLock carries
    /// connection-state wake-ups.
    /// </summary>
    public class TaskRunner : IDisposable
    {
        #region Subclasses / Structs / Enums

        /// <summary>
        /// Task definition yielding a single JobEnableMediaEvents job with no executing or executed
        /// handlers, so Run starts that job without progress wiring and invokes nothing when it
        /// ends.
        /// </summary>
        internal class EnableMediaEventsTask : ITask
        {
            public Task CreateTask()
            {
                return new Task(null, new JobEnableMediaEvents(), "EnableMediaEvents");
            }

            /// <summary>
            /// Returning false makes Run skip subscribing OnProgress for this definition's job.
            /// </summary>
            public bool HasExecutingHandler
            {
                get { return false; }
            }

            public void InvokeExecutingHandler(Symelor.Garlenor.DTO.Programmer.EventArguments.ExecutingEventArgs eventArgs)
            {
            }

            public void InvokeExecutedHandler(Task task)
            {
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Connection settings handed to the interface on every Connect; read and replaced under
        /// the instance lock through Configuration.
        /// </summary>
        private Data.ConfigBase m_Configuration;
        /// <summary>
        /// Upper bound of 10 seconds for Connect's wait; a timeout does not by itself fail the
        /// connect, because the state read afterward decides.
        /// </summary>
        private static TimeSpan connectTimeOut = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Upper bound of 5 seconds for Disconnect's wait; expiry only leads to a logged warning if
        /// the link is still up.
        /// </summary>
        private static TimeSpan disconnectTimeOut = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Monitor used only to hand connection-state changes from OnConnectionStateChanged to a
        /// Connect or Disconnect call waiting for them.
        /// </summary>
        private readonly Object _ConnectionLock = new Object();
        /// <summary>
        /// Pending definitions in arrival order; this object is also the lock for ExecutingTask, so
        /// the queue checks and the executing slot change together.
        /// </summary>
        private readonly Queue<ITask> _TaskQueue = new Queue<ITask>();
        private SmartComInterface m_SmartComInterface = null;

        /// <summary>
        /// Definition currently assigned to a worker; null means idle, which is how Queue decides
        /// whether to start a worker or only enqueue.
        /// </summary>
        private ITask m_ExecutingTask;
        /// <summary>
        /// Runnable task built from m_ExecutingTask inside Run; Cancel reads it to find the job to
        /// abort, and it is reset to null whenever ExecutingTask changes.
        /// </summary>
        private Controller.Task _Task = null;

        /// <summary>
        /// Arguments of the latest progress event of the current job, cleared before each job, so a
        /// master-presentation request is reported together with the last known progress.
        /// </summary>
        private ExecutingEventArgs _LastJobExecutingEventArgs = null;
        /// <summary>
        /// Set once a media-events job has run; nothing in this class sets it back to false, and
        /// Run uses it to restart that job when left idle and connected.
        /// </summary>
        private bool _MediaEventsEnabled = false;
        /// <summary>
        /// Media-events job left running after its task ended, since Run does not wait for it; the
        /// next task stops it right after connecting and before running its own jobs.
        /// </summary>
        private JobEnableMediaEvents _JobEnableMediaEvents = null;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Subscribes to the interface's connection events at once, so any later Connect or
        /// Disconnect wait can be released by them.
        /// </summary>
        public TaskRunner(Data.ConfigBase configuration)
        {
            m_Configuration = configuration;
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Instantiating SmartCom interface.");
            m_SmartComInterface = SmartComInterface.GetInstance();
            m_SmartComInterface.ConnectionEvent += OnConnectionStateChanged;
        }

        /// <summary>
        /// Disconnects, detaches from the interface and drops all event subscribers; once the
        /// interface reference is cleared, later calls return at once. A failure inside the try is
        /// logged, the interface reference stays in place, and the subscriber lists are cleared
        /// anyway.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (m_SmartComInterface == null) return;

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Disposing SmartCom interface.");

                try
                {
                    Disconnect();

                    m_SmartComInterface.ConnectionEvent -= OnConnectionStateChanged;
                    m_SmartComInterface = null;

                    _JobEnableMediaEvents = null;
                }
                catch (Exception e)
                {
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), LogLevel.Fault, new ApplicationException("Could not dispose SmartCom interface.", e));
                }

                Executing = null;
                JobFinished = null;
                Finished = null;
            }
        }

        #endregion

        #region Properties

        public Data.ConfigBase Configuration
        {
            get
            {
                lock (this)
                {
                    return m_Configuration;
                }
            }
            set
            {
                lock (this)
                {
                    m_Configuration = value;
                }
            }
        }

        /// <summary>
        /// Both accessors lock _TaskQueue rather than the instance, so Queue and Run's cleanup can
        /// use it without waiting for a running task. Assigning a different value drops _Task, so
        /// Cancel cannot reach a job of a task that is no longer executing.
        /// </summary>
        internal ITask ExecutingTask
        {
            get
            {
                lock (_TaskQueue)
                {
                    return m_ExecutingTask;
                }
            }
            private set
            {
                lock (_TaskQueue)
                {
                    if (value != m_ExecutingTask)
                    {
                        m_ExecutingTask = value;
                        _Task = null;
                    }
                }
            }
        }

        /// <summary>
        /// False once the runner has been disposed; otherwise whatever the interface reports.
        /// </summary>
        public bool UsbPdAvailable
        {
            get
            {
                lock (this)
                {
                    if (m_SmartComInterface != null)
                        return m_SmartComInterface.UsbPdAvailable;
                }
                return false;
            }
        }

        private bool m_StayConnected = false;
        /// <summary>
        /// When true, Run keeps the link open after the queue drains and restarts media events if
        /// they were enabled; when false, it disconnects.
        /// </summary>
        public bool StayConnected
        {
            get
            {
                lock (this)
                {
                    return m_StayConnected;
                }
            }
            set
            {
                lock (this)
                {
                    m_StayConnected = value;
                }
            }
        }

        /// <summary>
        /// Reason from the most recent connection event, reset by Connect and Disconnect and
        /// carried by ConnectException and ConnectionLostException.
        /// </summary>
        private ConnectionEventArgs.EventReason m_connectionLastEventReason = ConnectionEventArgs.EventReason.NoReason;
        private bool m_DoSetActuatorClock = true;
        /// <summary>
        /// Answer given to every actuator clock-shift query in OnActuatorTimeShift; true tells the
        /// job to set the actuator clock.
        /// </summary>
        public bool DoSetActuatorClock
        {
            get
            {
                lock (this)
                {
                    return m_DoSetActuatorClock;
                }
            }
            set
            {
                lock (this)
                {
                    m_DoSetActuatorClock = value;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwards subscriptions straight to the interface's ConnectionEvent, so subscribers see
        /// every raw state change, including states other than Connected and Disconnected that do
        /// not release Connect or Disconnect.
        /// </summary>
        public event ConnectionEventDelegate ConnectionStateChanged
        {
            add
            {
                m_SmartComInterface.ConnectionEvent += value;
            }
            remove
            {
                m_SmartComInterface.ConnectionEvent -= value;
            }
        }

        /// <summary>
        /// Raised through FireExecutingEvent for progress, file-transfer and master-presentation
        /// updates of the running task.
        /// </summary>
        public event EventHandler<Symelor.Garlenor.DTO.Programmer.EventArguments.ExecutingEventArgs> Executing;

        /// <summary>
        /// Raised after each awaited job finishes and before the worker is woken; media-events jobs
        /// never raise it because Run does not subscribe OnJobFinished for them.
        /// </summary>
        public event EventHandler JobFinished;
        /// <summary>
        /// Raised at the end of every task Run picks up, even when creating the task or running a
        /// job failed.
        /// </summary>
        public event EventHandler Finished;

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a connect and blocks until the interface reports Connected or Disconnected, or 10
        /// seconds pass, then throws ConnectException unless the state is Connected. Returns at
        /// once when already connected. Holding the instance lock keeps it from overlapping
        /// Disconnect or another Connect.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void Connect()
        {
            lock (this)
            {
                m_connectionLastEventReason = ConnectionEventArgs.EventReason.NoReason;

                if (m_SmartComInterface != null && m_SmartComInterface.ConnectionState == ConnectionEventTypes.Connected)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Already connected.");
                    return;
                }

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Connecting.");

                System.Threading.Thread.Sleep(100); // Give any previous job time to clean up things a little, especially TCP/IP sockets.

                bool bConnectTimedOut;

                // Because the interface's Connect is called inside this lock, a state-change
                // handler on another thread waits until Monitor.Wait releases the lock, so its
                // pulse cannot arrive before the wait starts.
                lock (_ConnectionLock)
                {
                    if (m_SmartComInterface != null)
                    {
                        m_SmartComInterface.Connect(m_Configuration);
                    }
                    // Wait returns false on timeout and true when OnConnectionStateChanged pulses.
                    bConnectTimedOut = !System.Threading.Monitor.Wait(_ConnectionLock, connectTimeOut);
                }

                ConnectionEventTypes connectionState = ConnectionEventTypes.Disconnected;

                if (m_SmartComInterface != null)
                    connectionState = m_SmartComInterface.ConnectionState;

                if (Logger.IsOn)
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "" + (bConnectTimedOut ? "Released due to connect time out." : "Released from connection state change event. Was waiting for connect.") + " Connection state is " + connectionState.ToString() + ".");

                // The state decides, not the timeout: a late Connected still succeeds, and a
                // prompt Disconnected still fails, carrying the reason the handler stored.
                if (connectionState != ConnectionEventTypes.Connected)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Could not connect. Connection state is " + connectionState.ToString() + ".");
                    throw new ConnectException(m_connectionLastEventReason);
                }
            }
        }

        /// <summary>
        /// Mirrors Connect with a 5 second wait, but never throws when the link stays up; it only
        /// logs a warning.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                m_connectionLastEventReason = ConnectionEventArgs.EventReason.NoReason;

                if (m_SmartComInterface == null)
                    return;

                if (m_SmartComInterface.ConnectionState == ConnectionEventTypes.Disconnected)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Already disconnected.");
                    return;
                }

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Disconnecting.");

                bool bDisconnectTimedOut;

                lock (_ConnectionLock)
                {
                    m_SmartComInterface.Disconnect();
                    bDisconnectTimedOut = !System.Threading.Monitor.Wait(_ConnectionLock, disconnectTimeOut);
                }

                ConnectionEventTypes connectionState = m_SmartComInterface.ConnectionState;

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "" + (bDisconnectTimedOut ? "Released due to disconnect time out." : "Released from connection state change event. Was waiting for disconnect.") + " Connection state is " + connectionState.ToString() + ".");

                if (m_SmartComInterface.ConnectionState != ConnectionEventTypes.Disconnected)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Could not disconnect. Connection state is " + connectionState.ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Media events run as an ordinary queued task, so they start only after earlier tasks
        /// finish.
        /// </summary>
        public void EnableMediaEvents()
        {
            Queue(new EnableMediaEventsTask());
        }

        /// <summary>
        /// Keeps one worker at a time. When a worker is busy or definitions are already waiting,
        /// the new definition is appended; otherwise it is started directly. Passing null only
        /// dispatches the oldest waiting definition. Example: idle and empty, Queue(A) sets
        /// ExecutingTask to A and posts Run; Queue(B) during A only enqueues B; when A ends, Run
        /// calls Queue(null), which dequeues B and posts a new Run.
        /// </summary>
        internal void Queue(ITask task)
        {
            lock (_TaskQueue)
            {
                bool isWorking = (ExecutingTask != null);

                if (isWorking || _TaskQueue.Count > 0)
                {
                    if (task != null)
                    {
                        _TaskQueue.Enqueue(task);
                        if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Queued SmartCom task " + task + " for execution.");
                        task = null;
                    }
                }

                // Reached with a null task only when nothing is waiting, for example Queue(null)
                // on an empty queue.
                if (_TaskQueue.Count == 0 && task == null)
                    return;

                if (!isWorking)
                {
                    // When idle with waiting definitions, the new one was just appended, so the
                    // oldest is dequeued and arrival order is kept.
                    if (task == null)
                        task = _TaskQueue.Dequeue();

                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Assigning SmartCom task " + task + " to worker thread pool.");

                    // Set before posting, so a Queue call arriving meanwhile sees the runner as
                    // busy and only enqueues.
                    ExecutingTask = task;

                    System.Threading.ThreadPool.QueueUserWorkItem(Run, task);
                }
            }
        }

        /// <summary>
        /// Drops all waiting definitions and aborts the current job of the running task, if any.
        /// Abort is passed no exception, so the task's ExecutionException becomes null. Because it
        /// takes the instance lock, it proceeds only while Run is waiting for a job or no task is
        /// running.
        /// </summary>
        public void Cancel()
        {
            lock (this)
            {
                lock (_TaskQueue)
                {
                    _TaskQueue.Clear();
                }
                Controller.Task task = _Task;
                if (task != null)
                {
                    if (task.HasCurrentJob)
                    {
                        Job job = task.CurrentJob;
                        Abort(job, null);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs under _ConnectionLock, so it cannot run between a caller's connect or disconnect
        /// request and that caller's Monitor.Wait. Every event updates the stored reason, but only
        /// Connected and Disconnected wake the waiters.
        /// </summary>
        void OnConnectionStateChanged(int instance, ConnectionEventArgs eventArgs)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod());

            lock (_ConnectionLock)
            {
                ConnectionEventTypes connectionState = eventArgs.ConnectionState;
                ConnectionEventArgs.EventReason eventReason = eventArgs.Reason;
                this.m_connectionLastEventReason = eventReason;
                bool isReady = (connectionState == ConnectionEventTypes.Connected) || (connectionState == ConnectionEventTypes.Disconnected);

                if (Logger.IsOn)
                {
                    StringBuilder strb = new StringBuilder();
                    strb.Append("Connection state changed to ").Append(connectionState).Append(".");
                    if (eventReason != ConnectionEventArgs.EventReason.NoReason)
                    {
                        strb.Append(" Reason: ").Append(eventReason).Append(".");
                    }
                    if (isReady)
                    {
                        strb.Append(" Pulsing task runner thread.");
                    }
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, strb.ToString());
                }

                if (isReady)
                {
                    System.Threading.Monitor.PulseAll(_ConnectionLock);
                }
            }
        }

        /// <summary>
        /// Wired only when the task definition has its own executing handler. Builds fresh
        /// arguments carrying the percentage and keeps them as the latest for master-presentation
        /// reporting.
        /// </summary>
        private void OnProgress(int channel, int percent)
        {
            ITask executingTask = ExecutingTask;
            if (executingTask.HasExecutingHandler || this.Executing != null)
            {
                Symelor.Garlenor.DTO.Programmer.EventArguments.ExecutingEventArgs eventArgs = new ExecutingEventArgs();
                eventArgs.Progress = percent;

                FireExecutingEvent(executingTask, eventArgs);

                _LastJobExecutingEventArgs = eventArgs;
            }
        }

        /// <summary>
        /// Same pattern as OnProgress for multi-file transfers, adding the converted file header,
        /// logical name and file counters, for example file 2 of 5.
        /// </summary>
        private void OnFileTransferProgress(FileProgressEventArgs args)
        {
            ITask executingTask = ExecutingTask;
            if (executingTask.HasExecutingHandler || this.Executing != null)
            {
                Symelor.Garlenor.DTO.Programmer.EventArguments.FileTransferingEventArgs eventArgs = new FileTransferingEventArgs();
                eventArgs.Progress = args.Progress;
                eventArgs.TransferingFile = TaskConverter.ToProgrammerFileHeader(args.FileInfo, false);
                eventArgs.TransferingFileName = args.FileInfo.LogicalName;
                eventArgs.NumberOfTotalFiles = args.TotalFileNb;
                eventArgs.NumberOfCurrentFile = args.CurrentFileNb;

                FireExecutingEvent(executingTask, eventArgs);

                _LastJobExecutingEventArgs = eventArgs;
            }
        }

        /// <summary>
        /// Unsubscribes itself, raises JobFinished and pulses the instance monitor, releasing Run
        /// from Monitor.Wait(this) so it can tear the job down and move on. It needs the instance
        /// lock, which Run gives up only while waiting.
        /// </summary>
        private void OnJobFinished(int channel, Job job)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod());

            lock (this)
            {
                if (Logger.IsOn)
                {
                    StringBuilder strb = new StringBuilder();
                    strb.Append("Job finished. State changed to ").Append(job.State);
                    strb.Append(". AbortReason: ").Append(job.AbortReason);
                    strb.Append(". Pulsing task runner thread.");
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, strb.ToString());
                }

                job.Finished -= OnJobFinished;

                if (JobFinished != null) JobFinished(this, EventArgs.Empty);

                // The only wait on the instance monitor in this class is Run's job wait, so a
                // single Pulse is enough.
                System.Threading.Monitor.Pulse(this);
            }
        }

        /// <summary>
        /// When anyone listens, the master request is added to the latest progress arguments, or to
        /// new ones at 0 percent, and reported, and the job is left running. With no listener, the
        /// sending job is aborted with MasterInsertionException.
        /// </summary>
        private void OnMasterPresentationRequired(MediaInsertEventArgs args, object sender)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod());

            lock (this)
            {
                ITask executingTask = ExecutingTask;
                if (executingTask.HasExecutingHandler || this.Executing != null)
                {
                    if (null == _LastJobExecutingEventArgs)
                    {
                        _LastJobExecutingEventArgs = new ExecutingEventArgs();
                        _LastJobExecutingEventArgs.Progress = 0;
                    }

                    _LastJobExecutingEventArgs.MasterPresentationRequired = new MasterPresentationInfo();
                    // RequiredMaster is the first requested medium, converted, or null when none
                    // was requested; further requested media are not reported.
                    _LastJobExecutingEventArgs.MasterPresentationRequired.RequiredMaster =
                        (null == args.RequestedMedia) || (args.RequestedMedia.Length == 0) ?
                            null
                            : TaskConverter.ToActuatorLoginMaster(args.RequestedMedia[0]);

                    _LastJobExecutingEventArgs.MasterPresentationRequired.PresentMedia =
                        TaskConverter.ToActuatorLoginMaster(args.InsertedMedia);

                    FireExecutingEvent(executingTask, _LastJobExecutingEventArgs);
                    return;
                }

                MasterInsertionException error = new MasterInsertionException(args);
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, error.Message);
                Abort((Job)sender, error);
            }
        }

        /// <summary>
        /// Answers the sending remote-actuator job's clock-shift query with the current
        /// DoSetActuatorClock value; the log text only reflects which answer was given.
        /// </summary>
        private void OnActuatorTimeShift(ActuatorTimeShiftEventArgs args, object sender)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod());

            lock (this)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                    LogLevel.Debug,
                    this.m_DoSetActuatorClock ?
                        "Setting actuator clock because it is shifted. Actuator date/time was " + args.ActuatorTime.ToString() + "."
                        : "Actuator clock is shifted. It is not set. Actuator date/time is " + args.ActuatorTime.ToString() + ".");
                
                ((JobRemoteActuator)sender).ActuatorTimeShiftResponse(this.m_DoSetActuatorClock);
            }
        }

        /// <summary>
        /// Worker entry point. Builds the runnable task, connects, then runs each job in order and
        /// waits for it. Afterward it reports completion and either dispatches the next definition,
        /// disconnects, or keeps media events alive. Holding the instance lock for the whole run
        /// serialises workers: a worker posted by Queue(null) blocks here until this one returns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void Run(object taskToExecute)
        {
            lock (this)
            {
                ITask iTaskToExecute = null;
                try
                {
                    // The definition is taken from ExecutingTask; the work-item argument is only
                    // compared with it for logging.
                    iTaskToExecute = ExecutingTask;
                    if (taskToExecute != iTaskToExecute)
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Fault, "Task passed to worker thread is not the lastly dequeued task.");

                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Creating SmartCom task from the " + iTaskToExecute + " task definition.");

                    _Task = iTaskToExecute.CreateTask();

                    // Returning here still runs the finally block, so Finished is raised and the
                    // queue moves on, but no executed handler is invoked.
                    if (_Task == null)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Fault, "Could not create SmartCom task from the " + iTaskToExecute + " task definition.");
                        return;
                    }

                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Executing " + iTaskToExecute + " SmartCom task. Task ID: " + _Task.Id);

                    // A connect failure throws into the catch below and is recorded as the task's
                    // ExecutionException.
                    Connect();

                    // HACK: STOP ALL ACTIVE MediaEvent JOBS
                    if (_JobEnableMediaEvents != null)
                    {
                        try
                        {
                            // If StopScanning throws, the reference is kept and only a warning is
                            // logged.
                            _JobEnableMediaEvents.StopScanning();
                            _JobEnableMediaEvents = null;
                        }
                        catch (Exception)
                        {
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Error occurred when stopping media presence event job.");
                        }
                    }

                    // The task starts before its first job; this makes the first job current.
                    _Task.MoveToNextJob();

                    while (true)
                    {
                        Job job = _Task.CurrentJob;

                        try
                        {
                            // Checked before every job, so a link dropped between jobs ends the
                            // task with ConnectionLostException carrying the last event reason.
                            if (m_SmartComInterface == null || m_SmartComInterface.ConnectionState != ConnectionEventTypes.Connected)
                            {
                                throw new ConnectionLostException(this.m_connectionLastEventReason);
                            }

                            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Preparing job " + job.GetType().Name + ".");

                            // Cleared so a master request in this job never reuses the previous
                            // job's progress.
                            _LastJobExecutingEventArgs = null;

                            // Progress handlers are wired only when the definition has its own
                            // executing handler, while master-presentation handlers, and the
                            // clock-shift handler for remote-actuator jobs, are wired regardless.
                            if (job is JobFileDownloadSeveral)
                            {
                                if (iTaskToExecute.HasExecutingHandler) ((JobFileDownloadSeveral)job).FileTransferProgress += OnFileTransferProgress;
                                ((JobFileDownloadSeveral)job).MasterRequired += OnMasterPresentationRequired;
                            }
                            else if (job is JobRemoteActuator)
                            {
                                if (iTaskToExecute.HasExecutingHandler) job.ProgressIndication += OnProgress;

                                JobRemoteActuator jobRemoteActuator = (JobRemoteActuator)job;
                                jobRemoteActuator.MasterRequired += OnMasterPresentationRequired;
                                jobRemoteActuator.ActuatorTimeShift += OnActuatorTimeShift;
                            }
                            else if (job is JobFileUploadSeveral)
                            {
                                if (iTaskToExecute.HasExecutingHandler) ((JobFileUploadSeveral)job).FileTransferProgress += OnFileTransferProgress;
                                ((JobFileUploadSeveral)job).MasterRequired += OnMasterPresentationRequired;
                            }
                            else
                            {
                                if (iTaskToExecute.HasExecutingHandler) job.ProgressIndication += OnProgress;
                            }

                            m_SmartComInterface.AddJob(job);

                            // A job already aborted, or carrying an abort reason after AddJob, is
                            // reported as a JobException; the finally still unhooks its handlers,
                            // and no later job runs.
                            if (job.State == Job.JobState.Aborted || job.AbortReason != Job.JobAbortReason.NoReason)
                            {
                                throw new JobException("Could not add job to SmartCom interface.", job);
                            }

                            // HACK: MAKE IT POSSIBLE TO CANCEL MediaEvent JOBS
                            if (! (job is JobEnableMediaEvents))
                                job.Finished += OnJobFinished;

                            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Executing job " + job.GetType().Name + ".");

                            m_SmartComInterface.ExecuteJobs();

                            // A media-events job is not waited for; it stays running and is
                            // remembered so the next task can stop it.
                            if (job is JobEnableMediaEvents)
                            {
                                _MediaEventsEnabled = true;
                                _JobEnableMediaEvents = (JobEnableMediaEvents)job;
                            }
                            else
                            {
                                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Waiting for job " + job.GetType().Name + " to finish.");

                                // Blocks without timeout until OnJobFinished pulses. The wait
                                // releases the instance lock, which lets OnJobFinished, Cancel and
                                // the master and clock-shift callbacks run meanwhile.
                                System.Threading.Monitor.Wait(this);

                                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Job finished " + job.GetType().Name + ". Tearing it down.");
                            }
                        }
                        finally
                        {
                            // Removed for every job type, whichever branch above added handlers.
                            job.ProgressIndication -= OnProgress;

                            if (job is JobFileDownloadSeveral)
                            {
                                ((JobFileDownloadSeveral)job).MasterRequired -= OnMasterPresentationRequired;
                            }
                            else if (job is JobRemoteActuator)
                            {
                                JobRemoteActuator jobRemoteActuator = (JobRemoteActuator)job;
                                jobRemoteActuator.MasterRequired -= OnMasterPresentationRequired;
                                jobRemoteActuator.ActuatorTimeShift -= OnActuatorTimeShift;
                            }
                            else if (job is JobFileUploadSeveral)
                            {
                                ((JobFileUploadSeveral)job).MasterRequired -= OnMasterPresentationRequired;
                            }

                            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Job " + job.GetType().Name + " torn down.");
                        }

                        // MoveToNextJob returning false ends the loop after the last job.
                        if (!_Task.MoveToNextJob())
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Fault, "Error occurred during SmartCom task " + iTaskToExecute + " execution." + Environment.NewLine + e.ToString());
                    // Any failure ends the remaining jobs and is stored on the task for the
                    // executed handler to see.
                    if (_Task != null) _Task.ExecutionException = e;
                }
                finally
                {
                    // Exceptions from the executed handler and Finished subscribers are swallowed
                    // so the queue still advances.
                    try
                    {
                        if (iTaskToExecute != null)
                        {
                            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Finished SmartCom task " + iTaskToExecute + " execution.");

                            if (_Task != null) iTaskToExecute.InvokeExecutedHandler(_Task);
                        }

                        if (Finished != null) Finished(this, EventArgs.Empty);
                    }
                    catch (Exception) { }

                    bool isMoreWorkToDo = false;

                    // ExecutingTask is cleared and the next definition dispatched under one lock,
                    // so a concurrent Queue call either joins the queue before this check or
                    // starts its own worker after it.
                    lock (_TaskQueue)
                    {
                        ExecutingTask = null;
                        isMoreWorkToDo = _TaskQueue.Count > 0;
                        if (isMoreWorkToDo)
                        {
                            Queue(null);
                        }
                    }

                    // Connection handling runs only once the queue is empty; with more work, the
                    // link is left for the next task's Connect.
                    if (!isMoreWorkToDo)
                    {
                        if (m_StayConnected)
                        {
                            // WORKAROUND: ENABLE MediaEvents JOB
                            if (_MediaEventsEnabled && _JobEnableMediaEvents == null)
                            {
                                try
                                {
                                    _JobEnableMediaEvents = new JobEnableMediaEvents();
                                    m_SmartComInterface.AddJob(_JobEnableMediaEvents);
                                    m_SmartComInterface.ExecuteJobs();
                                }
                                catch (Exception)
                                {
                                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Error occurred when executing media presence event job.");
                                }
                            }
                        }
                        else
                        {
                            try { Disconnect(); } catch { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Error occurred when disconnecting."); }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Stores the reason on the current task and cancels the job with true. A second non-null
        /// reason is ignored while the first is still stored, but a null reason always goes through
        /// and clears the stored one.
        /// </summary>
        private void Abort(Job job, Exception exception)
        {
            if (_Task != null)
            {
                if (exception != null && _Task.ExecutionException != null)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Task already aborted. Not aborting again. Reason for abort: " + exception);
                    return;
                }
                _Task.ExecutionException = exception;
            }
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Initiating job abort. Job type: " + job.GetType().Name + ".");
            job.Cancel(true);
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Initiated job abort. Job type: " + job.GetType().Name + ".");
        }

        /// <summary>
        /// Delivers the same arguments first to the definition's own handler, then to the public
        /// Executing event; with neither present, it does nothing.
        /// </summary>
        void FireExecutingEvent(ITask task, Symelor.Garlenor.DTO.Programmer.EventArguments.ExecutingEventArgs executingEventArgs)
        {
            if (task.HasExecutingHandler || this.Executing != null)
            {
                if (task.HasExecutingHandler)
                {
                    task.InvokeExecutingHandler(executingEventArgs);
                }
                if (this.Executing != null)
                {
                    this.Executing(this, executingEventArgs);
                }
            }
        }
        #endregion
    }
}
