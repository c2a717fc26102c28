/*
 * Base class for one request/response exchange with a service. A subclass constructor builds the
 * outgoing frames with AddFrame and sets TotalSteps. Execute registers the command with its
 * Service and sends the first frame. Replies routed through ServiceManager and Service arrive in
 * OnCommandFrameReceived, which passes intact frames to the subclass's ValidFrameReceived. The
 * subclass ends the exchange through a CommandExecuted overload, which unregisters the command and
 * queues a Finished entry. Queued progress and completion are raised as Executing and Executed by
 * a per-command polling thread rather than on the receiving thread.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Symelor.Shared.Diagnostics;
using Symelor.Shared.Common.Extensions;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Services
{
    [Serializable]
    internal abstract class Command : ICommand
    {
        #region Nested Types

        /// <summary>
        /// Queue entry for the notification thread. The eventArgs constructor leaves
        /// NotificationType at its default, Progress, the first enum member.
        /// </summary>
        private class NotificationData
        {
            public enum EventType
            {
                Progress,
                Finished
            }

            public EventType NotificationType { get; set; }
            public CommandResult Result { get; set; }
            public CommandExecutingEventArgs EventArgs { get; set; }

            public NotificationData(CommandResult result)
            {
                NotificationType = EventType.Finished;
                Result = result;
            }

            public NotificationData(CommandExecutingEventArgs eventArgs)
            {
                EventArgs = eventArgs;
            }
        }

        #endregion

        public event CommandExecutingEventHandler Executing;
        public event CommandExecutedEventHandler Executed;

        /// <summary>
        /// The receive path enqueues and the notification thread dequeues; every access locks on
        /// the queue itself.
        /// </summary>
        private Queue<NotificationData> NotificationQueue
        {
            get; set;
        }

        #region Steps Properties

        /// <summary>
        /// Stays -1 until a subclass constructor sets the real count.
        /// </summary>
        private int _TotalSteps = -1;
        /// <summary>
        /// Counts every intact frame received, including ones ValidFrameReceived ignores, and is
        /// reported against TotalSteps as progress.
        /// </summary>
        private int CurrentStep
        {
            get;
            set;
        }

        public int TotalSteps
        {
            get
            {
                return _TotalSteps;
            }
            protected set
            {
                _TotalSteps = value; 
            }
        }
        #endregion

        protected abstract Service Service
        {
            get;
        }

        /// <summary>
        /// Set by the ApplicationExit handler, so the polling loop also ends when no Finished entry
        /// ever arrives.
        /// </summary>
        private bool IsShuttingDown
        {
            get;
            set;
        }

        #region Timeouts

        public virtual int TimeoutFrame
        {
            get
            {
                return ConfigurableValues.PumoriCommandTimeoutFrame;
            }
        }

        /// <summary>
        /// No whole-command timeout by default; PayloadCommand overrides this with its actuator
        /// command's timeout.
        /// </summary>
        public virtual int? TimeoutCommand
        {
            get
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Index into Frames of the next frame to send; only SendNextFrame advances it.
        /// </summary>
        protected int NextFrameIndex
        {
            get;
            private set;
        }

        protected StringEncoding ActiveStringEncoding
        {
            get
            {
                return ServiceManager.Instance.ActiveStringEncoding;
            }
        }

        protected Command()
        {
            NotificationQueue = new Queue<NotificationData>();
            Frames = new List<Frame>();
            NextFrameIndex = 0;
            CurrentStep = 0;
            IsShuttingDown = false;

            // Each command subscribes once; the notification thread removes the handler when it
            // delivers Finished.
            Application.ApplicationExit += new EventHandler(OnApplicationExit);
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            IsShuttingDown = true;
        }

        /// <summary>
        /// Polls the queue about once a millisecond. A Progress entry raises Executing. A Finished
        /// entry logs, raises Executed and leaves the loop, so each thread delivers at most one
        /// completion.
        /// </summary>
        private void StartNotificationThread()
        {
            while (!IsShuttingDown)
            {
                NotificationData notification;
                lock (NotificationQueue)
                {
                    // Dequeues under the lock but invokes handlers outside it, so a slow handler
                    // does not block the receive path from enqueuing.
                    notification = NotificationQueue.Count > 0 ? NotificationQueue.Dequeue() : null;
                }
                if (notification != null)
                {
                    switch (notification.NotificationType)
                    {
                        case NotificationData.EventType.Progress:
                            if (Executing != null)
                            {
                                Executing.Invoke(this, notification.EventArgs);
                            }
                            break;
                        case NotificationData.EventType.Finished:
                            if (Executed != null)
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Trace, string.Format("{0} (Executed); Result: {1}", GetType().Name, notification.Result.ToString()));
                                }
                                Executed.Invoke(this, new CommandExecutedEventArgs(this, notification.Result));
                            }
                            Application.ApplicationExit -= new EventHandler(OnApplicationExit);
                            return;
                    }
                }
                Thread.Sleep(1);
            }
        }

        protected abstract void ValidFrameReceived(Frame receivedFrame);

        protected void AddFrame(byte[] payload)
        {
            Frames.Add(new Frame(Service.Sapi, payload));
        }

        protected void SendNextFrame()
        {
            // The lock covers the index check, the send and the increment together, so concurrent
            // callers cannot send one frame twice or skip one.
            lock (this)
            {
                // Once every frame has been sent, further calls do nothing.
                if (Frames.Count > NextFrameIndex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, string.Format("Index: {0}, Frame: {1}", NextFrameIndex, Frames[NextFrameIndex].ToString()));
                    }

                    // The timeout comes from the overridable TimeoutFrame. The last argument tells
                    // the communication manager whether this is a tunneled PayloadCommand.
                    CommunicationManager.Instance.SendCommandFrame(Frames[NextFrameIndex], TimeoutFrame, (this is Tunneling.Commands.PayloadCommand));
                    NextFrameIndex++;
                }
            }
        }

        /// <summary>
        /// Raised at once on the caller's thread, not through the queue, with progress given out of
        /// 100.
        /// </summary>
        protected void FireExecutingEvent(int progressValue)
        {
            if (Executing != null)
            {
                Executing.Invoke(this, new CommandExecutingEventArgs(this, 100, progressValue));
            }
        }

        #region Command Executed

        /// <summary>
        /// Notifies the listeners that the executing of the command is finished.
        /// </summary>
        protected void CommandExecuted()
        {
            CommandExecuted(CommandResult.Successful);
        }

        /// <summary>
        /// Every completion path ends here, including communication errors and the typed overloads
        /// below.
        /// </summary>
        protected void CommandExecuted(CommandResult error)
        {
            if (Logger.IsOn)
            {
                if (error == CommandResult.Successful)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, "Command successfully executed. Command Info: " + ToString());
                }
                else
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warn, "An error (" + error.ToString() + ") occured while executing a command. Command Info: " + ToString());
                }
            }
            // Removal comes before enqueuing, so by the time Executed fires the service routes no
            // more frames to this command.
            Service.RemoveCommand(this);

            lock (NotificationQueue)
            {
                NotificationQueue.Enqueue(new NotificationData(error));
            }
        }

        /// <summary>
        /// Each typed overload maps its service-specific code to a CommandResult through
        /// CommandResultConverter and finishes through the method above.
        /// </summary>
        protected void CommandExecuted(FileSystemResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(ParameterResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(ClockResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(TextResourcesResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(ImageResourcesResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(FirmwareResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(FileOverviewResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(SystemResetResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(RemoteActuatorResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(RemoteFirmwareUpdateResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(SecurityResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(TunnelingResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }

        protected void CommandExecuted(ActuatorAccessResult error)
        {
            CommandExecuted(CommandResultConverter.Convert(error));
        }
        #endregion

        internal void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, string.Format("Received => Result '{0}', Frame: {1}", args.Result, args.ReceivedFrame));
            }
            // A zero Result means the frame arrived intact. Any other value ends the command with
            // the converted communication error.
            if (args.Result == 0)
            {
                // The step is counted before the subclass sees the frame, whether or not it is the
                // expected reply.
                CurrentStep++;
                ValidFrameReceived(args.ReceivedFrame);

                lock (NotificationQueue)
                {
                    // Progress is CurrentStep out of TotalSteps, e.g. 1 of 1 for a single-reply
                    // command.
                    NotificationQueue.Enqueue(new NotificationData(new CommandExecutingEventArgs(this, TotalSteps, CurrentStep)));
                }
            }
            else
            {
                CommandExecuted(CommandResultConverter.Convert(args.Result));
            }
        }

        internal virtual void Execute()
        {
            // Each Execute starts its own background thread, which does not keep the process
            // alive. It ends after Finished or on application exit.
            var thread = new Thread(new ThreadStart(StartNotificationThread));
            thread.IsBackground = true;
            thread.Name = "Command Notification Thread";
            thread.Start();

            // Registration precedes sending; otherwise a fast reply would find this command
            // missing from the service's executing list.
            Service.AddCommand(this);
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Trace, string.Format("{0} (Executing)", GetType().Name));
            }
            SendNextFrame();
        }

        /// <summary>
        /// Filled by AddFrame during subclass construction and sent in order by SendNextFrame.
        /// </summary>
        internal List<Frame> Frames
        { 
            get; 
            private set; 
        }
    }
}
