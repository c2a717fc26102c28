namespace Symelor.Shared.Communication.Connection
{
    using System;
    using Symelor.Shared.Common.Threading;
    using Symelor.Shared.Communication.BatchProcessing;
    using Symelor.Shared.Communication.Framing;
    using Symelor.Shared.Drivers;

    /// <summary>
    /// Defines a base class for a device connection.
    /// </summary>
    public abstract class DeviceConnection : IDeviceConnection, IFrameControlling
    {
        #region Public Events

        public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged
        {
            add
            {
                this.ConnectionStateChangedInternal -= value;

                this.ConnectionStateChangedInternal += value;

                // this enables the new registered observer to receive the CurrentConnectionState of the object
                // it feels a little weird to call it ConnectionStateChanged even if its just the first passing

                // So why did we do this? When a client successfully connects to one of our 
                // devices, the Device Manager auto-lookup will
                // fire off a device added event. The device manager will throw events regardless 
                // of whether the device is already connected or disconnected.

                // The event in the device connection / base connection, used to decide if the event 
                // should be fired or not when the auto-lookup raises the device added event, the
                // connection state will already be connected and therefore no connection state changed
                // event will be fired.
                // To fix this we initialize the event with the current state,
                // so client will always know the current state at the time of subscription.
                if (this.State == ConnectionState.Connected)
                {
                    this.ConnectionStateChangedInternal(this, new ConnectionStateEventArgs(this.State));
                }
            }

            remove
            {
                this.ConnectionStateChangedInternal -= value;
            }
        }

        /// <summary>
        /// Event raised when a frame has been received on device frame handler.
        /// </summary>
        public event EventHandler<FrameEventArgs> FrameReceived;

        /// <summary>
        /// Event raised when a frame has been sent on device frame handler.
        /// </summary>
        public event EventHandler<FrameEventArgs> FrameSent;

        public event EventHandler<FrameErrorArgs> ErrorOccured;

        #endregion Public Events

        /// <summary>
        /// Internal event to save ConnectionStateChange event handlers.
        /// </summary>
        private event EventHandler<ConnectionStateEventArgs> ConnectionStateChangedInternal;

        #region Public Properties

        /// <summary>
        /// Gets the current device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public IDevice Device
        {
            get
            {
                if (this.GetDeviceFrameHandler(this.FrameHandler) != null)
                {
                    return this.GetDeviceFrameHandler(this.FrameHandler).Device;
                }
                else
                {
                    return null;
                }
            }

            private set
            {
                if (this.GetDeviceFrameHandler(this.FrameHandler) != null)
                {
                    this.GetDeviceFrameHandler(this.FrameHandler).SetDevice(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection state.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                return this._State;
            }

            set
            {
                if (this._State != value)
                {
                    this._State = value;
                    this.FireConnectionStateChangedEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection mode.
        /// </summary>
        public ConnectionMode Mode
        {
            get
            {
                return this._Mode;
            }

            set
            {
                if (this._Mode != value)
                {
                    this._Mode = value;
                }
            }
        }

        /// <summary>
        /// If the device has a built in firmware the version is stored here.
        /// </summary>
        public string DeviceFirmware
        {
            get
            {
                return this._DeviceFirmware;
            }

            set
            {
                if (this._DeviceFirmware != value)
                {
                    this._DeviceFirmware = value;
                }
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Gets or sets the frame handler of this device connection.
        /// </summary>
        protected IFrameHandler FrameHandler { get; set; }

        /// <summary>
        /// Gets or sets the event queue.
        /// </summary>
        /// <value>
        /// The event queue.
        /// </value>
        private EventQueue EventQueue { get; set; }

        /// <summary>
        /// Gets or sets the batch process manager.
        /// </summary>
        /// <value>
        /// The batch process manager.
        /// </value>
        protected BatchProcessManager BatchProcessManager { get; set; }

        /// <summary>
        /// Gets or sets the maximum timeout.
        /// </summary>
        /// <value>
        /// The maximum timeout.
        /// </value>
        private TimeSpan MaxTimeout { get; set; }

        #endregion Protected Properties

        #region Protected Constuctors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnection"/> class.
        /// </summary>
        /// <param name="frameHandler">The frame handler.</param>
        /// <param name="maxTimeout">The maximum timeout.</param>
        protected DeviceConnection(IFrameHandler frameHandler, TimeSpan maxTimeout)
        {
            var eventQueueName = "Device Connection";
            if (frameHandler != null)
            {
                eventQueueName += " with Framehandler: '" + frameHandler.GetType().Name + "'";
            }

            this.EventQueue = new EventQueue(eventQueueName);

            this.MaxTimeout = maxTimeout;
            this._State = ConnectionState.Disconnected;

            this.FrameHandler = frameHandler;

            this.BatchProcessManager = new BatchProcessManager(this.MaxTimeout);

            if (this.FrameHandler != null)
            {
                this.FrameHandler.FrameSent += this.OnFrameHandlerFrameSent;
                this.FrameHandler.FrameReceived += this.OnFrameHandlerFrameReceived;
                this.FrameHandler.ErrorOccured += this.OnFrameHandlerErrorOccured;
            }

            if (this.Device != null)
            {
                this.Device.DeviceDriverStateChanged += this.OnDeviceDriverStateChanged;
            }
        }

        #endregion

        #region Public Functions

        public virtual void Dispose()
        {
            this.ConnectionStateChangedInternal = null;

            if (this.Device != null)
            {
                this.Device.DeviceDriverStateChanged -= this.OnDeviceDriverStateChanged;
            }

            this.Disconnect();
            this.Clean();

            if (this.FrameHandler != null)
            {
                this.FrameHandler.FrameSent -= this.OnFrameHandlerFrameSent;
                this.FrameHandler.FrameReceived -= this.OnFrameHandlerFrameReceived;
                this.FrameHandler.ErrorOccured -= this.OnFrameHandlerErrorOccured;
                this.FrameHandler.Dispose();
                this.FrameHandler = null;
            }

            if (this.BatchProcessManager != null)
            {
                this.BatchProcessManager.Dispose();
                this.BatchProcessManager = null;
            }

            if (this.EventQueue != null)
            {
                this.EventQueue.ShutDown(true);
                this.EventQueue = null;
            }
        }

        /// <summary>
        /// Connects this instance.
        /// </summary>
        /// <returns>Boolean to indicate if operation has succeded.</returns>
        public virtual bool Connect()
        {
            if (this.BatchProcessManager == null)
            {
                this.BatchProcessManager = new BatchProcessManager(this.MaxTimeout);
            }
            else if (this.Device == null || !this.Device.IsOpen)
            {
                this.Clean();
            }

            return this.Device != null && this.Device.Open();
        }

        /// <summary>
        /// Creates a job.
        /// </summary>
        public IJob CreateJob()
        {
            return new Job(this);
        }

        /// <summary>
        /// Executes the batchprocess.
        /// </summary>
        /// <param name="batchProcess">The batch process.</param>
        public void ExecuteBatchProcess(BatchProcess batchProcess)
        {
            if (this.BatchProcessManager != null)
            {
                this.BatchProcessManager.EnqueueBatchProcess(batchProcess);
            }
        }

        /// <summary>
        /// Sends a Frame by using a frame handler.
        /// </summary>
        /// <param name="frame">The frame.</param>
        public virtual void SendFrame(IFrame frame)
        {
            if (FrameHandler != null)
            {
                FrameHandler.SendFrame(frame);
            }
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public virtual void Disconnect()
        {
            if (this.Device != null)
            {
                this.Device.Close();
            }

            this.Clean();
        }

        #endregion Public Functions

        /// <summary>
        /// Called when device driver state has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceDriverStateEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDeviceDriverStateChanged(object sender, DeviceDriverStateEventArgs e)
        {
            if (e.DeviceDriverState == DeviceDriverState.Open)
            {
                this.State = ConnectionState.Connected;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Closed)
            {
                this.State = ConnectionState.Disconnected;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Opening)
            {
                this.State = ConnectionState.Connecting;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Closing)
            {
                this.State = ConnectionState.Disconnecting;
            }
        }

        /// <summary>
        /// Called when [frame handler frame received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FrameEventArgs"/> instance containing the event data.</param>
        protected virtual void OnFrameHandlerFrameReceived(object sender, FrameEventArgs e)
        {
            this.FireFrameHandlerFrameReceivedEvent(sender, e);
        }

        private void Clean()
        {
            if (this.BatchProcessManager != null)
            {
                this.BatchProcessManager.ClearBatchProcessQueue();
            }

            var frameHandler = this.FrameHandler as FrameHandler;
            if (frameHandler != null)
            {
                var lowerFrameHandler = this.FrameHandler.LowerLayeredFrameHandler;
                while (lowerFrameHandler is FrameHandler)
                {
                    (lowerFrameHandler as FrameHandler).ClearFrameExecutors();

                    lowerFrameHandler = lowerFrameHandler.LowerLayeredFrameHandler;
                    if (lowerFrameHandler is FrameHandler)
                    {
                        (lowerFrameHandler as FrameHandler).ClearFrameExecutors();
                    }
                }

                (this.FrameHandler as FrameHandler).ClearFrameExecutors();
            }
        }

        private DeviceFrameHandler GetDeviceFrameHandler(IFrameHandler frameHandler)
        {
            if (frameHandler != null)
            {
                var lowerFrameHandler = frameHandler;
                while (lowerFrameHandler.LowerLayeredFrameHandler != null)
                {
                    lowerFrameHandler = lowerFrameHandler.LowerLayeredFrameHandler;
                }

                return lowerFrameHandler as DeviceFrameHandler;
            }
            else
            {
                return null;
            }
        }

        private void FireConnectionStateChangedEvent()
        {
            this.EventQueue.Enqueue(this.ConnectionStateChangedInternal, this, new ConnectionStateEventArgs(this.State));
        }

        private void FireFrameHandlerErrorOccuredEvent(object sender, FrameErrorArgs e)
        {
            this.EventQueue.Enqueue(this.ErrorOccured, this, e);
        }

        private void FireFrameHandlerFrameReceivedEvent(object sender, FrameEventArgs e)
        {
            this.EventQueue.Enqueue(this.FrameReceived, this, e);
        }

        private void FireFrameHandlerFrameSentEvent(object sender, FrameEventArgs e)
        {
            this.EventQueue.Enqueue(this.FrameSent, this, e);
        }

        /// <summary>
        /// Called when the frame handler has raised an error event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FrameErrorArgs"/> instance containing the event data.</param>
        private void OnFrameHandlerErrorOccured(object sender, FrameErrorArgs e)
        {
            this.FireFrameHandlerErrorOccuredEvent(sender, e);
        }

        /// <summary>
        /// Called when frame handler has raised a frame sent event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FrameEventArgs"/> instance containing the event data.</param>
        private void OnFrameHandlerFrameSent(object sender, FrameEventArgs e)
        {
            this.FireFrameHandlerFrameSentEvent(sender, e);
        }

        private ConnectionState _State;

        private ConnectionMode _Mode;

        private string _DeviceFirmware;
    }
}
