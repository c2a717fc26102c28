/*
 * Drives a physical or virtual serial port through System.IO.Ports. OpenPhysical creates the port
 * at the requested baud rate with 8 data bits, no parity and one stop bit, and starts a background
 * thread that polls it every 20 ms. Each byte the thread reads goes to one dispatcher that acts on
 * the current mode: frame mode builds HighLevelFrame objects between delimiters, update mode
 * forwards raw bytes to UpdateByteReceived, direct mode raises the binary event, and any other
 * mode collects text up to CR LF. Configure must run before the first open, because CreatePort
 * reads the port name from the stored configuration. OpenPhysical, RemoteBaudRateChanged and
 * ClosePhysical all change the same port object, thread handle and alive flag.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Update;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    /// <summary>
    /// Exposes UpdateByteReceived and UpdateWriteData so an update component can send and receive
    /// raw bytes over the same port while the driver is in UpdateMode.
    /// </summary>
    class HighLevelDriverSerialPort : HighLevelDriver, IUpdateDriver
    {
        /// <summary>
        /// Null until the first open, and null again after an immediate close; OpenPhysical
        /// replaces it with a new object each time.
        /// </summary>
        SerialPort _SerialPort;
        ConfigSerial _Config;
        /// <summary>
        /// The receiver thread runs only while _ReceiverAlive is true; clearing the flag is how it
        /// is stopped.
        /// </summary>
        Thread _ReceiverThread;
        SystemLog _Log;
        /// <summary>
        /// Frame being assembled; null means bytes are dropped until the next delimiter opens a
        /// frame.
        /// </summary>
        HighLevelFrame _ReceivedFrame;
        bool _ReceiverAlive;
        /// <summary>
        /// Starts as null; C# string concatenation treats null as empty, so the first += still
        /// works.
        /// </summary>
        string _ReceivedText;

        #region UpdateDriver Stuff
        public event UpdateByteReceivedHandler UpdateByteReceived;

        /// <summary>
        /// Gibt dem UpdateDriver zugriff auf die serielle Schnittstelle
        /// des HighLevelDrivers
        /// </summary>
        /// <param name="data">Zu sendende Daten</param>
        public void UpdateWriteData(byte[] data)
        {
            // Writes synchronously on the caller's thread, while the receiver thread goes on
            // reading the same port.
            _SerialPort.Write(data, 0, data.Length);
        }
        #endregion UpdateDriver Stuff

        #region Properties
        /// <summary>
        /// Set once in the constructor; it decides whether CarrierAvailable looks at the CTS line.
        /// </summary>
        private bool IsVirtualSerialPort { get; set; }

        /// <summary>
        /// Main interface to check if the low level protocol allholds
        /// </summary>
        internal override bool CarrierAvailable
        {
            get
            {
                if (_SerialPort != null)
                {
                    if (IsVirtualSerialPort == true)
                    {
                        // For a virtual port the CTS line is not read, and the carrier always
                        // counts as present.
                        return true;
                    }
                    else
                    {
                        // CtsHolding is true while the Clear To Send line is asserted, so a
                        // dropped CTS reports the carrier as lost.
                        return (_SerialPort.CtsHolding);
                    }
                }
                else
                {
                    // Before the first open, or after an immediate close has set the port to null,
                    // the carrier is reported as available.
                    return (true);
                }
            }
        }
        #endregion
        
        #region Constructors
        /// <summary>
        /// Creates a new instanc of the serial port highlevel driver
        /// </summary>
        /// <param name="channel"></param>
        public HighLevelDriverSerialPort(int channel, bool isVirtualSerialPort) : base(channel)
        {
            IsVirtualSerialPort = isVirtualSerialPort;
            // The log is named from ToString, which this class does not override, so the module
            // name is the type name.
            _Log = new SystemLog(_Channel,ToString());
            _FrameArrayList = new FrameCollection();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Creates a serial port object as specified in the configuration
        /// </summary>
        private void CreatePort(int rate)
        {
            // _Config is set only by Configure, so calling this before Configure throws a
            // NullReferenceException.
            _SerialPort = new SerialPort(_Config.ComPortName,rate,Parity.None,8,StopBits.One);
        }

        /// <summary>
        /// Handler for DataReceived event from the serial port.
        /// Byte for byte will be appended to the current   
        /// incomming frame or text buffer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Reads exactly one byte per call. The receiver thread calls this with null arguments
            // in a loop while BytesToRead is above zero, so the sender and event arguments are
            // never used.
            byte readbyte = (byte)_SerialPort.ReadByte();            
            
            if (_Mode == EnumMode.FrameMode)
            {
                // The same byte opens and closes a frame. For example, 7E 42 01 00 AA c1 c2 7E:
                // the first 7E creates an empty frame, the six bytes in between are appended, and
                // the second 7E delivers it and resets to null. The next frame therefore needs its
                // own opening 7E.
                if (readbyte == HighLevelFrame.delimiter)
                {
                    if (_ReceivedFrame == null)
                    {
                        _ReceivedFrame = new HighLevelFrame();
                    }
                    else
                    {
                        _Log.Write("Frame received " + _ReceivedFrame.ToString(),
                            _ReceivedFrame.GetUnescapedBinaryFrame(false), SystemLog.CssClass.ReceiveFrame);
                        // Runs on the receiver thread, so FrameReceived handlers block further
                        // reading until they return; the CRC is not checked here.
                        ShotEventFrameReceived(_ReceivedFrame);
                        _ReceivedFrame = null;
                    }
                }
                else
                {
                    // Bytes that arrive before an opening delimiter are discarded.
                    if (_ReceivedFrame != null) // wait for delim
                    {
                        _ReceivedFrame.AppendIncommingByte(readbyte);
                    }
                }
            }
            else  if (_Mode == EnumMode.UpdateMode)
            {
                // Each byte is passed on at once, with no buffering or framing.
                if (UpdateByteReceived != null) UpdateByteReceived(readbyte);
            }
            else if (_Mode == EnumMode.DirectMode)
            {
                ShotEventBinaryDataReceived(readbyte);
            }
            else
            {
                // Convert.ToChar maps the byte to the char with the same code (0 to 255), and the
                // text is delivered without its trailing CR LF.
                _ReceivedText += Convert.ToChar(readbyte).ToString();
                if (StringEndsWithNewline(ref _ReceivedText))
                {
                    _Log.Write("Text received: " + _ReceivedText);
                    
                    ShotEventTextReceived(_ReceivedText);
                    _ReceivedText = "";
                }
            }
        }
        #endregion Methods

        #region Override Methods
        internal override bool OpenPhysicalForPdUpdate(BaudRate remoteRate)
        {
            // A PD update opens the port exactly like a normal connection.
            return OpenPhysical(remoteRate);
        }
        /// <summary>
        /// Open the serial connection by the configuration !
        /// </summary>
        /// <returns>immer true</returns>
        internal override bool OpenPhysical(BaudRate remoteRate)
        {
            _Log.Write("Opening Serial port @ " + remoteRate.ToString());

            // Close actual Channel if open
            if (_SerialPort != null)
            {
                // Reopening first closes any previous port, so only one port object is used at a
                // time.
                _SerialPort.Close();
            }
            CreatePort((int)remoteRate);
            _SerialPort.Open();
            // Stale bytes from before this open are discarded, in both directions, so the receiver
            // sees only new data.
            _SerialPort.DiscardInBuffer();
            _SerialPort.DiscardOutBuffer();            
            StartReceiverThread();
            // Always returns true; if SerialPort.Open fails, for example because the port name
            // does not exist, its exception reaches the caller.
            return true;
        }
        private void StartReceiverThread()
        {
            // The guard keeps a reopen from starting a second thread while one is still polling.
            if (_ReceiverThread == null)
            {
                _ReceiverThread = new Thread(new ThreadStart(ReceiverThread));
                // A background thread does not keep the process alive on exit.
                _ReceiverThread.IsBackground = true;
                _ReceiverThread.Priority = ThreadPriority.BelowNormal;
                // The flag is set before Start; otherwise the loop could see false and end at
                // once.
                _ReceiverAlive = true;
                _ReceiverThread.Name = "SmartCom Serial Port Driver Thread";

                _ReceiverThread.Start();
            }
        }
        private void StoppReceiverThread()
        {
            if (_ReceiverThread != null)
            {
                // The loop sees the cleared flag within about one 20 ms sleep; Join waits at most
                // 2 seconds, and the handle is dropped even if it times out.
                _ReceiverAlive = false;
                _ReceiverThread.Join(new TimeSpan(0, 0, 2));
            }

            _ReceiverThread = null;
        }

        private void ReceiverThread()
        {
            // Polls the port instead of subscribing to SerialPort.DataReceived, so all bytes are
            // handled in order on this one thread.
            while (_ReceiverAlive)
            {
                try
                {
                    // The port can be closed or set to null from another thread, so it is checked
                    // on every pass.
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        // Drains every byte that is waiting before the thread sleeps again.
                        while (_SerialPort != null && _SerialPort.BytesToRead > 0)
                        {
                            _SerialPort_DataReceived(null, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions, such as a read on a port that was just closed, are logged, and
                    // the loop keeps running.
                    if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
                // The 20 ms pause limits both CPU use and receive latency.
                Thread.Sleep(20);
            }
        }
        /// <summary>
        /// Configures the HighLevelDriver, specific Serial Port configuration
        /// </summary>
        /// <param name="config"></param>
        internal override void Configure(ConfigBase config)
        {
            // The base stores ChannelOpenTimeout before the type check, so a wrong configuration
            // throws but leaves that timeout changed and _Config unchanged.
            base.Configure(config);

            if (config.Type != ConfigBase.ConfigurationType.Serial)
            {
                throw new System.ArgumentException(
                    "Wrong configuration type!",
                    config.ToString());
            }
            _Config = ((ConfigSerial)config);
        }

        internal override void RemoteBaudRateChanged(BaudRate remoteRate)
        {
            try
            {
                // If the port is open, the receiver thread is stopped first so it cannot read
                // while the port is closed and reconfigured.
                if (_SerialPort != null && _SerialPort.IsOpen)
                {
                    StoppReceiverThread();
                    _SerialPort.Close();
                    // A fixed 500 ms pause comes between closing and reopening at the new rate.
                    Thread.Sleep(500);
                }

                if (_SerialPort == null)
                {
                    // With no port yet, a port is only created at the new rate; it stays closed
                    // until OpenPhysical runs.
                    CreatePort((int)remoteRate);
                }
                else
                {
                    // A port that exists but is closed is opened here at the new rate, so this
                    // branch also reopens a port closed earlier.
                    _SerialPort.BaudRate = (int)remoteRate;
                    _SerialPort.Open();
                    _SerialPort.DiscardInBuffer();
                    _SerialPort.DiscardOutBuffer();
                    StartReceiverThread();
                }
            }
            catch (Exception ex)
            {
                // Failures go only to the debug log; callers get no error, and the port may be
                // left closed.
                SystemDebugLog.WriteLine("HldSerial: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the serial port ! 
        /// </summary>
        internal override void ClosePhysical(bool delayed)
        {
            // The receiver thread is stopped before the port closes so that no read runs against a
            // closing port.
            if (_ReceiverAlive)
            {
                _ReceiverAlive = false;
                _ReceiverThread.Join(new TimeSpan(0, 0, 0, 2));
                _ReceiverThread = null;
            }

            if (delayed)
            {
                _Log.Write("Starting timer to close the port");
                // A one-shot System.Threading.Timer fires after 1 ms on a pool thread and calls
                // ClosePhysical(false); this call returns before the port is actually closed.
                new Timer(new TimerCallback(ClosePortDelayTimer), this, 1, Timeout.Infinite);
            }
            else
            {
                _Log.Write("Closing the port now");             
                if (_SerialPort != null && _SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    // Setting the port to null makes CarrierAvailable report true, and the next
                    // OpenPhysical creates a new port object.
                    _SerialPort = null;
                }
            }
        }
        private static void ClosePortDelayTimer(object state)
        {
            HighLevelDriverSerialPort highLevelDriverSerialPort = state as HighLevelDriverSerialPort;
            // The timer passes the driver as state; any other object is ignored.
            if (highLevelDriverSerialPort != null) highLevelDriverSerialPort.ClosePhysical(false);
        }

        /// <summary>
        /// Writes a string to the serial port provider ! 
        /// </summary>
        /// <param name="text"></param>
        internal override void WriteString(string text)
        {
            _Log.Write("Writing String: " + text);

            // When the port is closed the text is only logged and then dropped;
            // SerialPort.Write(string) encodes with the port's Encoding, which is ASCII by
            // default.
            if (_SerialPort != null && _SerialPort.IsOpen)
            {
                _SerialPort.Write(text + "\r\n");
            }
        }

        /// <summary>
        /// Writes a frame to the serial port provider ! 
        /// </summary>
        /// <param name="frame"></param>
        internal override void WriteFrame(HighLevelFrame frame)
        {
            if (_SerialPort != null && _SerialPort.IsOpen)
            {
                // SetCRC changes the caller's frame, and GetBinaryFrame then escapes the frame and
                // wraps it in delimiters.
                frame.SetCRC();
                byte[] data = frame.GetBinaryFrame();
                _Log.Write("Writing Frame " + frame.ToString(), data, SystemLog.CssClass.SendFrame);
                _SerialPort.Write(data, 0, data.Length);
            }
            else
            {
                _Log.WriteError("Can not write frame, serial port not open");
            }
        }

        /// <summary>
        /// Initiate to put received frames to the client. 
        /// If not transmitted caused by closed port initiate for logging
        /// </summary>
        internal override void PutReceivedFrameToClient()
        {
            // With the port closed, the queued frames stay in _FrameArrayList and only an error is
            // logged.
            if (_SerialPort != null && _SerialPort.IsOpen)
            {
                FrameCollection localFrameArrayList = new FrameCollection();
                // The queue is copied and cleared under the lock, and the events are raised after
                // it is released, so handlers run without holding the lock.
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
            else
            {
                _Log.WriteError("Frames not transmitted - Port already closed");
            }
        }
        #endregion Override Methods

    }
}
