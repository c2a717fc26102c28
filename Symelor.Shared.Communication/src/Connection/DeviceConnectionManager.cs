namespace Symelor.Shared.Communication.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Threading;
    using Symelor.Shared.Diagnostics;
    using Symelor.Shared.Drivers;
    using Symelor.Shared.Drivers.Serial;

    /// <summary>
    /// Defines a common manager for device connections.
    /// </summary>
    public abstract class DeviceConnectionManager<TC> : ISingleDeviceConnectionManager<TC>, IMultipleDeviceConnectionManager<TC> where TC : DeviceConnection
    {
        #region Public Events

        /// <summary>
        /// Event handling for connection state changed device connection.
        /// </summary>
        public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged
        {
            add
            {
                this.ConnectionStateChangedInternal -= value;

                this.ConnectionStateChangedInternal += value;

                if (this.DeviceConnections.Count > 0)
                {
                    this.DeviceConnections.ElementAt(0).Value.ConnectionStateChanged += value;
                }
            }

            remove
            {
                this.ConnectionStateChangedInternal -= value;

                if (this.DeviceConnections.Count > 0)
                {
                    this.DeviceConnections.ElementAt(0).Value.ConnectionStateChanged -= value;
                }
            }
        }

        #endregion Public Events

        /// <summary>
        /// Gets the device connection.
        /// Iif more than one device is connected it returns the first key/value pair
        /// in the dictionary which is based on insertion order.
        /// </summary>
        public KeyValuePair<IDevice, TC>? DeviceConnection
        {
            get
            {
                if (this.DeviceConnections.Count > 0)
                {
                    return new KeyValuePair<IDevice, TC>(this.DeviceConnections.ElementAt(0).Key, this.DeviceConnections.ElementAt(0).Value);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get
            {
                if (this.DeviceConnections.Count > 0)
                {
                    return this.DeviceConnections.ElementAt(0).Value.State;
                }

                return ConnectionState.Disconnected;
            }
        }

        /// <summary>
        /// Gets or sets the connection mode.
        /// </summary>
        public ConnectionMode ConnectionMode
        {
            get
            {
                if (this.DeviceConnections.Count > 0)
                {
                    return this.DeviceConnections.ElementAt(0).Value.Mode;
                }

                return ConnectionMode.AutoConnect;
            }

            set
            {
                if (this.DeviceConnections.Count > 0)
                {
                    if (this.DeviceConnections.ElementAt(0).Value.Mode != value)
                    {
                        this.DeviceConnections.ElementAt(0).Value.Mode = value;
                        this._ConnectionMode = value;

                        if (this.DeviceConnections.ElementAt(0).Value.Mode == ConnectionMode.AutoConnect)
                        {
                            if ((this.DeviceConnections.ElementAt(0).Value.State == ConnectionState.Disconnected) || (this.DeviceConnections.ElementAt(0).Value.State == ConnectionState.Disconnecting))
                            {
                                this.LoadConnection();

                                this.CheckDevices();
                            }
                        }
                        else if (value == ConnectionMode.ManualConnect)
                        {
                            lock (this.DeviceConnectionsLock)
                            {
                                foreach (var kvp in this.DeviceConnections)
                                {
                                    this.DeviceManager.StopAutoLookup();
                                    kvp.Value.Disconnect();
                                }
                            }
                        }
                    }
                }
                else
                {
                    this._ConnectionMode = value;
                }
            }
        }

        /// <summary>
        /// Gets the device_connection.
        /// Iif more than one device is connected it returns the first device_connection
        /// in the dictionary which is based on insertion order.
        /// </summary>
        public TC Connection
        {
            get
            {
                if (this.DeviceConnections.Count > 0)
                {
                    return this.DeviceConnections.ElementAt(0).Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the firmware version of the connected device.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                if (this.DeviceConnections.Count > 0)
                {
                    return this.GetFirmwareVersion(this.DeviceConnections.ElementAt(0).Key);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a dictionary of connected devices.
        /// </summary>
        /// <value>
        /// The device connections.
        /// </value>
        public Dictionary<IDevice, TC> DeviceConnections
        {
            get
            {
                return this._DeviceConnections;
            }
        }

        /// <summary>
        /// Gets the lookup period for auto look up.
        /// </summary>
        /// <value>
        /// The lookup period.
        /// </value>
        protected virtual uint LookupPeriod
        {
            get
            {
                return 250;
            }
        }

        protected virtual bool DoPollingForAutoLookup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the device manager.
        /// </summary>
        /// <value>
        /// The device manager.
        /// </value>
        private IDeviceManager DeviceManager
        {
            get
            {
                return this._DeviceManager;
            }

            set
            {
                this._DeviceManager = value;
            }
        }

        private string PortName
        {
            get
            {
                return this._PortName;
            }

            set
            {
                this._PortName = value;
            }
        }

        /// <summary>
        /// Connects this instance.
        /// Iif more than one device is connected it connects the first device
        /// in the dictionary which is based on insertion order.
        /// </summary>
        public void Connect()
        {
            // this method is also used to check if a device has been connected or disconnected
            if (this.DeviceConnections.Count > 0)
            {
                this.Connect(this.DeviceConnections.ElementAt(0).Key);
            }
        }

        public void Connect(TimeSpan timeout)
        {
            if (this.ConnectionMode == ConnectionMode.ManualConnect)
            {
                var startTime = DateTime.Now;
                var endTime = startTime.Add(timeout);

                while (this.DeviceConnections == null || this.DeviceConnections.Count == 0)
                {
                    if (startTime.Add(timeout) < DateTime.Now)
                    {
                        throw new TimeoutException();
                    }

                    Thread.Sleep(5);
                }

                if (this.DeviceConnections.Count > 0)
                {
                    this.Connect(this.DeviceConnections.ElementAt(0).Key, endTime.Subtract(startTime));
                }
            }
        }

        /// <summary>
        /// Connects the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        public void Connect(IDevice device)
        {
            if (this.ConnectionMode == ConnectionMode.ManualConnect)
            {
                this.LoadConnection();
                this.CheckDevices();

                if (this.DeviceConnections.ContainsKey(device))
                {
                    if (this.DeviceConnections[device] != null)
                    {
                        this.DeviceConnections[device].Connect();
                    }
                }
            }
        }

        /// <summary>
        /// Connects with a specified timeout.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        /// If timeout is reached throws TimeoutException
        /// </returns>
        public void Connect(IDevice device, TimeSpan timeout)
        {
            if (this.ConnectionMode == ConnectionMode.ManualConnect)
            {
                var startTime = DateTime.Now;

                this.Connect(device);
                TC deviceConnection = null;
                while (!(
                    this.DeviceConnections.ContainsKey(device)
                    && this.DeviceConnections.TryGetValue(device, out deviceConnection)
                    && this.DeviceConnections[device].State == ConnectionState.Connected))
                {
                    if (startTime.Add(timeout) < DateTime.Now)
                    {
                        throw new TimeoutException();
                    }

                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// Disconnects this instance.
        /// Iif more than one device is connected it disconects the first device
        /// in the dictionary which is based on insertion order.
        /// </summary>
        public void Disconnect()
        {
            if (this.DeviceConnections.Count > 0)
            {
                this.Disconnect(this.DeviceConnections.ElementAt(0).Key);
            }
        }

        /// <summary>
        /// Disconnects the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        public void Disconnect(IDevice device)
        {
            if (this.ConnectionMode == ConnectionMode.ManualConnect)
            {
                if (this.DeviceConnections[device] != null && this.DeviceConnections[device].Device != null)
                {
                    this.DeviceConnections[device].Disconnect();
                }
            }
        }

        /// <summary>
        /// Sets the connection channel.
        /// </summary>
        /// <param name="connectionChannel">The connection channel.</param>
        public void SetConnectionChannel(ConnectionChannel connectionChannel)
        {
            this.SetConnectionChannel(connectionChannel, null);
        }

        /// <summary>
        /// Sets the connection channel.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        public void SetConnectionChannel(string portName)
        {
            this.SetConnectionChannel(ConnectionChannel.Serial, portName);
        }

        /// <summary>
        /// Sets the connection channel.
        /// </summary>
        /// <param name="connectionChannel">The connection channel.</param>
        /// <param name="portName">Name of the port.</param>
        public void SetConnectionChannel(ConnectionChannel connectionChannel, string portName)
        {
            if (this.DeviceManager != null)
            {
                this.DeviceManager.DeviceAdded -= this.OnDeviceAdded;
                this.DeviceManager.DeviceRemoved -= this.OnDeviceRemoved;
            }

            this.DeviceManager = this.GetAppropriateDeviceManager(connectionChannel);

            if (connectionChannel == ConnectionChannel.Serial)
            {
                this.PortName = portName;
            }

            if (this.ConnectionMode == ConnectionMode.AutoConnect)
            {
                this.LoadConnection();
            }
        }

        #region IDispose

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.ConnectionMode = ConnectionMode.ManualConnect;

            lock (this.DeviceConnectionsLock)
            {
                foreach (var kvp in this.DeviceConnections)
                {
                    this.Disconnect(kvp.Key);
                }
            }

            if (this.DeviceManager != null)
            {
                this.DeviceManager.DeviceAdded -= this.OnDeviceAdded;
                this.DeviceManager.DeviceRemoved -= this.OnDeviceRemoved;
                this.DeviceManager.Dispose();
            }
        }

        #endregion IDispose

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>The firmware version.</returns>
        public string GetFirmwareVersion(IDevice device)
        {
            if (this.DeviceConnections[device] != null)
            {
                return this.DeviceConnections[device].DeviceFirmware;
            }

            return null;
        }

        /// <summary>
        /// Gets the appropriate device manager.
        /// </summary>
        /// <param name="connectionChannel">The connection channel.</param>
        protected abstract IDeviceManager GetAppropriateDeviceManager(ConnectionChannel connectionChannel);

        /// <summary>
        /// Initializes the device connection manager.
        /// </summary>
        /// <param name="connectionChannel">The connection channel.</param>
        protected void InitializeDeviceConnectionManager(ConnectionChannel connectionChannel)
        {
            this.SetConnectionChannel(connectionChannel);
        }

        /// <summary>
        /// Checks the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        protected virtual void CheckDevice(IDevice device)
        {
        }

        /// <summary>
        /// 'Loads the connection', with the specified connection channel.
        /// </summary>
        private void LoadConnection()
        {
            this.DeviceManager.DeviceAdded -= this.OnDeviceAdded;
            this.DeviceManager.DeviceAdded += this.OnDeviceAdded;

            this.DeviceManager.DeviceRemoved -= this.OnDeviceRemoved;
            this.DeviceManager.DeviceRemoved += this.OnDeviceRemoved;

            // Do a hard lookup on start up
            this.DeviceManager.Lookup();

            if (!this.DeviceManager.IsAutoLookupRunning)
            {
                this.DeviceManager.StartAutoLookup(this.LookupPeriod, this.DoPollingForAutoLookup);
            }
        }

        /// <summary>
        /// Called when a device has been removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceEventArgs"/> instance containing the device.</param>
        private void OnDeviceRemoved(object sender, DeviceEventArgs e)
        {
            this.CheckDevices(null, e.Device);
        }

        /// <summary>
        /// Called when a device has been added.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceEventArgs"/> instance containing the device.</param>
        private void OnDeviceAdded(object sender, DeviceEventArgs e)
        {
            this.CheckDevices(e.Device);
        }

        /// <summary>
        /// Checks the devices and adds and removes them to the internal server array.
        /// </summary>
        /// <param name="addedDevice">The added device.</param>
        /// <param name="removedDevice">The removed device.</param>
        private void CheckDevices(IDevice addedDevice = null, IDevice removedDevice = null)
        {
            lock (this._InstanceLock)
            {
                IEnumerable<IDevice> devicesToCheck = null;
                if (addedDevice == null && removedDevice == null)
                {
                    if (this.DeviceManager is FtdiSerialDeviceManager && !string.IsNullOrEmpty(this.PortName))
                    {
                        devicesToCheck = this.DeviceManager.DeviceList.Where(n => (n is FtdiSerialDevice) && ((n as FtdiSerialDevice).PortName.Equals(this.PortName)));
                    }
                    else if (this.DeviceManager is SerialDeviceManager && !string.IsNullOrEmpty(this.PortName))
                    {
                        devicesToCheck = this.DeviceManager.DeviceList.Where(n => (n is SerialDevice) && ((n as SerialDevice).PortName.Equals(this.PortName)));
                    }
                    else if (this.DeviceManager.DeviceList.Count >= 1)
                    {
                        devicesToCheck = this.DeviceManager.DeviceList;
                    }
                    else if (this.DeviceManager.DeviceList.Count == 0)
                    {
                        devicesToCheck = null;
                    }
                }

                if (addedDevice != null)
                {
                    devicesToCheck = new List<IDevice> { addedDevice };
                }

                if ((removedDevice != null) && this.DeviceConnections.ContainsKey(removedDevice)
                    && (this.DeviceConnections[removedDevice] != null))
                {
                    this.DeviceConnections[removedDevice].Dispose();
                    lock (this.DeviceConnectionsLock)
                    {
                        this.DeviceConnections.Remove(removedDevice);
                    }
                }

                if (devicesToCheck != null)
                {
                    foreach (var device in devicesToCheck)
                    {
                        var connectionMode = this._ConnectionMode;

                        if (this.DeviceConnections.ContainsKey(device))
                        {
                            if (this.DeviceConnections[device] != null)
                            {
                                connectionMode = this.DeviceConnections[device].Mode;
                                this.DeviceConnections[device].Dispose();
                                lock (this.DeviceConnectionsLock)
                                {
                                    this.DeviceConnections.Remove(device);
                                }
                            }
                        }
                        else
                        {
                            lock (this.DeviceConnectionsLock)
                            {
                                this.DeviceConnections.Add(device, null);
                            }
                        }

                        lock (this.DeviceConnectionsLock)
                        {
                            this.DeviceConnections[device] = Activator.CreateInstance(typeof(TC), device) as TC;
                            this.DeviceConnections[device].Mode = connectionMode;
                        }

                        try
                        {
                            var deviceConnections = new Dictionary<IDevice, TC>();
                            deviceConnections.Add(device, this.DeviceConnections[device]);

                            lock (this.DeviceConnectionsLock)
                            {
                                foreach (var deviceConnection in this.DeviceConnections)
                                {
                                    if (!deviceConnections.ContainsKey(deviceConnection.Key))
                                    {
                                        deviceConnections.Add(deviceConnection.Key, deviceConnection.Value);
                                    }
                                }

                                this._DeviceConnections = deviceConnections;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (Logger.IsOn)
                            {
                                Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                            }
                        }

                        if (this.ConnectionStateChangedInternal != null)
                        {
                            this.DeviceConnections[device].ConnectionStateChanged += this.ConnectionStateChangedInternal;
                        }

                        this.CheckDevice(device);

                        if (this.DeviceConnections[device].Mode == ConnectionMode.AutoConnect)
                        {
                            this.DeviceConnections[device].Connect();
                        }
                    }
                }
            }
        }

        // Used to prevent scrubbing of the Device_Connections
        private object _InstanceLock = new object();

        private Dictionary<IDevice, TC> _DeviceConnections = new Dictionary<IDevice, TC>();

        private IDeviceManager _DeviceManager;

        private string _PortName;

        private ConnectionMode _ConnectionMode;

        /// <summary>
        /// Internal event to save ConnectionStateChange event handlers.
        /// </summary>
        private event EventHandler<ConnectionStateEventArgs> ConnectionStateChangedInternal;

        private object DeviceConnectionsLock = new object();
    }

    [DataContract]
    [Serializable]
    public class ConnectionStateEventArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the state of the connection.
        /// </summary>
        [DataMember]
        public ConnectionState ConnectionState { get; set; }

        [DataMember]
        public DisconnectedResult DisconnectedResult { get; set; }

        [DataMember]
        public string DisconnectedMessage { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public ConnectionStateEventArgs(ConnectionState connectionState)
        {
            this.ConnectionState = connectionState;
            this.DisconnectedResult = DisconnectedResult.Unspecified;
        }

        public ConnectionStateEventArgs(ConnectionState connectionState, DisconnectedResult disconnectedResult)
        {
            this.ConnectionState = connectionState;
            this.DisconnectedResult = disconnectedResult;
        }

        #endregion Public Constructors
    }
}
