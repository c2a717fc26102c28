using System;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// container class for file status information as used in smartcom interface
    /// </summary>
    public class FileStatus
    {
        /// <summary>
        /// Supported Firmware Features
        /// </summary>
        [Flags]
        [Obfuscation(Exclude = true)]
        public enum FirmwareFeatures : ushort
        {
            /// <summary>
            /// no firmware special features supported
            /// </summary>
            None = 0,
            /// <summary>
            /// Beginning 7/2012, Symelor actuators (Blue Logo) support evaluation of media Uids in which the most significant bit indicates if the uid represents a Symelor media
            /// </summary>
            SymelorCode = 0x0001,
            /// <summary>
            /// Symelor actuators support evaluation of media Uids in which the least significant bit indicates if the uid represents a media configured with a different time terminal
            /// </summary>
            TwinTimeTerminal = 0x0002,
            /// <summary>
            /// Symelor actuators support part traceback config flags revoked and enabled
            /// </summary>
            MediaTracebackConfigSupported = 0x0004,
            /// <summary>
            /// Symelor actuator supports ExosVn functionality (if defined in firmware)
            /// </summary>
            ExosVnCompatible = 0x0008,
            /// <summary>
            /// LineChange requests are supported
            /// </summary>
            LineChangePossible = 0x0010,
            /// <summary>
            /// Extern module can be configured in the cylinder
            /// </summary>
            ExternModuleSupported = 0x0020,
            /// <summary>
            /// Reserved Bit 4
            /// </summary>
            Reserved4 = 0x0040,
            /// <summary>
            /// Reserved Bit 5
            /// </summary>
            Reserved5 = 0x0080,
            /// <summary>
            /// Reserved Bit 6
            /// </summary>
            Reserved6 = 0x0100,
        }

        private Definitions.enumDNLD_STATUS _Status;
        private Definitions.enumDNLD_MESSAGE _Message;
        private UInt32? _SerialNumber;
        /// <summary>
        /// Raw error bytes. ErrorInfoString converts them through BlockElement 2819 in both
        /// directions.
        /// </summary>
        private Byte[] _ErrorInfo;
        /// <summary>
        /// MinValue marks that no communication timestamp has been recorded.
        /// </summary>
        private DateTime _Timestamp = DateTime.MinValue;
        private Uid _ActuatorUID;

        private UInt16? _Battery;
        private DeviceId? _DeviceId;
        private Version _FirmwareVersion;
        private DateTime? _LastProgrammerLogin;
        private DateTime? _LastClockSet;
        private UInt16? _UserCapacity;
        private UInt16? _UserNb;
        private UInt16? _MasterCapacity;
        private UInt16? _MasterNb;
        private int? _Version;
        private FirmwareFeatures? _InfoField;

        /// <summary>
        /// Download status
        /// </summary>
        public Definitions.enumDNLD_STATUS Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// This shares its backing field with SupportedFirmwareFeatures, so writing either one
        /// changes both.
        /// </summary>
        internal FirmwareFeatures? InfoField
        {
            get { return _InfoField; }
            set { _InfoField = value; }
        }

        /// <summary>
        /// Device Supported Firmware Features
        /// </summary>
        public FirmwareFeatures? SupportedFirmwareFeatures
        {
            get { return _InfoField; }
            set { _InfoField = value; }
        }

        /// <summary>
        /// cylinder device id
        /// </summary>
        public DeviceId? DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }

        /// <summary>
        /// cylinder firmware version
        /// </summary>
        public Int32? Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// cylinder battery voltage
        /// </summary>
        public UInt16? Battery
        {
            get { return _Battery; }
            set { _Battery = value; }
        }

        /// <summary>
        /// Message of the actuator
        /// </summary>
        public Definitions.enumDNLD_MESSAGE Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        /// <summary>
        /// Serial number
        /// </summary>
        public UInt32? SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

        /// <summary>
        /// Byte array of additional error information
        /// </summary>
        public Byte[] ErrorInfo
        {
            get { return _ErrorInfo; }
            set { _ErrorInfo = value; }
        }

        /// <summary>
        /// String of additional error information
        /// </summary>
        public string ErrorInfoString
        {
            get
            {
                string returnInfo = null;
                // Null bytes produce a null string, not an empty one.
                if (_ErrorInfo != null)
                {
                    BlockElement bl = new BlockElement(Definitions.FT_DNLD_MESSAGE_INFO, _ErrorInfo);
                    bl.GetVal(ref returnInfo);
                }

                return returnInfo;
            }
            set
            {
                // Assigning null clears the bytes directly, without going through BlockElement.
                if (value == null)
                {
                    _ErrorInfo = null;
                }
                else
                {
                    BlockElement bl = new BlockElement(Definitions.FT_DNLD_MESSAGE_INFO, value);
                    bl.GetVal(ref _ErrorInfo);
                }
            }
        }

        /// <summary>
        /// Timestamp of communication with the device.
        /// </summary>
        public DateTime Timestamp
        {
            get { return _Timestamp; }
            set { _Timestamp = value; }
        }

        /// <summary>
        /// Uid of the inspected Actuator
        /// </summary>
        public Uid ActuatorUID
        {
            get { return _ActuatorUID; }
            set { _ActuatorUID = value; }
        }

        /// <summary>
        /// the version of the firmware in the device
        /// </summary>
        public Version FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set { _FirmwareVersion = value; }
        }

        /// <summary>
        /// the date and time of the last login of the programmer
        /// </summary>
        public DateTime? LastProgrammerLogin
        {
            get { return _LastProgrammerLogin; }
            set { _LastProgrammerLogin = value; }
        }

        /// <summary>
        /// to be set with the last time the device received this info (Please use the geold DateTime Functions [ClockDateTime, TimeZoneDateTime or GeoldDateTime])
        /// </summary>
        public DateTime? LastClockSet
        {
            get { return _LastClockSet; }
            set { _LastClockSet = value; }
        }

        /// <summary>
        /// user capacity of the device
        /// </summary>
        public UInt16? UserCapacity
        {
            get { return _UserCapacity; }
            set { _UserCapacity = value; }
        }

        /// <summary>
        /// user number in the device
        /// </summary>
        public UInt16? UserNb
        {
            get { return _UserNb; }
            set { _UserNb = value; }
        }

        /// <summary>
        /// master capacity of the device (only NT, NXC)
        /// </summary>
        public UInt16? MasterCapacity
        {
            get { return _MasterCapacity; }
            set { _MasterCapacity = value; }
        }

        /// <summary>
        /// master number in the device (only NT, NXC)
        /// </summary>
        public UInt16? MasterNb
        {
            get { return _MasterNb; }
            set { _MasterNb = value; }
        }
    }
}
