/*
 * Keeps one shared manager for BelreTix reader connections, which runs in one of two modes chosen
 * by the static IsInAlternativeMode flag before Instance is first read. In normal mode the base
 * DeviceConnectionManager is set up for USB and keeps the device connections. In alternative mode
 * the caller picks a device from AvailableUsbDevices or a COM port name, and the manager holds a
 * single ReaderConnection itself. State changes of that connection pass through
 * OnConnectionChanged, which refreshes controller notifications and re-raises ConnectionChanged.
 * Password-protection handlers are stored in a private event so they can be attached to
 * connections that appear later.
 */
using Symelor.Garlenor.BelreTix.Controller;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Serial;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Symelor.Shared.Drivers.Virtual;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Symelor.Garlenor.BelreTix.Connection
{
    public class BelreTixConnectionManager : DeviceConnectionManager<BelreTixConnection>
    {
        // Interval for device lookup
        private const uint _LookupPeriod = 1000;

        /// <summary>
        /// Lock object
        /// </summary>
        private static object _InstanceLock = new object();

        /// <summary>
        /// Single instance of the connection manager
        /// </summary>
        private static BelreTixConnectionManager _Instance;

        /// <summary>
        /// Line format for the FTDI USB path is 38400 baud, 8 data bits, no parity and one stop
        /// bit, with read timeout 200 and write timeout 1000. It is used by the normal-mode USB
        /// device manager and by the alternative-mode FtdiDeviceManager.
        /// </summary>
        private static readonly FtdiSettings _BelreTixFtdiSettings = new FtdiSettings
        {
            Baudrate = 38400,
            Parity = System.IO.Ports.Parity.None,
            DataBits = 8,
            StopBits = System.IO.Ports.StopBits.One,
            ReadTimeOut = 200,
            WriteTimeOut = 1000
        };

        /// <summary>
        /// Same line format for the COM and virtual COM managers and for ConnectComAlternative. No
        /// timeouts are set here, so SerialSettings keeps its own values for them.
        /// </summary>
        private static readonly SerialSettings _BelreTixSerialSettings = new SerialSettings
        {
            BaudRate = 38400,
            Parity = System.IO.Ports.Parity.None,
            DataBits = 8,
            StopBits = System.IO.Ports.StopBits.One
        };

        /// <summary>
        /// Only this pair goes into VidPidPairs and into the alternative-mode FtdiDeviceManager.
        /// </summary>
        private static readonly VidPidPair _VidPidPairFor9107 = new VidPidPair(0x18D9, 0x1A0); //6361, 416

        private static readonly VidPidPair _VidPidPairFor9108LEA = new VidPidPair(0x18D9, 0x1A0); //6361, 416

        /// <summary>
        /// Static, so it can be set before the singleton exists. It is read only in the constructor
        /// in normal mode, so a later change does not alter the ConnectionMode of an instance
        /// already created.
        /// </summary>
        private static ConnectionMode _DefaultConnectionMode = ConnectionMode.AutoConnect;

        public static ConnectionMode DefaultConnectionMode
        {
            get => _DefaultConnectionMode;
            set => _DefaultConnectionMode = value;
        }

        /// <summary>
        /// Instance of the ConnectionManager
        /// </summary>
        public static BelreTixConnectionManager Instance
        {
            get
            {
                // The lock makes concurrent first callers share one instance. The constructor
                // reads IsInAlternativeMode and DefaultConnectionMode, so both must be set before
                // the first access to take effect.
                lock (_InstanceLock)
                {
                    // If a instance of the connection manager doesn't exist, create new.
                    // With the DefaultConnectionMode 
                    if (_Instance == null)
                    {
                        _Instance = new BelreTixConnectionManager();
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        ///  Interval for device lookup
        /// </summary>
        protected override uint LookupPeriod => _LookupPeriod;

        protected override bool DoPollingForAutoLookup => true;

        /// <summary>
        /// Event that signals the time when the connection state changes.
        /// </summary>
        public event EventHandler<ConnectionStateEventArgs> ConnectionChanged;

        public event EventHandler<Symelor.Shared.Common.EventArgs<UnlockState>> PasswordProtectionStateEstablished
        {
            // Removing before adding keeps a repeated subscription from being registered twice on
            // the internal event. Only the first entry of DeviceConnections gets the handler at
            // once; connections passed to CheckDevice later receive it from the internal event.
            add
            {
                PasswordProtectionStateEstablishedInternal -= value;
                PasswordProtectionStateEstablishedInternal += value;
                if (DeviceConnections.Count > 0)
                {
                    var connection = DeviceConnections.ElementAt(0).Value;
                    if (connection != null)
                    {
                        connection.PasswordProtectionStateEstablished += value;
                    }
                }
            }

            remove
            {
                // Mirrors add: the handler is taken from the internal event and from the first
                // connection only.
                PasswordProtectionStateEstablishedInternal -= value;
                if (DeviceConnections.Count > 0)
                {
                    var connection = DeviceConnections.ElementAt(0).Value;
                    if (connection != null)
                    {
                        connection.PasswordProtectionStateEstablished -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Holds all subscribers so CheckDevice can attach them to connections that show up after
        /// subscription.
        /// </summary>
        private event EventHandler<Symelor.Shared.Common.EventArgs<UnlockState>> PasswordProtectionStateEstablishedInternal;

        /// <summary>
        /// Returns the list of VidPidPairs used by the ConnectionManager.
        /// </summary>
        private static List<VidPidPair> VidPidPairs
        {
            get
            {
                // Create a connection list from the VidPidPair and return it.
                List<VidPidPair> connections = new List<VidPidPair>() {
                    VidPidPairFor9107
                };
                return connections;
            }
        }

        /// <summary>
        /// Used only in alternative mode. Each Connect*Alternative call replaces it with a new
        /// connection.
        /// </summary>
        public BelreTixConnection ReaderConnection { get; set; }

        /// <summary>
        /// ConnectionState of the currently connected device
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // In alternative mode the base Connection is ignored. Only a ReaderConnection in
                // state Connected counts, so Connecting or Disconnecting reads as false.
                if (IsInAlternativeMode)
                {
                    var connection = ReaderConnection;
                    return connection != null && connection.State == ConnectionState.Connected;
                }
                var connectedConnection = Connection;
                if (connectedConnection != null &&
                    connectedConnection.State == ConnectionState.Connected)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Private constructor used by the singleton behaviour of this class.
        /// </summary>
        private BelreTixConnectionManager() : base()
        {
            if (!IsInAlternativeMode)
            {
                // Normal mode sets the connection mode and starts the base manager on the USB
                // channel.
                this.ConnectionMode = DefaultConnectionMode;
                this.InitializeDeviceConnectionManager(ConnectionChannel.Usb);
            }
            else
            {
                // In alternative mode this FtdiDeviceManager serves only AvailableUsbDevices; in
                // normal mode it is never assigned, so AvailableUsbDevices returns an empty list there.
                this.FtdiDeviceManager = new FtdiDeviceManager(VidPidPairFor9107, BelreTixFtdiSettings);
            }
        }

        private static FtdiSettings BelreTixFtdiSettings => _BelreTixFtdiSettings;

        private static SerialSettings BelreTixSerialSettings => _BelreTixSerialSettings;

        private static VidPidPair VidPidPairFor9107 => _VidPidPairFor9107;

        private static VidPidPair VidPidPairFor9108LEA => _VidPidPairFor9108LEA;

        private FtdiDeviceManager FtdiDeviceManager { get; set; }

        /// <summary>
        /// Returns the lookup result when FtdiDeviceManager is set, otherwise an empty read-only
        /// collection.
        /// </summary>
        public ReadOnlyCollection<IDevice> AvailableUsbDevices => FtdiDeviceManager?.Lookup() ?? new ReadOnlyCollection<IDevice>(new List<IDevice>());

        /// <summary>
        /// The constructor branches on this flag once, while IsConnected and CreateJob read it on
        /// every call.
        /// </summary>
        public static bool IsInAlternativeMode { get; set; } = false;

        public void ConnectUsbAlternative(IDevice device)
        {
            this.ReaderConnection = new BelreTixConnection(device);
            // The handler is subscribed before Connect so that state changes raised while
            // connecting reach OnConnectionChanged.
            this.ReaderConnection.ConnectionStateChanged += OnConnectionChanged;
            this.ReaderConnection.Connect();
        }

        public void ConnectComAlternative(string comPortName)
        {
            // The port name is wrapped in a SerialDriver with the serial settings and then in a
            // SerialDevice, and the same subscribe-then-connect order follows.
            this.ReaderConnection = new BelreTixConnection(new SerialDevice(new SerialDriver(comPortName, BelreTixSerialSettings)));
            this.ReaderConnection.ConnectionStateChanged += OnConnectionChanged;
            this.ReaderConnection.Connect();
        }

        public void DisconnectAlternative()
        {
            // Acts on the connection made by the last Connect*Alternative call. Any state change
            // it raises arrives through the handler subscribed there.
            ReaderConnection.Disconnect();
        }

        /// <summary>
        /// Creates and returns a job for this device
        /// </summary>
        /// <returns>A job for the current connection</returns>
        internal IJob CreateJob()
        {
            // The job is bound to whichever connection matches the current mode.
            if (IsInAlternativeMode)
            {
                return new Job(ReaderConnection);
            }
            else
            {
                return new Job(this.Connection);
            }
        }

        /// <summary>
        /// Method that solves the correct DeviceManager from the given
        /// ConnectionChannel.
        /// </summary>
        /// <param name="connectionChannel">The connection channel.</param>
        /// <returns>The correct device manager</returns>
        protected override IDeviceManager GetAppropriateDeviceManager(ConnectionChannel connectionChannel)
        {
            // Com gives a serial manager that takes only the serial settings, and VCom gives the
            // virtual manager with VidPidPairs. Usb and any other value fall through to the FTDI
            // USB manager.
            switch (connectionChannel)
            {
                case ConnectionChannel.Com:
                    return new FtdiSerialDeviceManager(BelreTixSerialSettings);
                case ConnectionChannel.VCom:
                    return new VirtualFtdiSerialDeviceManager(VidPidPairs, BelreTixSerialSettings);
                case ConnectionChannel.Usb:
                default:
                    return new FtdiDeviceManager(VidPidPairs, BelreTixFtdiSettings);
            }
        }

        /// <summary>
        /// Checks if the given device is a connected one.
        /// </summary>
        /// <param name="device">The device to check.</param>
        protected override void CheckDevice(IDevice device)
        {
            // The handlers are attached only when someone has subscribed. The whole internal
            // delegate is added to the connection found for this device.
            if (this.PasswordProtectionStateEstablishedInternal != null)
            {
                var connection = DeviceConnections[device];
                if (connection != null)
                {
                    connection.PasswordProtectionStateEstablished += this.PasswordProtectionStateEstablishedInternal;
                }
            }
        }

        private void OnConnectionChanged(object sender, ConnectionStateEventArgs args)
        {
            // Connected and Disconnected both refresh the controller's notifications, while the
            // transitional states do nothing here. Every state is then re-raised.
            switch (args.ConnectionState)
            {
                case ConnectionState.Disconnected:
                    BelreTixController.Instance.UpdateNotifications();
                    break;
                case ConnectionState.Connected:
                    BelreTixController.Instance.UpdateNotifications();
                    break;
                case ConnectionState.Connecting:
                    break;
                case ConnectionState.Disconnecting:
                    break;
            }
            // The null check skips raising when there are no subscribers. The sender passed on is
            // the manager, not the connection.
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, args);
            }

        }
    }
}
