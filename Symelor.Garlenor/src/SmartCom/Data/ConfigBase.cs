using System;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;
using System.Reflection;
using System.Xml.Serialization;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Summary description for ConfigBase.
    /// </summary>
    [Serializable()]
    public abstract class ConfigBase
    {
        #region Flags

        private ushort _FrameLength = _MaxFrameLength;

        private ConfigBase _ValidationConfig;

        [NonSerialized]
        // I0939 
#if KSCORD
        [XmlIgnore]
#endif
        internal SystemLog _Log;

#if KSCORD
        [XmlIgnore]
#endif
        internal bool NoFirmwareCheck
        {
            get
            {
                return _NoFirmwareCheck;
            }
            set
            {
                _NoFirmwareCheck = value;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        public ProgrammerMenuModes ProgrammerMenuMode
        {
            get
            {
                return _ProgrammerMenuMode;
            }
            set
            {
                _ProgrammerMenuMode = value;
            }
        }
        private ProgrammerMenuModes _ProgrammerMenuMode = ProgrammerMenuModes.Standard;

        /// <summary>
        /// Endgültige FrameLänge
        /// </summary>
        public ushort FrameLength
        {
            get
            {
                return _FrameLength;
            }
            set
            {
                _FrameLength = value;
            }
        }

        /// <summary>
        /// Gets the connection block time between to communications. Default is 0;
        /// </summary>
#if KSCORD
        [XmlIgnore]
#endif
        internal virtual int ConnectionBlockTime
        {
            get
            {
                return 0;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        //sets the timeout for the Network Port Open call
        public int ChannelOpenTimeout
        {
            get
            {
                return _ChannelOpenTimeout;
            }
            set
            {
                _ChannelOpenTimeout = value;
            }
        }

        //IKANO-1959 Updated baud rate during firmware update.
#if KSCORD
        [XmlIgnore]
#endif
        internal int CommunicationBaudRate
        {
            get
            {
                if (_CommunicationBaudRate < _DefaultBaudRate)
                {
                    _CommunicationBaudRate = _DefaultBaudRate;
                }
                return _CommunicationBaudRate;
            }
            set
            {
                _CommunicationBaudRate = value;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        internal int PrimaryUpdateBaudRate
        {
            get
            {
                return _PrimaryUpdateBaudRate;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        internal int? SecondaryUpdateBaudRate
        {
            get
            {
                return _SecondaryUpdateBaudRate;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        internal bool BaudRateChangeRequired
        {
            get
            {
                return _CommunicationBaudRate != _BaudRate;
            }
        }

        /// <summary>
        /// Gets or sets the type of this Configuration.
        /// </summary>
        public ConfigurationType Type

        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// Gets or sets wether the auto time set is active.
        /// </summary>
        public bool AutoTimeSet
        {
            get
            {
                return _AutoTimeSet;
            }
            set
            {
                _AutoTimeSet = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of this Configuration.
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

#if KSCORD
        [XmlIgnore]
#endif
        public ConfigBase ValidationConfiguration
        {
            get
            {
                return _ValidationConfig;
            }
            set
            {
                _ValidationConfig = value;
            }
        }

        // I1399 
#if KSCORD
        [XmlIgnore]
#endif
        public int TimeoutLevel
        {
            get
            {
                return _TimeoutLevel;
            }
            set
            {
                _TimeoutLevel = value;
            }
        }

        // I1882
#if KSCORD
        [XmlIgnore]
#endif
        public int DefaultBaudRate
        {
            get
            {
                return _BaudRate;
            }
            set
            {
                _BaudRate = value;
            }
        }
        #endregion
        #region Constants

        [Obfuscation(Exclude = true)]
        public enum ConfigurationType
        {
            Unknown = 0,
            Serial = 1,
            CFCardAccess = 2,
            USB = 3,
            PCC = 4,
            TCP = 5
        }

        public enum ProgrammerMenuModes
        {
            Standard = 0,
            ReducedExos = 1
        }

        protected bool _AutoTimeSet = false;
        protected bool _NoFirmwareCheck = false;
        
        protected long _ConnectionTimeout = 0;     // in ms
        protected string _Name = null;
        protected ConfigurationType _Type = ConfigurationType.Unknown;

        // I1399 
        protected int _TimeoutLevel = 0;

        protected int _ChannelOpenTimeout;

        //IKANO-1882
        protected int _BaudRate;
        private const int _DefaultBaudRate = 9600;

        //IKANO-1959 Firmware update during communication with higher baud rate.
        protected int _PrimaryUpdateBaudRate; //For updates in USB/RS485 setup, this is going to be the higher baud rate
        protected int? _SecondaryUpdateBaudRate; //This is going to be the lower baudrate

        protected const ushort _MaxFrameLength = 0xFFFF;

        // I1305 
        protected int _CommunicationBaudRate;
        #endregion

        #region Constructors

        public ConfigBase()
            : this(_MaxFrameLength)
        {
            _Log = new SystemLog(12000, ToString());

            // I1882 
            _BaudRate = _DefaultBaudRate;

            // I2037 
            if (_ChannelOpenTimeout == 0)
            {
                _ChannelOpenTimeout = 5000;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ConfigBase class.
        /// </summary>
        public ConfigBase(ushort frameLength)
        {
            _AutoTimeSet = true;
            _FrameLength = frameLength;
        }

        #endregion

        #region Methods

        // I1488 
        internal virtual Symelor.Garlenor.SmartCom.Drivers.HighLevelDriver GetDriver(int communicationChannel)
        {
            return null;
        }

        public override string ToString()
        {
            if (Name == null)
            {
                return "ConfigBase";
            }
            return Name;
        }

        #endregion
    }
}
