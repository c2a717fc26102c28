/*
 * Drives one modem call on its own worker thread through TapiConnection, and takes commands
 * through auto-reset events. Instance returns the one shared object and updates the modem name and
 * phone number on later calls. Communication starts a thread running Start, which opens the
 * connection for the modem and then loops on WaitAny over the command events and the connection's
 * disconnect, call-waiting and data events. Each signalled command runs MakeCall, Accept, Hangup
 * or Transmit on the worker. Results reach callers only through ConnectionStateChanged and
 * DataReceived, which are invoked on the worker. The loop ends when EndThreadEvent is set, and the
 * connection is disposed on the way out.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Drivers
{
    public class TapiThread
    {
        #region Eventhandlers
        /// <summary>
        /// Both events are raised synchronously on the worker thread, so a slow handler delays the
        /// next command and the next received data.
        /// </summary>
        public event ConnectionStateChangedDelegate ConnectionStateChanged;
        public event DataReceivedDelegate DataReceived;
        #endregion Eventhandlers

        #region build in Events
        /// <summary>
        /// EndThreadEvent and the four command events after ThreadFinishedEvent are the handles
        /// that Start's loop waits on; Set one from any thread to make the worker act. Because they
        /// are auto-reset, a command set twice before the worker waits again runs only once.
        /// ThreadFinishedEvent is not among the handles Start waits on.
        /// </summary>
        private AutoResetEvent _EndThreadEvent = new AutoResetEvent(false);
        private AutoResetEvent _ThreadFinishedEvent = new AutoResetEvent(false);
        private AutoResetEvent _MakeCallEvent = new AutoResetEvent(false);
        private AutoResetEvent _AcceptEvent = new AutoResetEvent(false);
        private AutoResetEvent _HangupEvent = new AutoResetEvent(false);
        private AutoResetEvent _TransmitEvent = new AutoResetEvent(false);
        #endregion build in Events

        /// <summary>
        /// Start builds this array in a fixed order, and the index that WaitAny returns selects the
        /// switch case, so the order and the cases must change together. When several handles are
        /// signalled at once, WaitAny returns the lowest index, so the end request at index 0 wins
        /// over every other command.
        /// </summary>
        private WaitHandle[] _Commands;
        private TapiConnection _Connection;
        private string _PhoneNo = string.Empty;
        private string _ModemName = string.Empty;
        /// <summary>
        /// Outgoing bytes not yet sent, guarded by _TransmitLock. Null means nothing is pending.
        /// </summary>
        private byte[] _BytesToTransmit;
        private readonly object _TransmitLock = new object();
        /// <summary>
        /// All timeouts are in milliseconds, as WaitAny and WaitOne take them. MakeCall waits up to
        /// 50000 ms (50 s) for Connected or Disconnected, and Accept and Hangup wait up to 20000 ms
        /// each. The receive and transmit values are copied to TapiConnection only when Start opens
        /// the line.
        /// </summary>
        private int _MakeCallTimeOut = 50000;
        private int _AcceptTimeOut = 20000;
        private int _HangUpTimeOut = 20000;
        private int _DataReceivedTimeOut = 1;
        private int _DataTransmitTimeOut = 5000;

        /// <summary>
        /// The single shared instance, created by Instance. DisposeLibary signals this object's
        /// EndThreadEvent.
        /// </summary>
        private static TapiThread _TapiThread;

        #region properties

        #region Connected
        /// <summary>
        /// Set true only when MakeCall or Accept sees Connected while a ConnectionStateChanged
        /// handler is attached. While it is false, Transmit drops its bytes and Hangup does
        /// nothing.
        /// </summary>
        private bool _IsConnected;
        public bool IsPhoneControllerLibaryConnected
        {
            get
            {
                return _IsConnected;
            }
            set
            {
                _IsConnected = value;
            }
        }
        #endregion Connected

        #region BytesToTransmit
        /// <summary>
        /// Setting appends to the bytes not yet sent, so a second write before the worker
        /// transmits does not replace the first. Transmit takes and clears them.
        /// </summary>
        public byte[] BytesToTransmit
        {
            // Returns the pending buffer itself, without the lock. It reads null once Transmit has
            // taken the bytes.
            get
            {
                return _BytesToTransmit;
            }
            set
            {
                lock (_TransmitLock)
                {
                    // Concat copies both arrays into a new one, so adding 3 bytes to 5 pending
                    // gives a new 8-byte buffer. Setting null while nothing is pending leaves the
                    // buffer null; setting null while bytes are pending throws from Concat.
                    _BytesToTransmit = _BytesToTransmit == null ? value : _BytesToTransmit.Concat(value).ToArray();
                }
            }
        }
        #endregion BytesToTransmit

        #region PhoneNumber
        /// <summary>
        /// MakeCall reads this when it dials, so a number changed through Instance before
        /// MakeCallEvent is set is the number that gets dialled.
        /// </summary>
        private string PhoneNumber
        {
            get
            {
                return _PhoneNo;
            }
            set
            {
                _PhoneNo = value;
            }
        }
        #endregion PhoneNumber

        #region ModemName
        /// <summary>
        /// Read only when Start opens the connection, so a change made through Instance after the
        /// worker has started does not affect the open line.
        /// </summary>
        private string ModemName
        {
            get
            {
                return _ModemName;
            }
            set
            {
                _ModemName = value;
            }
        }
        #endregion ModemName

        #region Events
        public AutoResetEvent EndThreadEvent
        {
            get
            {
                return _EndThreadEvent;
            }
        }

        public AutoResetEvent ThreadFinishedEvent
        {
            get
            {
                return _ThreadFinishedEvent;
            }
        }

        /// <summary>
        /// Setting MakeCallEvent makes the worker dial PhoneNumber, AcceptEvent answers a call,
        /// HangupEvent hangs up, and TransmitEvent sends the pending bytes.
        /// </summary>
        public AutoResetEvent MakeCallEvent
        {
            get
            {
                return _MakeCallEvent;
            }
        }

        public AutoResetEvent AcceptEvent
        {
            get
            {
                return _AcceptEvent;
            }
        }

        public AutoResetEvent HangupEvent
        {
            get
            {
                return _HangupEvent;
            }
        }

        public AutoResetEvent TransmitEvent
        {
            get
            {
                return _TransmitEvent;
            }
        }
        #endregion Events

        #region TimeOuts

        #region MakeCallTimeOut
        private int MakeCallTimeOut
        {
            get
            {
                return _MakeCallTimeOut;
            }
            set
            {
                _MakeCallTimeOut = value;
            }
        }
        #endregion MakeCallTimeOut

        #region AcceptTimeOut
        private int AcceptTimeOut
        {
            get
            {
                return _AcceptTimeOut;
            }
            set
            {
                _AcceptTimeOut = value;
            }
        }
        #endregion AcceptTimeOut

        #region HangUpTimeOut
        private int HangUpTimeOut
        {
            get
            {
                return _HangUpTimeOut;
            }
            set
            {
                _HangUpTimeOut = value;
            }
        }
        #endregion HangUpTimeOut

        #region DataReceivedTimeOut
        private int DataReceivedTimeOut
        {
            get
            {
                return _DataReceivedTimeOut;
            }
            set
            {
                _DataReceivedTimeOut = value;
            }
        }
        #endregion DataReceivedTimeOut

        #region DataTransmitTimeOut
        private int DataTransmitTimeOut
        {
            get
            {
                return _DataTransmitTimeOut;
            }
            set
            {
                _DataTransmitTimeOut = value;
            }
        }
        #endregion DataTransmitTimeOut

        #endregion TimeOuts

        #endregion properties

        #region Constructors

        /// <summary>
        /// Creates the object on the first call. Later calls keep the same object, its events and
        /// any running worker, and only replace the modem name and phone number.
        /// </summary>
        public static TapiThread Instance(string modemName,string phoneNumber)
        {
            if (_TapiThread == null)
            {
                _TapiThread = new TapiThread(modemName,phoneNumber);
            }
            else
            {
                _TapiThread.ModemName = modemName;
                _TapiThread.PhoneNumber = phoneNumber;
            }
            return _TapiThread;
        }

        /// <summary>
        /// Only stores the names; no connection is opened until Start runs on the worker.
        /// </summary>
        private TapiThread(string modemName,string phoneNumber)
        {
            ModemName = modemName;
            PhoneNumber = phoneNumber;

            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }
        }
        #endregion Constructors

        #region High Level Methods

        #region MakeCall
        /// <summary>
        /// Blocks the worker until the connection reports Connected or Disconnected, or until
        /// MakeCallTimeOut passes, and no other command is handled in the meantime. On Connected it
        /// reports Connected. On Disconnected or timeout, DisposeLibary reports Disconnected and
        /// ends the worker loop, so another attempt needs a new Communication call.
        /// </summary>
        private void MakeCall()
        {
            // Index 0 is Connected and index 1 is Disconnected; the switch below depends on this
            // order.
            WaitHandle[] connectEvents =
			            new WaitHandle[]
				            {_Connection.ConnectedEvent,
                        _Connection.DisconnectedEvent
				            };

            _Connection.MakeCall(PhoneNumber);

            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.MakeCall: " + PhoneNumber);
            }
            // The true argument is exitContext, which makes the wait leave the synchronization
            // context first.
            switch (WaitHandle.WaitAny(connectEvents, MakeCallTimeOut, true))
            {
                case 0:
                    //Connected
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.MakeCall out Connected: " + GetHashCode().ToString());
                    }
                    if (ConnectionStateChanged != null)
                    {
                        IsPhoneControllerLibaryConnected = true;
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Connected, DisconnectReasons.Undefined));
                    }
                    break;
                case 1:
                    //Disconnected
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.MakeCall() We got disconnected 1: " + _Connection.GetDisconnectedReasons().ToString());
                    }
                    IsPhoneControllerLibaryConnected = false;
                    DisposeLibary();
                    break;

                case WaitHandle.WaitTimeout:
                    //Timeout
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.MakeCall() We got disconnected Timeout: " + _Connection.GetDisconnectedReasons().ToString());
                    }
                    IsPhoneControllerLibaryConnected = false;
                    DisposeLibary();
                    break;
            }
        }
        #endregion MakeCall

        #region Accept
        /// <summary>
        /// Waits up to AcceptTimeOut in the same way as MakeCall. Here, however, a Disconnected
        /// result or a timeout is reported directly, without DisposeLibary, so the worker keeps
        /// running and can accept or dial again.
        /// </summary>
        private void Accept()
        {
            WaitHandle[] acceptEvents =
								new WaitHandle[]
								{
									_Connection.ConnectedEvent,
                  _Connection.DisconnectedEvent
								};

            _Connection.Accept();

            switch (WaitHandle.WaitAny(acceptEvents, AcceptTimeOut, true))
            {
                case 0:
                    if (ConnectionStateChanged != null)
                    {
                    IsPhoneControllerLibaryConnected = true;
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Connected, DisconnectReasons.Undefined));
                    }
                    break;
                case 1:
                    if (ConnectionStateChanged != null)
                    {
                    IsPhoneControllerLibaryConnected = false;
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Disconnected, DisconnectReasons.Undefined));
                    }
                    break;
                case WaitHandle.WaitTimeout:
                    if (ConnectionStateChanged != null)
                    {
                    IsPhoneControllerLibaryConnected = false;
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Disconnected, DisconnectReasons.Undefined));
                    }
                    break;
            }
        }
        #endregion Accept

        #region Hangup
        /// <summary>
        /// Does nothing unless connected. The flag is cleared right after HangUp and before the
        /// wait, so Transmit drops bytes from that point on. If DisconnectedEvent arrives within
        /// HangUpTimeOut and a handler is attached, DisposeLibary reports Disconnected and ends the
        /// loop. On timeout only the flag is cleared, and the worker keeps running.
        /// </summary>
        private void Hangup()
        {
            if (IsPhoneControllerLibaryConnected)
            {
                _Connection.HangUp();
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod());
                }
                IsPhoneControllerLibaryConnected = false;
                if (_Connection.DisconnectedEvent.WaitOne(HangUpTimeOut, true))
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.HangUp() We got disconnected: " + _Connection.GetDisconnectedReasons().ToString());
                    }
                    if (ConnectionStateChanged != null)
                    {
                        IsPhoneControllerLibaryConnected = false;
                        DisposeLibary();
                    }
                }
                else
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.HangUp() We got disconnected: " + _Connection.GetDisconnectedReasons().ToString());
                    }
                    IsPhoneControllerLibaryConnected = false;
                }
            }
        }
        #endregion Hangup

        #region Transmit
        /// <summary>
        /// Takes and sends all bytes set through BytesToTransmit since the last Transmit. Set the
        /// property before signalling TransmitEvent, because the worker reads it only when it
        /// wakes. Nothing is sent while not connected, and the taken bytes are dropped then.
        /// </summary>
        private void Transmit()
        {
            byte[] bytes;
            // Taking and clearing the buffer under the same lock as the setter means bytes set
            // after this point wait for the next TransmitEvent instead of being lost.
            lock (_TransmitLock)
            {
                bytes = _BytesToTransmit;
                _BytesToTransmit = null;
            }
            if (IsPhoneControllerLibaryConnected && bytes != null)
            {
                _Connection.Transmit(bytes);
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.Transmit" + ByteArrayToString(bytes));
                }
            }
        }
        #endregion Transmit

        #region Start
        /// <summary>
        /// Runs on the worker thread started by Communication. A GARLENORTapiException or an
        /// invalid modem name ends the worker with a Disconnected report; no other exception type
        /// is caught here. The finally block disposes the connection on every exit path.
        /// </summary>
        private void Start()
        {
                try
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.Start ModemName: " + ModemName);
                    }
                    bool isRun = true;

                    _Connection = TapiConnection.GetConnection(ModemName);

                    _Commands =
                        new WaitHandle[]
				            {
					            _EndThreadEvent,
					            _MakeCallEvent,
					            _AcceptEvent,
					            _HangupEvent,
					            _TransmitEvent,
					            _Connection.DisconnectedEvent,
					            _Connection.CallWaitingEvent,
					            _Connection.DataReceivedEvent
				            };

                    if (_Connection != null)
                    {
                        _Connection.ReceiveTimeout = DataReceivedTimeOut;
                        _Connection.TransmitTimeout = DataTransmitTimeOut;
                    }

                    while (isRun)
                    {
                        // Waits with no timeout, so the worker sleeps until some handle is
                        // signalled.
                        switch (WaitHandle.WaitAny(_Commands))
                        {
                            case 0:
                                isRun = false;
                                break;
                            case 1:
                                MakeCall();
                                break;
                            case 2:
                                Accept();
                                break;
                            case 3:
                                Hangup();
                                break;
                            case 4:
                                Transmit();
                                break;
		
                            case 5:
                                DisconnectReasons reason = _Connection.GetDisconnectedReasons();
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.Start() We got disconnected: " + reason.ToString());
                                }
                                // DisposeLibary runs on this same thread. It sets EndThreadEvent,
                                // so the loop exits right after it.
                                DisposeLibary();
                                break;

                            // A waiting incoming call is only reported here; answering it takes a
                            // separate AcceptEvent.
                            case 6:
                                if (ConnectionStateChanged != null)
                                {
                                    ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.CallWaiting, DisconnectReasons.Undefined));
                                }
                                break;

                            // When there is no DataReceived subscriber, GetReceivedData is not
                            // called, so the data is not read from the connection.
                            case 7:
                                if (DataReceived != null)
                                {
                                    DataReceived(this, new DataReceivedArgs(_Connection.GetReceivedData()));
                                }
                                break;
                        }
                    }
                    return;
                }

                catch (GARLENORTapiException)
                {
                    // In this branch the connected flag is cleared only when a handler is
                    // attached, unlike the invalid-name branch below.
                    if (ConnectionStateChanged != null)
                    {
                        IsPhoneControllerLibaryConnected = false;
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Disconnected, DisconnectReasons.Undefined));
                    }
                    return;
                }
                catch (TapiConnection.InvalidLineDeviceNameException)
                {
                    // As in the GARLENORTapiException branch, the handler is invoked only when
                    // someone subscribes.
                    IsPhoneControllerLibaryConnected = false;
                    if (ConnectionStateChanged != null)
                    {
                        ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Disconnected, DisconnectReasons.Undefined));
                    }
                    return;
                }
                finally
                {
                    // Runs after the loop ends and after each handled exception, so the line is
                    // released on every return from Start.
                    if (_Connection != null)
                    {
                        _Connection.Dispose();
                    }
                }
        }
        #endregion Start
        #endregion High Level Methods

        #region StringToByteArray
        /// <summary>
        /// Keeps only the low byte of each char, so chars above 255 are truncated; "AB" gives {65,
        /// 66}.
        /// </summary>
        private byte[] StringToByteArray(string s)
        {
            byte[] ret = new byte[s.Length];
            int count = 0;
            foreach (char c in s)
            {
                ret[count] = (byte)c;
                count++;
            }
            return ret;
        }
        #endregion StringToByteArray

        #region ByteArrayToString
        /// <summary>
        /// Maps each byte to the char with the same code, so {65, 66} gives "AB". The result is
        /// built by repeated string concatenation.
        /// </summary>
        private string ByteArrayToString(byte[] bytes)
        {
            string ret = "";
            foreach (byte lB in bytes)
            {
                ret += ((char)lB).ToString();
            }
            return ret;
        }
        #endregion ByteArrayToString

        #region DisposeLibary
        /// <summary>
        /// Asks the worker loop to stop by setting EndThreadEvent, then reports Disconnected. It
        /// runs on the worker itself, so the loop ends once this returns.
        /// </summary>
        private void DisposeLibary()
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            // _TapiThread is the shared instance, so the loop being ended is the one waiting on
            // that object's EndThreadEvent. When it is null, nothing is set and no event is
            // raised.
            if (_TapiThread != null)
            {
                _TapiThread.EndThreadEvent.Set();

                if (ConnectionStateChanged != null)
                {
                    ConnectionStateChanged(this, new ConnectionStateChangedArgs(ConnectionState.Disconnected, DisconnectReasons.Undefined));
                }
                
            }
            else
            {
                if(Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "TapiThread.DisposeLibary() ther is no tapi instance !!!");
                }
            }
        }
        #endregion DisposeLibary

        /// <summary>
        /// Each call starts another worker thread running Start. The thread is background, so it
        /// does not keep the process alive, and it runs at Highest priority.
        /// </summary>
        public void Communication()
        {
            Thread _ThreadCommunication;

            _ThreadCommunication = new Thread(new ThreadStart(this.Start));
            _ThreadCommunication.IsBackground = true;
            _ThreadCommunication.Name = this.ToString();
            _ThreadCommunication.Priority = System.Threading.ThreadPriority.Highest;
            _ThreadCommunication.Start();
        }

        #region SetDynamincProperties
        /// <summary>
        /// Reads optional timeout overrides, in milliseconds, by key name. Each key is converted in
        /// its own try block, so a bad value skips only that key and is logged. Negative values and
        /// missing keys leave the current value unchanged. The receive and transmit values reach
        /// the connection only when Start opens it, so they must be set before Communication.
        /// </summary>
        public void SetDynamicProperties(Hashtable hashtable)
        {
            if (hashtable != null)
            {
                try
                {
                    if (hashtable.ContainsKey("MakeCallTimeOut"))
                    {
                        // Convert.ToInt32 accepts strings and numbers alike: "30000" sets 30000
                        // ms, "-1" leaves 50000 in place, and "abc" throws FormatException, which
                        // the catch below logs.
                        int temp = Convert.ToInt32(hashtable["MakeCallTimeOut"]);
                        if (temp >= 0)
                        {
                            _MakeCallTimeOut = temp;
                        }
                    }
                }
                catch
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "Error while setting MakeCallTimeOut");
                    }
                }

                try
                {
                    if (hashtable.ContainsKey("AcceptTimeOut"))
                    {
                        int temp = Convert.ToInt32(hashtable["AcceptTimeOut"]);
                        if (temp >= 0)
                        {
                            _AcceptTimeOut = temp;
                        }
                    }
                }
                catch
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "Error while setting AcceptTimeOut");
                    }
                }

                try
                {
                    if (hashtable.ContainsKey("DataReceivedTimeOut"))
                    {
                        int temp = Convert.ToInt32(hashtable["DataReceivedTimeOut"]);
                        if (temp >= 0)
                        {
                            _DataReceivedTimeOut = temp;
                        }
                    }
                }
                catch
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "Error while setting DataReceivedTimeOut");
                    }
                }
            }

            try
            {
                if (hashtable.ContainsKey("DataTransmitTimeOut"))
                {
                    int temp = Convert.ToInt32(hashtable["DataTransmitTimeOut"]);
                    if (temp >= 0)
                    {
                        _DataTransmitTimeOut = temp;
                    }
                }
            }
            catch
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "Error while setting DataTransmitTimeOut");
                }
            }
            try
            {
                if (hashtable.ContainsKey("HangUpTimeOut"))
                {
                    int temp = Convert.ToInt32(hashtable["HangUpTimeOut"]);
                    if (temp >= 0)
                    {
                        _HangUpTimeOut = temp;
                    }
                }
            }
            catch
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "Error while setting HangUpTimeOut");
                }
            }
        }
        #endregion SetDynamincProperties
    }

}
