using System;
using System.IO.Ports;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// Implementation of the connections communication happen to the customer
    /// via Phone Call Control (PCC).
    /// </summary>
    class HighLevelDriverPhoneControl : HighLevelDriver
    {

        #region Members
        TapiThread _TapiThread;
        HighLevelFrame _ReceivedFrame;
        ConfigPCC _ConfigPCC;
        string _ReceivedText = string.Empty;

        /// <summary>
        /// Logging Utility
        /// </summary>
        SystemLog _Log;
        #endregion Members

        #region Constructors
        internal HighLevelDriverPhoneControl(int channel) : base(channel)
        {
            _Log = new SystemLog(_Channel,this.ToString());
            _FrameArrayList = new FrameCollection();
            _ReceivedText = "";
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational, "HdlPCC.Constructor: Creates an instance" 
                );
        }
        #endregion Constructors

        #region Properties
        internal override bool DelayForDisconnected
        {
            get { return true; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Serial Port independed handler for DataReceived event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _Connection_DataReceived(object sender, DataReceivedArgs e)
        {
            byte readbyte;
            // TAPI delivers data in chunks; each byte goes through the same state machine as the
            // serial driver, so frames can span chunks.
            foreach (byte val in e.Data)
            {
                readbyte = val;

                if (_Mode == EnumMode.FrameMode)
                {
                    if (readbyte == 126)
                    {
                        if (_ReceivedFrame == null)
                        {
                            _ReceivedFrame = new HighLevelFrame();
                        }
                        else
                        {
                            _Log.Write("Frame received " + _ReceivedFrame.ToString(),
                                _ReceivedFrame.GetUnescapedBinaryFrame(false), SystemLog.CssClass.ReceiveFrame);
                            
                            ShotEventFrameReceived(_ReceivedFrame);
                            _ReceivedFrame = null;
                        }
                    }
                    else
                    {
                        if (_ReceivedFrame != null) // wait for delim
                        {
                            _ReceivedFrame.AppendIncommingByte(readbyte);
                        }
                    }
                }
                else // TextMode
                {

                    _ReceivedText += Convert.ToChar(readbyte).ToString();
                    // interpret command only after CR LF
                    if (StringEndsWithNewline(ref _ReceivedText))
                    {
                        _Log.Write("Text received: " + _ReceivedText);

                        ShotEventTextReceived(_ReceivedText);
                        _ReceivedText = "";
                    }
                }
            }
        }

        /// <summary>
        /// Connection independed handler for ConnectionStateChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _Connection_ConnectionStateChanged(object sender, ConnectionStateChangedArgs e)
        {
            switch (e.State)
            {
                default:
                    break;
                case ConnectionState.Disconnected:
                    {
                        // log
                        if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), 
                            LogLevel.VeryInformational, "Disconnected");

                        // Consumers are told the open failed before the close, matching the result
                        // event raised on connect.
                        ShotOpenPhysicalResult(false);
                        ClosePhysical(false);
                        // log
                        _Log.Write("OpenPhysicalResult: " + false.ToString());

                        // A hang-up that this side requested is reported with no reason, and a
                        // remote drop as RemoteDisconnected, both on this driver's channel.
                        if (SignalHangUP)
                        {
                            // fire event from physical modem controller
                            // only to data link layer service of this channel
                            // this is saver, faster and, best of all, does not
                            // affect any other channel usage.
                            ComDataLink.GetInstance(_Channel).FireDisconnectedEvent(ConnectionEventArgs.EventReason.NoReason);
                        }
                        else
                        {
                            ComDataLink.GetInstance(_Channel).FireDisconnectedEvent(ConnectionEventArgs.EventReason.RemoteDisconnected);
                        }

                        // release communication data link layer service
                        
                        _TapiThread.DataReceived -= new DataReceivedDelegate(_Connection_DataReceived);
                        _TapiThread.ConnectionStateChanged -= new ConnectionStateChangedDelegate(_Connection_ConnectionStateChanged);
                        break;
                    }

                case ConnectionState.Connected:
                    {
                        // log
                        if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), 
                            LogLevel.VeryInformational,
                            "Connected");

                        ShotOpenPhysicalResult(true);
                        // log
                        _Log.Write("OpenPhysicalResult: " + true.ToString());

                        // With SignalHangUP set, the call is hung up right after it connects, and
                        // the connection result has already been reported.
                        if (SignalHangUP) ClosePhysical(false); // only using for acceptances
                        break;
                    }
            }
        }
        #endregion Methods

        #region Override-Methods
        internal override bool OpenPhysicalForPdUpdate(BaudRate remoteRate)
        {
            return false;
        }
        /// <summary>
        /// Configure parameters of the HighLevelDriver, also Phone call control specific ones
        /// </summary>
        /// <param name="config"></param>
        internal override void Configure(ConfigBase config)
        {
            base.Configure(config);

            if (config.Type != ConfigBase.ConfigurationType.PCC)
            {
                throw new System.ArgumentException(
                    "Wrong configuration type!",
                    config.ToString());
            }

            _ConfigPCC = ((ConfigPCC)config);

            // TapiThread.Instance is keyed by modem and number, so drivers configured the same way
            // share one TAPI thread.
            _TapiThread = TapiThread.Instance(
                _ConfigPCC.ModemName,
                _ConfigPCC.PhoneNumber
                );
            if (_ConfigPCC.DynamicHashtable != null)
            {
                _TapiThread.SetDynamicProperties(_ConfigPCC.DynamicHashtable);
            }             
                    
            // Removing before adding keeps the handlers from being attached twice when Configure
            // is called again on the same instance.
            _TapiThread.DataReceived        -= new DataReceivedDelegate(_Connection_DataReceived);
            _TapiThread.ConnectionStateChanged -= new ConnectionStateChangedDelegate(_Connection_ConnectionStateChanged);
            
            _TapiThread.DataReceived        += new DataReceivedDelegate(_Connection_DataReceived);
            _TapiThread.ConnectionStateChanged += new ConnectionStateChangedDelegate(_Connection_ConnectionStateChanged);

            _Log.OverrideModuleName(ToString());

            // Timing values in milliseconds, fixed for phone links whatever the configuration: a
            // 30 s timeout offset, 10 retries and 2.5 s between them.
            _ConnectionTimeOutTimeOffset = 30000;
            _SetupConnectionRetries = 10;
            _SetupRepeatTime = 2500;

            ChannelOpenTimeout = _ConfigPCC.ChannelOpenTimeout;
            _TapiThread.Communication();
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.Configure:");
        }

        /// <summary>
        /// Begin of the procedure for building up the connection with Phone Control Controller Library: In this procedure
        /// the MakeCallEvent has been set with the opening mode.The TAPI is activated with the corresponding condition in Tapi thread
        /// </summary>
        /// <returns></returns>
        internal override bool OpenPhysical(BaudRate remoteRate)
        {
            try
            {
                _ReceivedFrame = null;
                // Dialling is asynchronous: this only signals the TAPI thread, and the outcome
                // arrives later through ConnectionStateChanged.
                _TapiThread.MakeCallEvent.Set();
            }
            catch
            {
                if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(), 
                    LogLevel.VeryInformational,
                    "HdlPCC.OpenPhysical: ==> Exception in OpenPhysical"); // Log Message

                _Log.WriteError("failed to open the PPC " + _ConfigPCC.ModemName + " at Speed " + remoteRate.ToString());

                throw new SmartComException(SmartComException.ExceptionID.HldCarrierNotAvailable);
            }

            _ReceivedText = "";
            _Log.Write("opened PCC " + _ConfigPCC.ModemName + " at Speed " + remoteRate.ToString());

            // Always false, because the connection does not exist yet; success is reported through
            // OpenPhysicalResult.
            return false;
        }

        /// <summary>
        /// Begin of the procedure for termination the connection with Phone Control Controller Library: In this procedure
        /// the HangupEvent has been set with the opening mode. The TAPI is de-activated with the condition in Tapi thread.
        /// </summary>
        internal override void ClosePhysical(bool delayed)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.ClosePhysical:");

            // The delayed flag is ignored. Hang-up is only signalled while the phone controller
            // library is connected.
            if ( _TapiThread.IsPhoneControllerLibaryConnected )
            {
                _TapiThread.HangupEvent.Set();
            }
        }

        /// <summary>
        /// Write Frame with transmitting to TAPI
        /// </summary>
        /// <param name="frame"></param>
        internal override void WriteFrame(HighLevelFrame frame)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.WriteFrame: Beginns ");

            frame.SetCRC();
            byte[] data = frame.GetBinaryFrame();
            _Log.Write("Writing Frame " + frame.ToString(), data, SystemLog.CssClass.SendFrame);
            // Appended to the bytes the TAPI thread has not sent yet, so a second write before it
            // picks them up is sent too.
            _TapiThread.BytesToTransmit = data;
            _TapiThread.TransmitEvent.Set();
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.WriteFrame: " + frame); // Log Message
        }

        /// <summary>
        /// Write String with transmitting to TAPI
        /// </summary>
        /// <param name="text"></param>
        internal override void WriteString(string text)
        {
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.WriteString: Beginns ");

            _Log.Write("Writing String: " + text);

            _TapiThread.BytesToTransmit = StringToByteArray(text + "\r\n");
            _TapiThread.TransmitEvent.Set();
            if (Logger.IsOn) Logger.Log(MethodInfo.GetCurrentMethod(),
                LogLevel.VeryInformational,
                "HdlPCC.WriteString: " + text); // Log Message
        }
        /// <summary>
        /// Modeling a string in term of byte array
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private byte[] StringToByteArray(string s)
        {
            byte[] data = new byte[s.Length];
            int i = 0;
            foreach (char ch in s)
            {
                // Each char is cut to its low byte, the counterpart of the byte-to-char conversion
                // on receive.
                data[i] = (byte)ch;
                ++i;
            }
            return data;
        }

        /// <summary>
        /// Transmits the received frames to the upper layer (protocol layer)
        /// </summary>
        internal override void PutReceivedFrameToClient()
        {
            FrameCollection localFrameArrayList = new FrameCollection();
            lock (_FrameArrayList)
            {
                foreach (HighLevelFrame f in _FrameArrayList)
                {
                    localFrameArrayList.Add(f);
                }
                _FrameArrayList.Clear();
            }

            foreach (HighLevelFrame llFrame in localFrameArrayList)
            {
                ShotEventFrameReceived(llFrame);
            }
        }

        /// <summary>
        /// Frees the received frame and the textbuffer.
        /// </summary>
        internal override void PurgeBuffers()
        {
            // Clears the frame, so bytes before the next delimiter are discarded.
            _ReceivedFrame = null;
            _ReceivedText = "";
        }
        internal override void RemoteBaudRateChanged(BaudRate remoteRate)
        {
        }
        #endregion Override Methods

        public override string ToString()
        {
            if (_ConfigPCC != null) 
                return "HighLevelDriverPhoneCallControler Modem: " + _ConfigPCC.ModemName.ToString();
            else
                return "HighLevelDriverPhoneCallController Modem x";
        }
    }
}
