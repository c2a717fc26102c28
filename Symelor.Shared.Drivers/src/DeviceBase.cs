/*
 * Wraps one IDriver as an IDevice. The constructor subscribes to the driver's data, error and
 * state events and raises each again with this device as sender, so subscribers see the device
 * rather than the driver. Open, Close and SendData forward to the driver under two device-level
 * locks. When no open driver exists, SendData raises a DriverClosed error instead of sending.
 * Dispose closes the driver, unsubscribes from it, disposes it and drops it, after which the state
 * reads as Closed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers
{
    public abstract class DeviceBase : IDevice
    {
        #region Fields

        /// <summary>
        /// Set once Dispose(bool) has run, so repeated Dispose calls do nothing further.
        /// </summary>
        private bool _disposed;

        #endregion

        #region Event handling

        public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
        public event EventHandler<ErrorEventArgs> ErrorOccured;
        public event EventHandler<DeviceDriverStateEventArgs> DeviceDriverStateChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Null when the device was built without a driver, and again after Dispose; every member
        /// below that uses it checks for null first.
        /// </summary>
        public IDriver Driver { get; protected set; }
        /// <summary>
        /// With no driver the device reports Closed rather than throwing.
        /// </summary>
        public DeviceDriverState DeviceDriverState
        {
            get
            {
                return Driver != null ? Driver.DeviceDriverState : DeviceDriverState.Closed;
            }
        }
        public abstract string Name { get; }

        #endregion

        #region Lock

        /// <summary>
        /// Open and Close both take _sendingLock and then _receivingLock, in that order, so the two
        /// cannot deadlock each other. SendData takes only _sendingLock, so it waits while an open
        /// or close is in progress.
        /// </summary>
        private readonly object _sendingLock = new object();
        private readonly object _receivingLock = new object();

        #endregion

        #region Constructor(s)

        /// <summary>
        /// A null driver is accepted: no events are wired, Open returns false and SendData raises
        /// DriverClosed.
        /// </summary>
        protected DeviceBase(IDriver driver)
        {
            if (driver != null)
            {
                Driver = driver;
                Driver.DataReceived += OnDataReceived;
                Driver.ErrorOccured += OnErrorOccured;
                Driver.DeviceDriverStateChanged += OnDriverStateChanged;
            }
        }

        #endregion

        #region Equals logic

        /// <summary>
        /// Delegates to the static object.Equals. That returns true for two nulls or for the same
        /// reference, false if only one side is null, and otherwise calls the virtual
        /// Equals(object) on the left operand.
        /// </summary>
        public static bool operator ==(DeviceBase left, DeviceBase right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(DeviceBase left, DeviceBase right)
        {
            return !Equals(left, right);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // DeviceBase is abstract, so no instance's runtime type equals typeof(DeviceBase). As
            // written here this test yields false, and only the same reference compares equal
            // unless a derived type overrides this method.
            return obj.GetType() == typeof(DeviceBase) && Equals((DeviceBase)obj);
        }
        /// <summary>
        /// Returns true for every non-null argument, with no type or field comparison.
        /// </summary>
        public bool Equals(DeviceBase other)
        {
            return !ReferenceEquals(other, null);
        }
        /// <summary>
        /// A constant hash keeps equal objects hashing alike whatever a derived Equals compares, so
        /// every device falls into the same bucket of a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
        /// <summary>
        /// Null and same-reference cases are settled here. Everything else goes to the virtual
        /// Equals(object), so a derived override decides.
        /// </summary>
        public bool Equals(IDevice other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals((object) other);
        }

        #endregion

        #region Open/Close

        public bool IsOpen
        {
            get
            {
                return Driver != null && Driver.IsOpen;
            }
        }
        /// <summary>
        /// Both device locks are held while the driver opens, so a concurrent SendData or Close on
        /// this device waits for the result.
        /// </summary>
        public bool Open()
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Open (DeviceBase) -> Before locks.");

            lock (_sendingLock)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Open (DeviceBase) -> After sending lock.");

                lock (_receivingLock)
                {
                    if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Open (DeviceBase) -> After receiving lock.");
                    return Driver != null && Driver.Open();
                }
            }
        }
        public void Close()
        {
            lock (_sendingLock)
            {
                lock (_receivingLock)
                {
                    if (Driver != null)
                    {
                        Driver.Close();
                    }
                    // Raised even without a driver. When a driver exists, its own transitions are
                    // already forwarded through OnDriverStateChanged, so subscribers may see the
                    // final state reported again here.
                    FireConnectionStateChangedEvent();
                }
            }
        }

        #endregion

        #region Send

        /// <summary>
        /// The open check and the send happen under the sending lock, so Close, which needs the
        /// same lock, cannot run between them.
        /// </summary>
        public void SendData(List<byte> data)
        {
            lock (_sendingLock)
            {
                if (Driver != null && Driver.IsOpen)
                {
                    Driver.SendData(data);
                }
                else
                {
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
        /// Order matters. Close runs while the handlers are still attached, so its state change is
        /// still forwarded. Only then are the handlers removed, so the disposed driver can no
        /// longer raise events through this device. Driver is nulled last so later calls see no
        /// driver.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (!_disposed)
            {
                if (dispose)  // Move this call at the beginning of the derived classes implementation to avoid ObjectDisposedException in the derived classes.
                {
                    // The driver will be closed.
                    Close();

                    if (Driver != null)
                    {
                        Driver.DataReceived -= OnDataReceived;
                        Driver.ErrorOccured -= OnErrorOccured;
                        Driver.DeviceDriverStateChanged -= OnDriverStateChanged;
                        Driver.Dispose();
                        Driver = null;
                    }
                }

                _disposed = true;
            }
        }

        #endregion

        #region Events related support methods

        /// <summary>
        /// Protected so derived devices can report errors to the same subscribers that receive
        /// forwarded driver errors.
        /// </summary>
        protected void FireErrorOccuredEvent(ErrorType errorType)
        {
            ErrorOccured?.Invoke(this, new ErrorEventArgs(errorType));
        }

        #endregion

        #region Driver event subscription handlers

        /// <summary>
        /// The forwarded event carries the state read back from Driver when it is raised, not the
        /// value in e.
        /// </summary>
        private void OnDriverStateChanged(object sender, DeviceDriverStateEventArgs e)
        {
            FireConnectionStateChangedEvent();
        }
        private void OnErrorOccured(object sender, ErrorEventArgs e)
        {
            FireErrorOccuredEvent(e.Error);
        }
        /// <summary>
        /// Passes the driver's byte list on as is, so subscribers of the driver and of the device
        /// share the same list instance.
        /// </summary>
        private void OnDataReceived(object sender, DeviceDataReceivedEventArgs e)
        {
            FireDataReceivedEvent(e.Data);
        }

        #endregion

        #region Events firing

        private void FireDataReceivedEvent(List<byte> data)
        {
            DataReceived?.Invoke(this, new DeviceDataReceivedEventArgs(data));
        }
        private void FireConnectionStateChangedEvent()
        {
            DeviceDriverStateChanged?.Invoke(this, new DeviceDriverStateEventArgs(DeviceDriverState));
        }

        #endregion
    }
}
