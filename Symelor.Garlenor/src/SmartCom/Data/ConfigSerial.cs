/*
 * Serial-port configuration that sets the timeouts and baud rates for a COM link. GetDriver builds
 * a HighLevelDriverSerialPort with its flag false and configures it with this object. The
 * port-number constructors chain to the frame-length base constructor, which sets only AutoTimeSet
 * and the frame length, so every rate is assigned explicitly. The name-based constructor chains to
 * the parameterless base constructor instead and takes its 9600 default rate.
 */
using System;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Summary description for ConfigSerial.
    /// </summary>
    [Serializable()]
    public class ConfigSerial : ConfigBase
    {
        #region Flags

        private int _ComPort = 0;

        private const string _RegistryBaudRate = "BaudRate";
        private const string _RegistryComPort = "Port";

        #endregion

        #region Properties

        /// <summary>
        /// ComPort number.
        /// </summary>
        public int ComPort
        {
            get
            {
                return _ComPort;
            }
            set
            {
                _ComPort = value;
            }
        }

        /// <summary>
        /// Full name of ComPort.
        /// </summary>
        public string ComPortName
        {
            get
            {
                // Port 3 gives "COM3". No range check is made, so port 0 gives "COM0".
                return "COM" + _ComPort.ToString().Trim();
            }
        }

        // I1565 
        internal override int ConnectionBlockTime
        {
            get
            {
                // A fixed one-second block time between communications, replacing the base value
                // of 0.
                return 1000;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Uses the maximum frame length of 0xFFFF.
        /// </summary>
        public ConfigSerial(int comPort)
            : this(comPort, _MaxFrameLength)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigSerial class.
        /// </summary>
        /// <param name="comPort"></param>
        /// <param name="frameLength"></param>
        public ConfigSerial(int comPort, ushort frameLength)
            : base(frameLength)
        {
            _ConnectionTimeout = 1000;
            _ComPort = comPort;
            _Name = "COM" + _ComPort.ToString();
            _Type = ConfigurationType.Serial;
            _ChannelOpenTimeout = 300000; // (Default 5 Min) // I2001 
            // Communication runs at 38400 while the default rate is 9600, so the base
            // BaudRateChangeRequired reports true for this configuration.
            _CommunicationBaudRate = 38400; //IKANO-1882
            _BaudRate = 9600;
            _PrimaryUpdateBaudRate = 38400;
            _SecondaryUpdateBaudRate = null;
        }

        public ConfigSerial(string name)
        {
            _Type = ConfigurationType.Serial;
            _Name = name;
            _ConnectionTimeout = 1000;
            // Named configurations use port 1, and their name stays as given rather than being
            // derived from the port.
            _ComPort = 1;
            _ChannelOpenTimeout = 300000; // (Default 5 Min) // I2001 
            // The communication rate stays 0 here. The base getter raises it to 9600 on first
            // read, but BaudRateChangeRequired compares the raw field, so it reports true before
            // that read and false after.
            _PrimaryUpdateBaudRate = 38400; //IKANO-1959
            _SecondaryUpdateBaudRate = null; //IKANO-1959
        }

        #endregion

        #region Methods

        // I1488 
        internal override HighLevelDriver GetDriver(int communicationChannel)
        {
            // The false flag is the only difference from the virtual-port configuration, which
            // passes true.
            HighLevelDriverSerialPort driver = new HighLevelDriverSerialPort(communicationChannel, false);
            driver.Configure(this);
            return driver;
        }
        #endregion
    }
}
