/*
 * Provides the shared lifecycle of a byte-stream driver. Derived classes supply OpenInternal,
 * CloseInternal, SendDataInternal and ReadBuffer, and this class handles state, locking and events
 * around them. Open moves the state through Opening to Open and starts a background receive thread
 * that drains ReadBuffer and raises DataReceived. Close moves through Closing to Closed and waits
 * briefly for that thread. Each actual state change raises DeviceDriverStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers
{
    public abstract class DriverBase : IDriver
    {
        #region Lock

        /// <summary>
        /// Both Open and Close take these in sending-then-receiving order. The receive loop holds
        /// only the receiving lock while it drains the buffer.
        /// </summary>
        private readonly object _sendingLock = new object();
        private readonly object _receivingLock = new object();

        #endregion

        #region Fields

        private bool _disposed;
        private Thread _receivingThread;
        /// <summary>
        /// Starts as Closed. Only the DeviceDriverState setter changes it, so every change goes
        /// through its event.
        /// </summary>
        private DeviceDriverState _driverState = DeviceDriverState.Closed;

        #endregion

        #region Event handling

        #region IDriver related events

        public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
        public event EventHandler<ErrorEventArgs> ErrorOccured;
        public event EventHandler<DeviceDriverStateEventArgs> DeviceDriverStateChanged;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Only the Open state counts: Opening and Closing read as not open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return DeviceDriverState == DeviceDriverState.Open;
            }
        }
        /// <summary>
        /// The setter ignores repeated values, so assigning Closed when the state is already Closed
        /// raises nothing.
        /// </summary>
        public DeviceDriverState DeviceDriverState
        {
            get
            {
                return _driverState;
            }
            protected set
            {
                if (!_driverState.Equals(value))
                {
                    _driverState = value;
                    FireConnectionStateChangedEvent();
                }
            }
        }
        /// <summary>
        /// Set by Dispose so the receive loop exits even if the state were still Open.
        /// </summary>
        private bool Disposing { get; set; }
        public string SerialNumber { get; set; }

        #endregion

        #region Constructor(s)

        protected DriverBase()
        {
        }

        #endregion

        #region Open/Close methods

        protected abstract bool OpenInternal();
        /// <summary>
        /// Calling Open when already open returns true without raising any event.
        /// </summary>
        public bool Open()
        {
            lock (_sendingLock)
            {
                lock (_receivingLock)
                {
                    if (IsOpen)
                    {
                        return true;
                    }
                    DeviceDriverState = DeviceDriverState.Opening;
                    // OpenInternal runs under both locks, so no send or receive step overlaps it.
                    if (OpenInternal())
                    {
                        DeviceDriverState = DeviceDriverState.Open;
                        // Only one receive thread is started; Close, or the receive loop when the
                        // port is lost, clears it so a later Open can start a new one.
                        if (_receivingThread == null)
                        {
                            _receivingThread = new Thread(Receiving) { IsBackground = true, Name = "Driver Receiving thread", Priority = ThreadPriority.AboveNormal };
                            _receivingThread.Start();
                        }
                        return true;
                    }
                }
            }
            // Reached only when OpenInternal returned false, after both locks are released.
            // Opening then becomes Closed, raising a second state event.
            DeviceDriverState = DeviceDriverState.Closed;
            return false;
        }
        protected abstract void CloseInternal();
        /// <summary>
        /// The state becomes Closing before CloseInternal and the join, so IsOpen is false and the
        /// receive loop ends at its next check. The join waits at most 200 ms, and the thread
        /// reference is cleared either way.
        /// </summary>
        public void Close()
        {
            lock (_sendingLock)
            {
                lock (_receivingLock)
                {
                    DeviceDriverState = DeviceDriverState.Closing;
                    CloseInternal();
                    if (_receivingThread != null)
                    {
                        if (_receivingThread.IsAlive)
                        {
                            _receivingThread.Join(200);
                        }
                        _receivingThread = null;
                    }
                    DeviceDriverState = DeviceDriverState.Closed;
                }
            }
        }

        #endregion

        #region Send

        protected abstract void SendDataInternal(List<byte> data);
        /// <summary>
        /// The open check and SendDataInternal run under the sending lock, so Close cannot take
        /// effect between them. A closed driver raises DriverClosed instead of throwing.
        /// </summary>
        public void SendData(List<byte> data)
        {
            lock (_sendingLock)
            {
                if (IsOpen)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, string.Format("Data sent: {0}", data.ToArray().ToHexStringDebugBigEndian()));
                    SendDataInternal(data);
                }
                else
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Driver closed!");
                    FireErrorOccuredEvent(ErrorType.DriverClosed);
                }
            }
        }

        #endregion

        #region IDisposable implementation

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposing is set first so the receive loop stops. Subscribers are removed before Close,
        /// so its Closing and Closed transitions are raised to nobody.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (!_disposed)
            {
                if (dispose)  // Move this call at the beginning of the derived classes implementation to avoid ObjectDisposedException in the derived classes.
                {
                    Disposing = true;
                    DeviceDriverStateChanged = null;    // Important!!!
                    Close();
                }
                _disposed = true;
            }
        }

        #endregion

        #region Data receiving handling (native type implementation)

        protected abstract List<byte> ReadBuffer();
        /// <summary>
        /// The outer loop sleeps 1 ms between drains so Open and Close can obtain _receivingLock.
        /// The inner loop reads until ReadBuffer returns an empty list. Exceptions are logged, and
        /// the loop continues while the driver is still open.
        /// </summary>
        private void Receiving()
        {
            while (!Disposing && IsOpen)
            {
                try
                {
                    lock (_receivingLock)
                    {
                        if (IsOpen)
                        {
                            while (IsOpen && !Disposing)
                            {
                                var data = ReadBuffer();
                                // A null buffer is treated as a lost port: the state becomes
                                // Closed, raising the state event from this thread, and the thread
                                // ends. The reference is cleared only when it still refers to this
                                // thread, so a newer receive thread's reference is left alone.
                                if (data == null)
                                {
                                    if (_receivingThread == Thread.CurrentThread) _receivingThread = null;
                                    DeviceDriverState = DeviceDriverState.Closed;
                                    return;
                                }
                                // An empty list ends this drain and releases the lock until the
                                // next pass.
                                if (data.Count == 0) break;
                                FireDataReceivedEvent(data);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), e);
                }
                Thread.Sleep(1);
            }
        }

        #endregion

        #region Events firing

        /// <summary>
        /// When raised from Receiving, handlers run on the receive thread while it holds
        /// _receivingLock, so Open and Close from other threads wait until the handlers return.
        /// With logging on, the list is logged as hex, so data must not be null.
        /// </summary>
        protected void FireDataReceivedEvent(List<byte> data)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, string.Format("Data received: {0}", data.ToArray().ToHexStringDebugBigEndian()));
            if (DataReceived != null)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Notify subscribers (DataReceived).");
                DataReceived?.Invoke(this, new DeviceDataReceivedEventArgs(data));
            }
        }
        protected void FireErrorOccuredEvent(ErrorType errorType)
        {
            ErrorOccured?.Invoke(this, new ErrorEventArgs(errorType));
        }
        /// <summary>
        /// Reads the state at raise time, so the event reports the current value.
        /// </summary>
        protected void FireConnectionStateChangedEvent()
        {
            DeviceDriverStateChanged?.Invoke(this, new DeviceDriverStateEventArgs(DeviceDriverState));
        }

        #endregion
    }
}
