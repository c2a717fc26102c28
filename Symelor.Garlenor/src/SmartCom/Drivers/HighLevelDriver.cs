using System;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Shared.Diagnostics;



namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// Base class for the transport drivers. It holds the receive mode, the connection timing
    /// values and the events that pass data up to the data link layer.
    /// </summary>
    abstract class HighLevelDriver
    {
        [Obfuscation(Exclude = true)]
        public enum BaudRate
        {
            /// <summary>
            /// The enum values are the real bit rates, and the serial driver casts them straight to
            /// int for SerialPort.
            /// </summary>
            BAUDRATE_2400 = 2400,
            BAUDRATE_9600 = 9600,
            BAUDRATE_14400 = 14400,
            BAUDRATE_19200 = 19200,
            BAUDRATE_28800 = 28800,
            BAUDRATE_38400 = 38400,
            BAUDRATE_57600 = 57600,
            BAUDRATE_115200 = 115200,
            BAUDRATE_125000 = 125000,
        }
        int _ChannelOpenTimeout;

        internal bool _SignalHangUp;
        protected FrameCollection _FrameArrayList;
        internal event ReceiveFrameDelegate FrameReceived;
        internal event OpenPhysicalResultDelegate OpenPhysicalResult;
        internal event ReceivedTextDelegate TextReceived;
        internal event CarrierNotAvailableHandler CarrierNotAvailable;
        internal event BinaryDataReceivedDelegate BinaryDataReceived;

        [Obfuscation(Exclude = true)]
        public enum EnumMode
        {
            TextMode = 0,
            FrameMode,
            UpdateMode,
            DirectMode,
        }

        /// <summary>
        /// Chooses how each received byte is handled. Each driver checks it per byte, so a switch
        /// takes effect on the very next byte.
        /// </summary>
        protected EnumMode _Mode;
        protected ushort _SetupConnectionRetries;
        protected int _SetupRepeatTime;
        protected int _ConnectionTimeOutTimeOffset;
        protected int _Channel;

        /// <summary>
        /// Opens the physical connection. Must be implemented by subclasses.
        /// </summary>
        internal abstract bool OpenPhysical(BaudRate remoteRate);

        /// <summary>
        /// Opens the physical connection for pd update ONLY. < has to be implemented by subclasses
        /// </summary>
        /// <param name="remoteRate"></param>
        /// <returns></returns>
        internal abstract bool OpenPhysicalForPdUpdate(BaudRate remoteRate);
        /// <summary>
        /// Changes the baud rate of the hardware driver.
        /// </summary>
        /// <param name="remoteRate"></param>
        internal abstract void RemoteBaudRateChanged(BaudRate remoteRate);


        /// <summary>
        /// Closes the physical connection. Must be implemented by subclasses.
        /// </summary>
        /// <param name="delayed"></param>
        internal abstract void ClosePhysical(bool delayed);
        /// <summary>
        /// Writes a string to the serial port. Must be implemented by subclasses.
        /// </summary>
        /// <param name="text"></param>
        internal abstract void WriteString(string text);

        /// <summary>
        /// Writes a frame to the serial port. Must be implemented by subclasses.
        /// </summary>
        /// <param name="frame"></param>
        internal abstract void WriteFrame(HighLevelFrame frame);
        internal virtual EnumMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        /// <summary>
        /// Abstract interface for the comparator, see inherited Low Level Drivers
        /// </summary>
        internal virtual bool CarrierAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Within remote disconnctions all ongoing transmitted or receiving frames 
        /// are sent up to the data link layer before the final disconnection process
        /// is done. This property forces a delayed disconnection wait for all
        /// pending frames and events.
        /// </summary>
        internal virtual bool DelayForDisconnected
        {
            // When true, the data link layer is expected to deliver pending frames before
            // finishing the disconnection; only the phone driver returns true.
            get { return false; }
        }

        /// <summary>
        /// SignalHangUP property
        /// </summary>
        internal virtual bool SignalHangUP
        {
            get { return _SignalHangUp; }
            set { _SignalHangUp = value; }
        }

        /// <summary>
        /// General configuration
        /// </summary>
        /// <param name="config"></param>
        internal virtual void Configure(ConfigBase config)
        {
            _ChannelOpenTimeout = config.ChannelOpenTimeout;
        }
        
        /// <summary>
        /// Physically purges the communication driver send and receive buffers
        /// </summary>
        internal virtual void PurgeBuffers() { }

        /// <summary>
        /// Initiate to put received frames to the client
        /// </summary>
        internal abstract void PutReceivedFrameToClient();

        #region Members
        public int ChannelOpenTimeout
        {
            get { return _ChannelOpenTimeout; }
            set { _ChannelOpenTimeout = value; }
        }

        /// <summary>
        /// Returns the number of connection tries
        /// </summary>
        internal int SetupConnectionRetries
        {
            get { return _SetupConnectionRetries; }
        }

        /// <summary>
        /// The number of seconds between connection request repeats
        /// </summary>
        internal int SetupRepeatTime
        {
            get { return _SetupRepeatTime; }
        }

        /// <summary>
        /// Offset added to the communication timeout
        /// </summary>  
        internal int ConnectionTimeOutTimeOffset
        {
            get { return _ConnectionTimeOutTimeOffset; }
        }
        #endregion Members

        #region Constructors
        internal HighLevelDriver(int Channel)
        {
            _Channel = Channel;
        }
        #endregion Constructors

        #region Event-Shooters
        /// <summary>
        /// Shot that event internally
        /// </summary>
        /// <param name="frame"></param>
        protected void ShotEventFrameReceived(HighLevelFrame frame)
        {
            // The handler runs on the caller's thread, for serial the receiver thread, so slow
            // handlers hold up reception.
            if (FrameReceived != null)
            {
                FrameReceived(frame);
            }
        }

        protected void ShotEventBinaryDataReceived(byte data)
        {
            if (BinaryDataReceived != null)
            {
                BinaryDataReceived(data);
            }
        }

        /// <summary>
        /// Shot that event internally
        /// </summary>
        /// <param name="text"></param>
        protected void ShotEventTextReceived(string text)
        {
            if (TextReceived != null)
            {
                TextReceived(text);
            }
        }

        protected void ShotCarrierNotAvailableEvent()
        {
            // Unlike the other events, this one is raised on a separate EventThread, so the caller
            // does not wait for the handlers.
            if (CarrierNotAvailable != null)
                new EventThread(CarrierNotAvailable, null);
        }
        protected void ShotOpenPhysicalResult(bool connected)
        {
            if (OpenPhysicalResult != null)
            {
                OpenPhysicalResult(connected);
            }
        }
        #endregion Event-Shooters

        #region Methods
        /// <summary>
        /// Strips the trailing CR LF in place and reports whether a full line is present. Example:
        /// "OK\r\n" becomes "OK" and returns true.
        /// </summary>
        protected bool StringEndsWithNewline(ref string str)
        {
            if (str.EndsWith("\r\n"))
            {
                str = str.Substring(0, str.Length - 2);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Methods
    }
}
