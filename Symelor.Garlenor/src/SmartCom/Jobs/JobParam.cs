/*
 * Reads single typed parameters from the device and holds the addressing that every parameter job
 * shares: a source, a 16-bit index and a wire data type, which each concrete constructor fills in.
 * JobParamGet.Build queues one SignalParamGet made from those three fields. When the reply
 * arrives, the typed subclass passes it to HandleReceivedSignalParamGet, which checks the command
 * and status and returns either the payload or null. On a payload the subclass parses its value
 * from offset 0, stores it in its result field and then lets the base handler finish. The enums
 * supply the index numbers per data type.
 */
using System;
using System.Linq;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;
using System.Reflection;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Base of the parameter jobs; the three fields below form the address sent to the device, so a
    /// concrete constructor must set all of them before Build runs.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class JobParam : Job
    {
        /// <summary>
        /// Selects the parameter area that the index refers to; the get request casts it to a byte.
        /// </summary>
        protected SourceType _Source;
        /// <summary>
        /// Position within the chosen source; enum values are cast into it, and the same number can
        /// name different parameters in different sources.
        /// </summary>
        protected ushort _Index;
        /// <summary>
        /// Must match the reader the subclass uses on the payload, since each constructor pairs one
        /// data type with one ArrayTo reader; ToString also reports it.
        /// </summary>
        internal SignalParam.DataTypes _DataType;

        public JobParam()
        {
        }

        [Obfuscation(Exclude = true)]
        public enum BinaryParam
        {
            SearchStringOks         = 0,
            SearchStringTraceback   = 1
        }

        /// <summary>
        /// The values are device indices, not a running count, so gaps such as 1 and 7 to 10 must
        /// stay; renumbering an entry would address a different parameter.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum ByteParam
        {
            PoolDisplayContrastLevel        = 0,
            PoolLanguage                    = 2,
            PoolElostarActivated            = 3,
            PoolElolegicActivated           = 4,
            PoolElomobileActivated          = 5,
            PoolFileModeRW                  = 6,
            ActuatorOpenTime                = 11,
            ActuatorBeep                    = 12,
            ActuatorHackmode                = 13,
            ActuatorLightring               = 14,
            StarResetPulseDuration          = 15,
            ActuatorTimeDifference          = 17,
            CardLinkMode                    = 18,
            DeveloppersFeaturesEnabled      = 19,
            BoxLockOperatingMode            = 24,
            DigiCylinderTimeProDayNightPowersave  = 25,
            DigiCylinderTimeProOfficePowersave    = 26,
            TimeProRecreationTime           = 27, // TimePro
            CustomDstSettings               = 28, // TimePro, CEM #151092
            CustomDstStartMonth             = 29, // TimePro, CEM #151092
            CustomDstStartWeek              = 30, // TimePro, CEM #151092
            CustomDstStartDayOfWeek         = 31, // TimePro, CEM #151092
            CustomDstStartHour              = 32, // TimePro, CEM #151092
            CustomDstEndMonth               = 33, // TimePro, CEM #151092
            CustomDstEndWeek                = 34, // TimePro, CEM #151092
            CustomDstEndDayOfWeek           = 35, // TimePro, CEM #151092
            CustomDstEndHour                = 36 // TimePro, CEM #151092
        }

        [Obfuscation(Exclude = true)]
        public enum DateTimeParam
        {
            DateTimePdClock = 0
        }
        
        /// <summary>
        /// The default get constructors use GeneralParameterPool, except the date and time job,
        /// which uses DateTime.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum SourceType
        {
            GeneralParameterPool    = 0,
            DateTime                = 1,
            Firmware                = 2
        }

        [Obfuscation(Exclude = true)]
        public enum StringParam
        {
            /// <summary>
            /// PoolPdName and FirmwareVersion both cast to index 0, so only the source sent with
            /// them tells the two apart.
            /// </summary>
            PoolPdName              = 0,
            FirmwareVersion         = 0,
            PoolPdSerial            = 1,
            DefaultCfCardLabel      = 3,
            TerminalStartupText     = 4,
            TerminalClearScreen     = 5,
            ProductionTestDate      = 6,
            CustomTimezoneName      = 7, // TimePro, CEM #151092
        }

        [Obfuscation(Exclude = true)]
        public enum UintParam
        {
            PoolTemptextTime            = 0,
            PoolSetupTimeoutTime        = 1,
            PoolNullFrameTime           = 2,
            PoolBacklightTimeNormal     = 3,
            PoolActuatorKeepAliveTime   = 4,
            PoolAdvantTimeoutTime       = 5,
            /// <summary>
            /// PoolAutoPowerDownTime and PoolAutoPdtPowerSupply both cast to 6, so they send the
            /// same index.
            /// </summary>
            PoolAutoPowerDownTime       = 6,
            PoolAutoPdtPowerSupply      = 6,
            PoolStartupBaudRate         = 7,
            PoolAutoPdtStartup          = 8,
            PoolAutoPdtBattery          = 9,
            PoolAutoPdtBatteryLow       = 10,
            PoolAutoPdtUsb              = 11,
            PoolTemptextConfirmationTime    = 14,
            PoolKeyboardStartupBlockTime    = 15,
            SerialComAndBatteryConnectionTimeout    = 19,
            TimeZoneIndex               = 21,
            SpcAvc                      = 22,
            CustomTimeZoneOffset        = 23 // TimePro, CEM #151092
        }

        [Obfuscation(Exclude = true)]
        public enum UshortParam
        {
            FirmwareChecksum            = 0,
            PoolTimeZone                = 1
        }

        /// <summary>
        /// For get jobs a new value counts only if it is set before Build, which reads it into the
        /// request; set jobs build their signal in the constructor, so later changes do not reach
        /// it.
        /// </summary>
        public SourceType Source
        {
            get { return _Source; }
            set { _Source = value; }
        }

        /// <summary>
        /// The setter casts with no range check, so in an unchecked context only the low 16 bits
        /// survive: 65537 becomes 1 and -1 becomes 65535.
        /// </summary>
        public int Index
        {
            get { return Convert.ToInt32(_Index); }
            set { _Index = (ushort)value; }
        }
    }


    /// <summary>
    /// Shared request and reply handling for the typed get jobs; each subclass overrides
    /// HandleReceivedSignal, calls HandleReceivedSignalParamGet and parses the payload it gets
    /// back.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class JobParamGet : JobParam
    {
        public JobParamGet ()
        {

        }

        #region SmartCom Job overrides
        
        /// <summary>
        /// Queues a single request, so the job's data exchange is one request and one reply.
        /// </summary>
        internal override void Build(int instance)
        {
            base.Build(instance);

            // The source is narrowed to a byte here, so only its low byte goes into the request.
            SignalParamGet paramGet = new SignalParamGet((byte)_Source, _DataType, _Index);

            this._SignalListOut.Add(paramGet);
        }

        public override string ToString()
        {
            return "JobParamGet " + this._DataType.ToString();
        }

        /// <summary>
        /// Yields the payload only for a CommandParamGet reply with StatusOK. A bad status aborts
        /// the job with RemoteDataNotFound and returns null before the signal is marked executed.
        /// Any other command is logged, marked executed and also yields null. Callers treat null as
        /// nothing to parse and skip both their parse and the base handler.
        /// </summary>
        internal byte[] HandleReceivedSignalParamGet(Communication.Signal.CommandCode command, byte[] frame)
        {

            SignalParamGet paramGetSignal = null;

            if (command == Communication.Signal.CommandCode.CommandParamGet)
            {
                paramGetSignal = new SignalParamGet(frame);
                this._SignalListIn.Add(paramGetSignal);

                if (paramGetSignal.Status != CommandState.StatusOK)
                {
                    Abort(JobAbortReason.RemoteDataNotFound);
                    return null;
                }
            }

            else
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
            }

            // Reached for a good reply and for an unexpected command alike, so the outstanding
            // signal is closed in both cases; a reply with a bad status never gets here.
            this._ActualSignal.State = SignalState.Executed;

            // all ok -> return payload
            return paramGetSignal != null ? paramGetSignal.Payload : null;
        }

        #endregion
    }

    [Obfuscation(Exclude = true)]
    public class JobParamGetByte : JobParamGet
    {
        byte _ReadByte;

        public byte ReadByte { get { return _ReadByte; } }

        /// <summary>
        /// The default request reads byte index 0 of the general pool; ReadByte stays 0 until a
        /// good reply is parsed.
        /// </summary>
        public JobParamGetByte()
        {
            this._DataType = SignalParam.DataTypes.Byte;
            this._Index = 0;
            this._Source = SourceType.GeneralParameterPool;
            this._ReadByte = 0;
        }

		public JobParamGetByte( SourceType source, ByteParam index )
		{
            this._DataType = SignalParam.DataTypes.Byte;
            this._Index = (ushort)index;
            this._Source = source;
            this._ReadByte = 0;
		}

        #region SmartCom Job overrides

        /// <summary>
        /// Returns true even when no payload came back; in that case ReadByte keeps its previous
        /// value and the base handler is not called.
        /// </summary>
        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            byte[] recieveData;
            int byteArrayCounter = 0;

            recieveData = this.HandleReceivedSignalParamGet(command, frame);
            if (recieveData == null)
            {
                return true; ;
            }

            // parse value from the recieved data by using the byteArrayCounter
            _ReadByte = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);

            // stuff done in super class (state change to Executed)
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Reads the device clock; the value is kept in UTC and converted to local time only when
    /// ReadDateTime is read.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class JobParamGetDateTime : JobParamGet
    {
        DateTime _PdDateTimeUtc;

        /// <summary>
        /// Converts on every read, so the result follows the host's local time zone at the moment
        /// of the call.
        /// </summary>
        public System.DateTime ReadDateTime { get { return _PdDateTimeUtc.ToLocalTime(); } }

        public System.DateTime ReadUtcDateTime { get { return _PdDateTimeUtc; } }

        public JobParamGetDateTime()
        {
            this._DataType = SignalParam.DataTypes.DateTime;
            this._Index = 0;
            this._Source = SourceType.DateTime;
            // Marked as UTC so that both getters give consistent results before any reply; this
            // value also remains if no valid date is ever received.
            this._PdDateTimeUtc = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
        }

		public JobParamGetDateTime( SourceType source, DateTimeParam index)
		{
            this._DataType = SignalParam.DataTypes.DateTime;
            this._Index = (ushort)index;
            this._Source = source;
            this._PdDateTimeUtc = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
		}

        #region SmartCom Job overrides

        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            byte[] recieveData;
            int byteArrayCounter = 0;

            recieveData = this.HandleReceivedSignalParamGet(command, frame);
            if (recieveData == null)
            {
                return true;
            }

            // daytime == 7 bytes: 1 byte (Day) + 1 byte (Month) + 2 bytes (Year) + 3 bytes (Hour, Minute, Second)
            int readDay = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);
            // Each reader advances byteArrayCounter by the bytes it used, so this order is
            // required: day at offset 0, month at 1, year at 2 and 3, then hour, minute and second
            // at 4, 5 and 6.
            int readMonth = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);
            int readYear = SystemLib.ArrayToUShort(recieveData, ref byteArrayCounter);
            int readHour = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);
            int readMinute = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);
            int readSecond = SystemLib.ArrayToByte(recieveData, ref byteArrayCounter);

            // normal day and time
            try
            {
                // For example, a day of 0 or a month of 13 makes the constructor throw
                // ArgumentOutOfRangeException; it is caught below, so the job still completes and
                // keeps the earlier value.
                _PdDateTimeUtc = new DateTime(readYear, readMonth, readDay, readHour, readMinute, readSecond, DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException)
            {
                // an unset or invalid device clock keeps the previous value
            }

            // stuff done in super class (state change to Executed)
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    [Obfuscation(Exclude = true)]
    public class JobParamGetString : JobParamGet
    {
        string _ReadString;

        public string ReadString { get { return _ReadString; } }

        public JobParamGetString()
        {
            this._DataType = SignalParam.DataTypes.String;
            this._Index = 0;
            this._Source = SourceType.GeneralParameterPool;
            this._ReadString = "";
        }

		public JobParamGetString( SourceType source, StringParam index )
		{
            this._DataType = SignalParam.DataTypes.String;
            this._Index = (ushort)index;
            this._Source = source;
            this._ReadString = "";
		}

        #region SmartCom Job overrides

        /// <summary>
        /// Returns true even when no payload came back, leaving ReadString as the empty string set
        /// by the constructor or as the last value parsed.
        /// </summary>
        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            byte[] recieveData;
            int byteArrayCounter = 0;

            recieveData = this.HandleReceivedSignalParamGet(command, frame);
            if (recieveData == null)
            {
                return true;
            }

            // read data is a 0-terminated string within array of 32 bytes; just copy a normal string
            _ReadString = SystemLib.ArrayToString(recieveData, ref byteArrayCounter, 32);
            // trim control chars
            _ReadString = SystemLib.TrimString(_ReadString);

            // stuff done in super class (state change to Executed)
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Pairs the UnsignedLong wire type with a uint result, which ArrayToUInt reads from offset 0
    /// of the payload.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class JobParamGetUint : JobParamGet
    {
        uint _ReadVal;

        public uint ReadUint { get { return _ReadVal; } }

        public JobParamGetUint()
        {
            this._DataType = SignalParam.DataTypes.UnsignedLong;
            this._Index = 0;
            this._Source = SourceType.GeneralParameterPool;
            this._ReadVal = 0;
        }

		public JobParamGetUint( SourceType source, UintParam index)
		{
            this._DataType = SignalParam.DataTypes.UnsignedLong;
            this._Index = (ushort)index;
            this._Source = source;
            this._ReadVal = 0;
		}

        #region SmartCom Job overrides

        /// <summary>
        /// If no payload came back, ReadUint keeps its last value, which starts at 0, and the base
        /// handler is skipped.
        /// </summary>
        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            byte[] recieveData;
            int byteArrayCounter = 0;

            recieveData = this.HandleReceivedSignalParamGet(command, frame);
            if (recieveData == null)
            {
                return true;
            }

            // parse value from the recieved data by using the byteArrayCounter
            _ReadVal = SystemLib.ArrayToUInt(recieveData, ref byteArrayCounter);

            // stuff done in super class (state change to Executed)
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Pairs the UnsignedInt16 wire type with a ushort result, which ArrayToUShort reads from
    /// offset 0 of the payload.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class JobParamGetUshort : JobParamGet
    {
        ushort _ReadVal;

        public ushort ReadUshort { get { return _ReadVal; } }

        public JobParamGetUshort()
        {
            this._DataType = SignalParam.DataTypes.UnsignedInt16;
            this._Index = 0;
            this._Source = SourceType.GeneralParameterPool;
            this._ReadVal = 0;
        }

		public JobParamGetUshort( SourceType source, UshortParam index)
		{
            this._DataType = SignalParam.DataTypes.UnsignedInt16;
            this._Index = (ushort)index;
            this._Source = source;
            this._ReadVal = 0;
		}

        #region SmartCom Job overrides

        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            byte[] recieveData;
            int byteArrayCounter = 0;

            recieveData = this.HandleReceivedSignalParamGet(command, frame);
            if (recieveData == null)
            {
                return true;
            }

            // parse value from the recieved data by using the byteArrayCounter
            _ReadVal = SystemLib.ArrayToUShort(recieveData, ref byteArrayCounter);

            // stuff done in super class (state change to Executed)
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }
}
