using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Serial;
using Symelor.Shared.Drivers.Usb.Ftdi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Driver;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Device
{
    /// <summary>
    /// Manager of the programmer device (PD1460).
    /// </summary>
    public class Pd1460DeviceManager : IDisposable
    {
        /// <summary>
        /// Is raised when the connection state has been changed.
        /// </summary>
        public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;

        #region Private

        /// <summary>
        /// Created on first access through Instance. Its constructor subscribes to
        /// CommunicationManager, so creating it starts tracking connection state.
        /// </summary>
        private static Pd1460DeviceManager _Instance = null;

        private IDevice ConnectingDevice { get; set; }

        /// <summary>
        /// This is static but set only in the instance constructor. The static AvailableUsbDevices
        /// therefore creates Instance first.
        /// </summary>
        private static FtdiDeviceManager FtdiDeviceManager { get; set; }

        #endregion

        #region Public functions

        #region Static

        #region Properties

        /// <summary>
        /// Returns an array of all available <see cref="FtdiSerialDevice"/>'s.
        /// </summary>
        public static List<FtdiSerialDevice> AvailableSerialPorts
        {
            get
            {
                return FtdiSerialDevice.GetAvailableDevices(ProgrammerDriver.SerialSettings);
            }
        }

        /// <summary>
        /// This does only return FTDI Usb devices.
        /// </summary>
        public static ReadOnlyCollection<IDevice> AvailableUsbDevices
        {
            get
            {
                Pd1460DeviceManager instance = Instance;
                return FtdiDeviceManager.Lookup();
            }
        }

        #endregion

        #endregion

        #region Properties

        public static Pd1460DeviceManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Pd1460DeviceManager();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to connect to a plugged (and found) programmer automatically.
        /// </summary>
        public bool AutoConnect
        {
            get
            {
                return FtdiDeviceManager.IsAutoLookupRunning;
            }
            set
            {
                if (value)
                {
                    // Connects at once only if exactly one device was already known and a fresh
                    // lookup still finds just that one. For example, 1 before and 1 after, while
                    // not connected, connects now.
                    int oldDeviceCount = FtdiDeviceManager.DeviceList.Count;
                    ReadOnlyCollection<IDevice> currentDeviceCount = FtdiDeviceManager.Lookup();

                    if (currentDeviceCount.Count == 1 && oldDeviceCount == currentDeviceCount.Count && !IsProgrammerConnected)
                    {
                        // Already only one device plugged in.
                        Connect(currentDeviceCount[0]);
                    }

                    // Start looking for new connected devices.
                    FtdiDeviceManager.StartAutoLookup(1000, true);
                }
                else
                {
                    FtdiDeviceManager.StopAutoLookup();
                }
            }
        }

        public bool IsProgrammerConnected
        {
            get
            {
                // This becomes true only when the connection state event reports Connected, not
                // when Connect is called.
                return ConnectedDevice != null;
            }
        }

        /// <summary>
        /// Returns the connected device. If no device is connected it returns null.
        /// </summary>
        public IDevice ConnectedDevice { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Vendor id and product id of the device.
        /// </summary>
        public static readonly VidPidPair VendorProductId = new VidPidPair(0x0403, 0xD7FC);

        private Pd1460DeviceManager()
        {
            ConnectedDevice = null;

            FtdiDeviceManager = new FtdiDeviceManager(VendorProductId, ProgrammerDriver.FtdiSettings);
            FtdiDeviceManager.DeviceAdded += OnFtdiDeviceAdded;

            CommunicationManager.Instance.ConnectionStateChanged += OnConnectionStateChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Is called when the connection state has been changed.
        /// </summary>
        /// <param name="sender">Object that has raised the event.</param>
        /// <param name="args">Specific event arguments.</param>
        private void OnConnectionStateChanged(object sender, ConnectionStateEventArgs args)
        {
            // Any state other than Connected clears the device.
            if (args.ConnectionState == ConnectionState.Connected)
            {
                ConnectedDevice = ConnectingDevice;
            }
            else
            {
                ConnectedDevice = null;
            }

            try
            {
                // During a firmware update, ConnectedDevice is still kept current, but subscribers
                // are not notified. Subscriber exceptions are logged and swallowed so they do not
                // reach CommunicationManager.
                if (!CommunicationManager.Instance.IsInFirmwareUpdateProcess && ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(sender, args);
                }
            }
            catch (Exception exception)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), exception);
            }
        }

        /// <summary>
        /// Is called when a new <see cref="IDevice"/> has been found.
        /// </summary>
        /// <param name="sender">Object that has raised the event.</param>
        /// <param name="e">Specific event arguments.</param>
        private void OnFtdiDeviceAdded(object sender, DeviceEventArgs e)
        {
            ReadOnlyCollection<IDevice> currentDeviceList = FtdiDeviceManager.DeviceList;
            // Auto-connects only with exactly one plugged device that is not yet open. With two or
            // more, the caller must choose and call Connect.
            if (currentDeviceList.Count == 1)
            {
                IDevice device = currentDeviceList[0];
                if (!device.IsOpen)
                {
                    Connect(device);
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Connects to the programmer via usb.
        /// </summary>
        public void Connect(IDevice device)
        {
            if (IsProgrammerConnected)
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Information, "Connect -> Already connected.");
                // Throws instead of replacing the current connection, so Disconnect must come
                // first.
                throw new Exception("A device is already connected.");
            }

            // Must be set before CommunicationManager.Connect. A Connected event raised during
            // that call copies this value into ConnectedDevice.
            ConnectingDevice = device;
            CommunicationManager.Instance.Connect(device);
        }

        /// <summary>
        /// Disconnects from the programmer.
        /// </summary>
        public void Disconnect()
        {
            CommunicationManager.Instance.Disconnect();
        }

        /// <summary>
        /// Releases all resources used by the current <see cref="Pd1460DeviceManager"/>.
        /// </summary>
        public void Dispose()
        {
            // Auto lookup is stopped first. Otherwise a device found during teardown could start a
            // new connection.
            AutoConnect = false;
            // Disconnect the connected device.
            Disconnect();

            if (FtdiDeviceManager != null)
            {
                // The handler is removed before disposal, so a late DeviceAdded cannot call
                // Connect.
                FtdiDeviceManager.DeviceAdded -= OnFtdiDeviceAdded;
                FtdiDeviceManager.Dispose();
            }
        }

        /// <summary>
        /// Returns the <see cref="IDevice"/>'s that have been found by the last <see cref="FtdiDeviceManager.Lookup()"/>.
        /// </summary>
        public ReadOnlyCollection<IDevice> GetPluggedInDevices()
        {
            if (FtdiDeviceManager != null)
            {
                return FtdiDeviceManager.DeviceList;
            }
            return null;
        }
        
        #endregion

        #endregion
    }
}
