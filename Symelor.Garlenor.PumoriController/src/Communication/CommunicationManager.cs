/*
 * Keeps one programmer link alive over a ProgrammerDriver and routes its frames. Connect opens the
 * driver and starts a buffer-size request. The answer to that request sets MaxBufferSize, creates
 * the ping executor, arms the ping timer and starts the initialization job, and that job's success
 * publishes Connected. Outgoing frames go through FrameExecutor instances that are given a retry
 * count, a timeout and SendFrame, one each for the buffer-size request, the pings and the single
 * pending command. OnFrameReceived parses each frame under ReceiveLock and, by SAPI and payload,
 * drives those executors or raises CommandFrameReceived. An aborted executor, a lost link or
 * failed initialization ends in teardown of the executors and the driver.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.PumoriController.Driver;
using System.Timers;
using Symelor.Garlenor.PumoriController.EventArguments;
using System.Reflection;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks.Programmer;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Drivers;
using Symelor.Garlenor.PumoriController.Services.UserInterface.Commands;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.PumoriController.Services.Security.Commands;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.FileHandler;
using Symelor.Shared.Drivers.Usb.Ftdi;

namespace Symelor.Garlenor.PumoriController.Communication
{
    /// <summary>
    /// A frame communication manager.
    /// When a command is sent, this class takes care of registering the command frame and of managing retry actions and timeouts. 
    /// When a response is received, it notifies all subscribers via events.
    /// </summary>
    public class CommunicationManager
    {
        /// <summary>
        /// Interval in milliseconds of PingRepetitionTimer. Each tick stops the timer, and only an
        /// answer to a ping or to the buffer-size request restarts it, so the next ping goes out
        /// 2000 ms after the previous answer rather than on a fixed beat.
        /// </summary>
        private const int PingRepetitionTime = 2000;
        /// <summary>
        /// Per-attempt timeout in milliseconds given to the ping FrameExecutor, which is created
        /// when the buffer-size answer arrives.
        /// </summary>
        private const int PingTimeout = 1000;
        /// <summary>
        /// Sent by Connect with SAPI 0x00. OnFrameReceived takes a three-byte SAPI 0x00 payload
        /// that starts with 0x04 as its answer.
        /// </summary>
        private static readonly Frame BufferSizeRequestFrame = new Frame(0x00, new byte[] { 0x03 });
        /// <summary>
        /// Repeated by the ping executor. A one-byte SAPI 0x00 payload of 0x02 stops that executor
        /// in OnFrameReceived.
        /// </summary>
        private static readonly Frame PingFrame = new Frame(0x00, new byte[] { 0x01 });

        /// <summary>
        /// Created on the first read of Instance. The constructor is private, so every caller
        /// shares this one object.
        /// </summary>
        private static CommunicationManager _Instance;
        /// <summary>
        /// Keeps the last received value until another buffer-size answer overwrites it. Reset and
        /// Disconnect leave it untouched.
        /// </summary>
        private ushort _MaxBufferSize;
        private ProgrammerDriver _Driver;
        private Timer _PingRepetitionTimer;
        private FrameExecutor _BufferSizeRequestExecuter;
        private FrameExecutor _PingFrameExecuter;
        /// <summary>
        /// Only one pending command is tracked. A response, a cancel, an abort or a teardown clears
        /// it.
        /// </summary>
        private FrameExecutor _CommandFrameExecuter;

        /// <summary>
        /// Each lock guards one thing: sending, the receive path, the three executors or the
        /// driver. Where two are nested, SendLock is taken before DriverLock and PingLock before
        /// CommandFrameLock.
        /// </summary>
        private readonly object SendLock = new object();
        private readonly object ReceiveLock = new object();
        private readonly object PingLock = new object();
        private readonly object CommandFrameLock = new object();
        private readonly object DriverLock = new object();
        private readonly object BufferSizeRequestLock = new object();

        /// <summary>
        /// Retry count for the ping executor. Connect chooses it by device type (0 for FtdiDevice,
        /// 3 otherwise), and it is read only when the executor is created.
        /// </summary>
        private int PingRetries { get; set; }
        private Timer PingRepetitionTimer
        {
            get
            {
                return _PingRepetitionTimer;
            }
            set
            {
                _PingRepetitionTimer = value;
            }
        }
        /// <summary>
        /// True as soon as a driver exists, which is right after Driver.Open succeeds in Connect,
        /// before the buffer-size answer arrives or initialization runs.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                return Driver != null;
            }
        }

        #region Frame Executers

        private FrameExecutor BufferSizeRequestExecuter
        {
            get
            {
                return _BufferSizeRequestExecuter;
            }
            set
            {
                _BufferSizeRequestExecuter = value;
            }
        }
        private FrameExecutor PingFrameExecuter
        {
            get
            {
                return _PingFrameExecuter;
            }
            set
            {
                _PingFrameExecuter = value;
            }
        }
        private FrameExecutor CommandFrameExecuter
        {
            get
            {
                return _CommandFrameExecuter;
            }
            set
            {
                _CommandFrameExecuter = value;
            }
        }

        #endregion

        /// <summary>
        /// Connected is raised on this event only by OnProgrammerInitialized, and synchronously.
        /// Other states go out asynchronously through FireConnectionChangedEvent.
        /// </summary>
        internal event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
        /// <summary>
        /// Carries either a response frame or a CommunicationResult such as UserCanceled,
        /// ConnectionLost or an executor's abort error. Handlers run on the calling thread, in
        /// OnFrameReceived while ReceiveLock is held and in OnConnectionLost while CommandFrameLock
        /// is held.
        /// </summary>
        internal event CommandFrameReceivedEventHandler CommandFrameReceived;
        /// <summary>
        /// Raised with the raw bytes of every frame that SendFrame passes to a driver (received
        /// false). It is also raised for each frame received outside update mode and cancel
        /// handling, before that frame is parsed (received true).
        /// </summary>
        internal event FrameCommunicatedEventHandler FrameCommunicated;

        /// <summary>
        /// Set for each command by SendCommandFrame. When true, the first response only clears the
        /// flag and the command executor stays until a second response ends it.
        /// </summary>
        private bool IsDoubleNotifying { get; set; }
        /// <summary>
        /// Gate for FireConnectionChangedEvent. Connect turns it on and the first Disconnected
        /// notification turns it off, so later state changes are dropped until the next Connect.
        /// </summary>
        private bool IsNotifyingActive { get; set; }

        /// <summary>
        /// Gets the singleton instance of this type.
        /// </summary>
        public static CommunicationManager Instance
        {
            get
            {
                // Built on the first read and returned from then on.
                if (_Instance == null)
                {
                    _Instance = new CommunicationManager();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Indicates whether the programmer is in update mode.
        /// </summary>
        internal bool IsInUpdateMode { get; set; }

        /// <summary>
        /// Indicates whether a programmer firmware update is in progress.
        /// </summary>
        internal bool IsInFirmwareUpdateProcess { get; set; }

        /// <summary>
        /// Gets the maximum buffer size of the programmer.
        /// </summary>
        public ushort MaxBufferSize
        {
            get
            {
                return _MaxBufferSize;
            }
            private set
            {
                _MaxBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the underlying driver.
        /// </summary>
        internal ProgrammerDriver Driver
        {
            get
            {
                return _Driver;
            }
            private set
            {
                _Driver = value;
            }
        }

        /// <summary>
        /// Locks and unlocks the programmer during initialization.
        /// </summary>
        internal bool LockProgrammer { get; set; }

        /// <summary>
        /// Starts with the programmer lock requested for initialization and a 2000 ms ping timer
        /// that stays idle until a buffer-size answer starts it.
        /// </summary>
        private CommunicationManager()
        {
            LockProgrammer = true;
            PingRepetitionTimer = new Timer(PingRepetitionTime);
            // AutoReset is true, but each tick stops the timer, so it fires once per Start.
            PingRepetitionTimer.AutoReset = true;
            PingRepetitionTimer.Elapsed += OnPingRepetitionTimeElapsed;
        }

        private bool IsCanceling { get; set; }

        /// <summary>
        /// The flag is consumed by the next received frame of any kind, even a ping answer. That
        /// frame is then dropped and reported as UserCanceled instead of being parsed.
        /// </summary>
        internal void Cancel()
        {
            IsCanceling = true;
        }

        /// <summary>
        /// Handles each raw frame from the driver. A frame is dropped in update mode, consumed by a
        /// pending cancel, or parsed and dispatched: SAPI 0x00 is link control, SAPI 0x3F is
        /// forwarded, and any other SAPI is taken as the response to the pending command. Parse
        /// errors go to the executors instead.
        /// </summary>
        private void OnFrameReceived(object sender, FrameReceivedEventArgs args)
        {
            if (IsInUpdateMode)
            {
                // Ignore all frames.
                return;
            }

            // Serializes receptions so that two frames are never processed at the same time here.
            lock (ReceiveLock)
            {
                if (IsCanceling)
                {
                    IsCanceling = false;

                    lock (CommandFrameLock)
                    {
                        if (CommandFrameExecuter != null)
                        {
                            // With double notifying, a cancel only clears the flag and leaves the
                            // executor running. UserCanceled is still raised below.
                            if (IsDoubleNotifying)
                            {
                                IsDoubleNotifying = false;
                            }
                            else
                            {
                                CommandFrameExecuter.Terminate();
                                CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                                CommandFrameExecuter = null;
                            }
                        }
                    }

                    // Raised whether or not a command was pending. The received frame is neither
                    // parsed nor reported through FrameCommunicated.
                    FireCommandFrameReceivedEvent(CommunicationResult.UserCanceled);
                    return;
                }

                // Fire an event to notify all observers about the reception of a single frame.
                FireFrameCommunicatedEvent(args.ReceivedFrame, true);

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, string.Format("Frame received: {0}", args.ReceivedFrame.ToHexStringDebugBigEndian()));

                Frame frame;
                // TryCreateFrame checks the raw bytes. Successful yields a Frame, InvalidValues
                // and WrongCrc are handed to the executors, and any other result is logged and the
                // frame dropped.
                CommunicationResult createResult = Frame.TryCreateFrame(args.ReceivedFrame, out frame);

                switch (createResult)
                {
                    case CommunicationResult.Successful:
                        {
                            // SAPI 0x00 payloads that match none of the branches below fall
                            // through to break and are ignored.
                            if (frame.Sapi == 0x00)
                            {
                                // Ping answer: the running ping attempt stops and the repetition
                                // timer is armed, so the next ping follows 2000 ms later.
                                if (frame.Payload.Length == 1 && frame.Payload[0] == 0x02)
                                {
                                    lock (PingLock)
                                    {
                                        if (PingFrameExecuter != null && PingFrameExecuter.IsRunning)
                                        {
                                            PingFrameExecuter.Stop();
                                            PingRepetitionTimer.Start();
                                        }
                                    }

                                    return;
                                }
                                else if (frame.Payload.Length == 1 && frame.Payload[0] == 0x80)
                                {
                                    // Payload 0x80 makes both the pending command and a running
                                    // ping go out again through Resend. Neither executor is ended.
                                    lock (CommandFrameLock)
                                    {
                                        if (CommandFrameExecuter != null)
                                        {
                                            CommandFrameExecuter.Resend();
                                        }
                                    }

                                    lock (PingLock)
                                    {
                                        if (PingFrameExecuter != null && PingFrameExecuter.IsRunning)
                                        {
                                            PingFrameExecuter.Resend();
                                        }
                                    }

                                    return;
                                }
                                else if (frame.Payload.Length == 3 && frame.Payload[0] == 0x04)
                                {
                                    // Buffer-size answer: the request executor is ended and
                                    // OnBufferSizeRequestAborted is detached, so that handler can
                                    // no longer close the driver for this request.
                                    lock (BufferSizeRequestLock)
                                    {
                                        if (BufferSizeRequestExecuter != null)
                                        {
                                            BufferSizeRequestExecuter.Terminate();
                                            BufferSizeRequestExecuter.Aborted -= OnBufferSizeRequestAborted;
                                            BufferSizeRequestExecuter = null;
                                        }
                                    }

                                    // Bytes 1 and 2 hold the size in big-endian order. For payload
                                    // 04 01 00, reading starts at index 1 and gives 0x0100, so
                                    // MaxBufferSize becomes 256.
                                    int index = 1;
                                    MaxBufferSize = frame.Payload.ToUInt16BigEndian(ref index);

                                    lock (PingLock)
                                    {
                                        // The ping executor is created only here, so pings start
                                        // only after the device has answered the buffer-size
                                        // request. Its retry count comes from Connect.
                                        PingFrameExecuter = new FrameExecutor(PingRetries, true, PingTimeout, SendFrame, PingFrame);
                                        PingFrameExecuter.Aborted += OnPingAborted;
                                        PingRepetitionTimer.Start();
                                    }

                                    // Fire an event to notify all observers that the connection is now established.
                                    FireConnectionChangedEvent(ConnectionState.Connected);
                                    return;
                                }
                            }
                            else if (frame.Sapi == 0x3F)
                            {
                                // Forwarded without touching the command executor, so these frames
                                // do not complete the pending command.
                                FireCommandFrameReceivedEvent(frame);
                                return;
                            }
                            else
                            {
                                // Taken as the response to the pending command. It ends the
                                // command executor unless double notifying holds that executor for
                                // a second response.
                                lock (CommandFrameLock)
                                {
                                    if (CommandFrameExecuter != null)
                                    {
                                        if (IsDoubleNotifying)
                                        {
                                            IsDoubleNotifying = false;
                                        }
                                        else
                                        {
                                            CommandFrameExecuter.Terminate();
                                            CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                                            CommandFrameExecuter = null;
                                        }
                                    }
                                }

                                // Forwarded even when no command executor is pending.
                                FireCommandFrameReceivedEvent(frame);
                                return;
                            }

                            break;
                        }
                    // A corrupt frame is passed to the command executor through ErrorReceived and
                    // makes a running ping resend. Neither executor is ended here.
                    case CommunicationResult.InvalidValues:
                    case CommunicationResult.WrongCrc:
                        {
                            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, "Frame receiving error: " + createResult.ToString());

                            lock (CommandFrameLock)
                            {
                                if (CommandFrameExecuter != null)
                                {
                                    CommandFrameExecuter.ErrorReceived(createResult);
                                }
                            }

                            lock (PingLock)
                            {
                                if (PingFrameExecuter != null && PingFrameExecuter.IsRunning)
                                {
                                    PingFrameExecuter.Resend();
                                }
                            }

                            return;
                        }
                    default:
                        {
                            // Unexpected result: only an assert is logged, and the frame is
                            // dropped.
                            if (Logger.IsOn) Logger.LogAssert(MethodInfo.GetCurrentMethod(), "An unexpected error by creating a Frame has occured. Error: " + createResult.ToString());

                            break;
                        }
                }
            }
        }

        // Gets called when the maximum number of retries for the GetBufferSizeRequestFrame has been exceeded.
        private void OnBufferSizeRequestAborted(object sender, FrameExecutionAbortedEventArgs args)
        {
            // The executor has already aborted, so it is only detached, not terminated, before the
            // link is closed.
            lock (BufferSizeRequestLock)
            {
                if (BufferSizeRequestExecuter != null)
                {
                    BufferSizeRequestExecuter.Aborted -= OnBufferSizeRequestAborted;
                    BufferSizeRequestExecuter = null;
                }
            }

            // Unlike Disconnect, this path sends no lock commands and raises no Disconnecting.
            lock (DriverLock)
            {
                if (Driver != null)
                {
                    Driver.FrameReceived -= OnFrameReceived;
                    Driver.Close();
                    Driver = null;
                }
            }

            FireConnectionChangedEvent(ConnectionState.Disconnected);
        }

        /// <summary>
        /// Each tick stops the timer and starts one ping. If a command is pending, no ping is sent
        /// and the timer stays stopped.
        /// </summary>
        private void OnPingRepetitionTimeElapsed(object sender, ElapsedEventArgs e)
        {
            lock (PingLock)
            {
                PingRepetitionTimer.Stop();

                lock (CommandFrameLock)
                {
                    if (CommandFrameExecuter == null && PingFrameExecuter != null)
                    {
                        PingFrameExecuter.Start();
                    }
                }
            }
        }

        // Gets called when the maximum number of retries for the PingFrame has been exceeded.
        private void OnPingAborted(object sender, FrameExecutionAbortedEventArgs args)
        {
            // A ping that aborts tears the link down through Disconnect, which also sends the two
            // lock command frames while the driver is still open.
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connection will be closed due to missing pings.");

            Disconnect();
        }

        // Gets called when the maximum number of retries for the CommandFrame has been exceeded.
        private void OnCommandFrameAborted(object sender, FrameExecutionAbortedEventArgs args)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connection will be closed due to an aborted command frame.");

            // The caller of the pending command first gets the abort error through
            // CommandFrameReceived, and only then is the connection closed.
            FireCommandFrameReceivedEvent(args.Error);
            Disconnect();
        }

        private void OnConnectionLost(object sender, ConnectionLostEventArgs args)
        {
            // Runs when the driver reports a lost link. All executors are ended and detached, a
            // pending command is answered with ConnectionLost, and the driver is unsubscribed but
            // not closed before Disconnected is raised.
            if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connection will be closed because the underlying driver has lost the connection to the device.");

            lock (BufferSizeRequestLock)
            {
                if (BufferSizeRequestExecuter != null)
                {
                    BufferSizeRequestExecuter.Terminate();
                    BufferSizeRequestExecuter.Aborted -= OnBufferSizeRequestAborted;
                    BufferSizeRequestExecuter = null;
                }
            }

            lock (PingLock)
            {
                if (PingFrameExecuter != null)
                {
                    PingFrameExecuter.Terminate();
                    PingFrameExecuter.Aborted -= OnPingAborted;
                    PingFrameExecuter = null;
                    PingRepetitionTimer.Stop();
                }
            }

            lock (CommandFrameLock)
            {
                if (CommandFrameExecuter != null)
                {
                    CommandFrameExecuter.Terminate();
                    CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                    CommandFrameExecuter = null;
                    FireCommandFrameReceivedEvent(CommunicationResult.ConnectionLost);
                }
            }

            lock (DriverLock)
            {
                // The driver itself will report the fact that the connection has been lost.

                if (Driver != null)
                {
                    Driver.FrameReceived -= OnFrameReceived;
                    Driver = null;
                }
            }

            FireConnectionChangedEvent(ConnectionState.Disconnected);
        }

        private void OnProgrammerInitialized(object sender, JobExecutedEventArgs args)
        {
            // Completion of the job started by FireConnectionChangedEvent(Connected). On success,
            // with a driver still present, it stores the firmware version and publishes Connected.
            // On failure while connected, it disconnects.
            if (args.Result == CommandResult.Successful)
            {
                if (IsConnected)
                {
                    // Only the major and minor parts are copied from ServiceManager.
                    Programmer1460Info.Programmer1460FirmwareVersion = new Version(
                        ServiceManager.Instance.FirmwareVersion.MajorVersion,
                        ServiceManager.Instance.FirmwareVersion.MinorVersion);

                    // Fire an event to notify all observers that the connection has been established and that the programmer is ready for communication.
                    if (ConnectionStateChanged != null)
                    {
                        // Raised directly because passing Connected to FireConnectionChangedEvent
                        // would start another initialization job instead of notifying.
                        ConnectionStateChanged(this, new ConnectionStateEventArgs(ConnectionState.Connected));
                    }
                }
            }
            else if (IsConnected) // An error has occured.
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Publishes a state change only while IsNotifyingActive is set. Connected starts
        /// initialization instead of notifying, and every other state is posted to each handler
        /// separately.
        /// </summary>
        private void FireConnectionChangedEvent(ConnectionState connectionState)
        {
            if (!IsNotifyingActive)
            {
                return;
            }

            if (connectionState == ConnectionState.Disconnected)
            {
                // Closing the gate makes this Disconnected the last notification, so a second
                // Disconnected from another teardown path is dropped.
                IsNotifyingActive = false;
            }

            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, string.Format("Connection changed: {0}", connectionState.ToString()));

            if (connectionState == ConnectionState.Connected)
            {
                // Fetch information about the device we are connected to.

                InitializeProgrammerTask task = new InitializeProgrammerTask(LockProgrammer);

                // The task gets LockProgrammer, which is true from the constructor unless a caller
                // changed it. The result arrives in OnProgrammerInitialized.
                Job job = new Job(task);
                job.Executed += OnProgrammerInitialized;
                job.Execute();
            }
            else
            {
                // Fire an event to notify all observers about any event with a modified connection status except when connected.
                if (ConnectionStateChanged != null)
                {
                    foreach (EventHandler<ConnectionStateEventArgs> eventHandler in ConnectionStateChanged.GetInvocationList())
                    {
                        // Each handler runs asynchronously on a pool thread through BeginInvoke,
                        // so handlers may run concurrently and in any order, and their exceptions
                        // do not reach this method.
                        eventHandler.BeginInvoke(this, new ConnectionStateEventArgs(connectionState), null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Both overloads invoke the handlers synchronously on the calling thread.
        /// </summary>
        private void FireCommandFrameReceivedEvent(Frame receivedFrame)
        {
            if (CommandFrameReceived != null)
            {
                CommandFrameReceived(this, new CommandFrameReceivedEventArgs(receivedFrame));
            }
        }
        private void FireCommandFrameReceivedEvent(CommunicationResult error)
        {
            if (CommandFrameReceived != null)
            {
                CommandFrameReceived(this, new CommandFrameReceivedEventArgs(error));
            }
        }

        private void FireFrameCommunicatedEvent(byte[] frame, bool received)
        {
            if (FrameCommunicated != null)
            {
                FrameCommunicated(this, new FrameCommunicatedEventArgs(frame, received));
            }
        }

        /// <summary>
        /// Returns true when the driver has opened and the buffer-size request has started, or when
        /// the same device is already connected. The link counts as Connected only after the device
        /// answers and initialization succeeds. Returns false for a null device, a different
        /// connected device or a port that fails to open.
        /// </summary>
        internal bool Connect(IDevice device)
        {
            if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connect internal -> Connecting started.");

            if (device == null)
            {
                // No error event firing here as this was just a try to connect to nothing.
                return false;
            }

            // Will be done for every connect no matter whether other devices are already connected or not.
            if (device is FtdiDevice)
            {
                PingRetries = 0; // No retries at all.
            }
            else
            {
                PingRetries = 3;
            }

            // Reopens the notification gate so that Connecting, and any failure Disconnected,
            // reach subscribers.
            IsNotifyingActive = true;
            FireConnectionChangedEvent(ConnectionState.Connecting);

            if (Driver != null)
            {
                if (Driver.Device.Equals(device))
                {
                    // The device that we want to connect is already connected.
                    // So this time just return true and nothing more will happen.
                    return true;
                }

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Another device is already connected.");
                FireConnectionChangedEvent(ConnectionState.Disconnected);
                return false;
            }

            Driver = new ProgrammerDriver(device);

            // If Open fails, the driver is dropped so that IsConnected stays false.
            if (!Driver.Open())
            {
                Driver = null;

                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "The specified port could not be opened.");
                FireConnectionChangedEvent(ConnectionState.Disconnected);
                return false;
            }

            if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connect internal -> Connected low level.");

            // The subscriptions are made under DriverLock, the same lock the teardown paths use to
            // detach and clear the driver.
            lock (DriverLock)
            {
                Driver.FrameReceived += OnFrameReceived;
                Driver.ConnectionLost += OnConnectionLost;
            }

            if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connect internal -> Connected low level, subscribe to some events.");

            lock (BufferSizeRequestLock)
            {
                // Three retries and 500 ms per attempt. If the request aborts,
                // OnBufferSizeRequestAborted closes the driver and reports Disconnected.
                BufferSizeRequestExecuter = new FrameExecutor(3, true, 500, SendFrame, BufferSizeRequestFrame);
                BufferSizeRequestExecuter.Aborted += OnBufferSizeRequestAborted;
                BufferSizeRequestExecuter.Start();
            }

            if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Connect internal -> Connected low level, buffer size request sending.");

            return true;
        }

        internal void Disconnect()
        {
            // Full teardown: raises Disconnecting, ends all three executors, sends two lock
            // command frames while the driver is still open, closes the driver, then raises
            // Disconnected.
            FireConnectionChangedEvent(ConnectionState.Disconnecting);

            lock (BufferSizeRequestLock)
            {
                if (BufferSizeRequestExecuter != null)
                {
                    BufferSizeRequestExecuter.Terminate();
                    BufferSizeRequestExecuter.Aborted -= OnBufferSizeRequestAborted;
                    BufferSizeRequestExecuter = null;
                }
            }

            lock (PingLock)
            {
                if (PingFrameExecuter != null)
                {
                    PingFrameExecuter.Terminate();
                    PingFrameExecuter.Aborted -= OnPingAborted;
                    PingFrameExecuter = null;
                    PingRepetitionTimer.Stop();
                }
            }

            lock (CommandFrameLock)
            {
                if (CommandFrameExecuter != null)
                {
                    CommandFrameExecuter.Terminate();
                    CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                    CommandFrameExecuter = null;
                }

                // Sent straight through SendFrame, so each goes out once with no executor and no
                // retries. If the driver is already gone, SendFrame returns false and nothing is
                // sent.
                SendFrame(new LockUserInterfaceCommand(false).Frames[0].EscapedFrame);
                SendFrame(new LockPinCommand().Frames[0].EscapedFrame);
            }

            lock (DriverLock)
            {
                if (Driver != null)
                {
                    Driver.FrameReceived -= OnFrameReceived;
                    Driver.Close();
                    Driver = null;
                }
            }

            FireConnectionChangedEvent(ConnectionState.Disconnected);
        }

        /// <summary>
        /// Sends the bytes as given and serves as the send delegate of every executor. Returns
        /// false without sending when no driver exists.
        /// </summary>
        internal bool SendFrame(byte[] byteFrame)
        {
            lock (SendLock)
            {
                lock (DriverLock)
                {
                    if (Driver != null)
                    {
                        Driver.SendData(new List<byte>(byteFrame));

                        if(Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, string.Format("Frame sent: {0}", byteFrame.ToHexStringDebugBigEndian()));

                        // Fire an event to notify all observers that the frame has been sent.
                        FireFrameCommunicatedEvent(byteFrame, false);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the command executor with 4 retries and the caller's timeout, after halting the
        /// ping. Callers must wait for the previous command to finish, because only one command is
        /// tracked.
        /// </summary>
        internal void SendCommandFrame(Frame frame, int timeout, bool isDoubleNotifying)
        {
            lock (PingLock)
            {
                // Stop sending ping frames while a real command frame is there.
                if (PingFrameExecuter != null)
                {
                    // Stop leaves the ping executor in place. Pings come back through the
                    // repetition timer, which starts one only when no command is pending.
                    PingFrameExecuter.Stop();
                }
            }

            lock (CommandFrameLock)
            {
                if (CommandFrameExecuter != null)
                {
                    if(Logger.IsOn) Logger.LogAssert(MethodInfo.GetCurrentMethod(), "Only one command frame can be sent at any time.");
                }

                IsDoubleNotifying = isDoubleNotifying;
                CommandFrameExecuter = new FrameExecutor(4, true, timeout, SendFrame, frame);
                CommandFrameExecuter.Aborted += OnCommandFrameAborted;
                CommandFrameExecuter.Start();
            }
        }

        internal void SwitchToUpdateMode()
        {
            // Setting the flag first makes OnFrameReceived ignore frames. The ping executor is
            // then cleared, so a later timer tick finds none and sends no ping.
            IsInUpdateMode = true;

            lock (PingLock)
            {
                if (PingFrameExecuter != null)
                {
                    PingFrameExecuter.Terminate();
                    PingFrameExecuter = null;
                }
            }
        }

        internal void SwitchToNormalMode()
        {
            // Only clears the flag. No ping executor is recreated here, so pings resume only after
            // another buffer-size answer.
            IsInUpdateMode = false;
        }

        /// <summary>
        /// Resets the connection manager to its initial state.
        /// </summary>
        internal void Reset()
        {
            // Same teardown as Disconnect but silent: no state events and no lock commands.
            // IsNotifyingActive, IsInUpdateMode and MaxBufferSize keep their values.
            lock (BufferSizeRequestLock)
            {
                if (BufferSizeRequestExecuter != null)
                {
                    BufferSizeRequestExecuter.Terminate();
                    BufferSizeRequestExecuter.Aborted -= OnBufferSizeRequestAborted;
                    BufferSizeRequestExecuter = null;
                }
            }

            lock (PingLock)
            {
                if (PingFrameExecuter != null)
                {
                    PingFrameExecuter.Terminate();
                    PingFrameExecuter.Aborted -= OnPingAborted;
                    PingFrameExecuter = null;
                    PingRepetitionTimer.Stop();
                }
            }

            lock (CommandFrameLock)
            {
                if (CommandFrameExecuter != null)
                {
                    CommandFrameExecuter.Terminate();
                    CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                    CommandFrameExecuter = null;
                }
            }

            lock (DriverLock)
            {
                if (Driver != null)
                {
                    Driver.FrameReceived -= OnFrameReceived;
                    Driver.Close();
                    Driver = null;
                }
            }
        }

        /// <summary>
        /// Discards the active frame without making an abort.
        /// </summary>
        internal void DiscardActiveFrame()
        {
            lock (CommandFrameLock)
            {
                if (CommandFrameExecuter != null)
                {
                    // Aborted is detached before Terminate, so even if ending the executor raised
                    // Aborted, OnCommandFrameAborted would not run to report an error and
                    // disconnect.
                    CommandFrameExecuter.Aborted -= OnCommandFrameAborted;
                    CommandFrameExecuter.Terminate();
                    CommandFrameExecuter = null;
                }
            }
        }
    }
}
