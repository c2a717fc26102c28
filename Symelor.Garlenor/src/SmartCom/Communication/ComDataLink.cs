/*
 * Runs one link to a programming device (PD), with two instances looked up by index, and turns
 * driver callbacks into the connected, disconnected, signal, event and Legic-data events. Connect
 * opens the driver's port. USB goes straight to a setup frame; other drivers first walk an AT
 * command sequence in _Driver_TextReceived, then switch to frame mode and send the setup frame.
 * Incoming frames arrive through _Driver_FrameReceived. Layer 2 management frames (setup reply,
 * disconnect, null, NC, ACK) are handled there, and the rest are raised as events. A one-shot
 * connection timeout timer is re-armed on every received frame and disconnects when it fires.
 * _DataLinkState is shared between these paths, the timer callbacks and the disconnect and monitor
 * threads.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Security;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Data link to the programming device.
	/// </summary>
	// INTERNAL
	internal class ComDataLink
	{
		#region Events
		internal event DataLinkConnectedDelegate          DataLinkConnected;      // Raised when a carrier is correctly established
		internal event DataLinkDisconnectedDelegate       DataLinkDisconnected;   // Raised when the data link is closed by the operator or by any other obligatory event
		internal event DataLinkSignalReceivedDelegate     DataLinkSignalReceived;
		internal event DataLinkEventReceivedDelegate      DataLinkEventReceived;
        internal event DataLinkLegicDataReceivedDelegate  DataLinkLegicDataReceived;
		#endregion

		#region Properties
		/// <summary>
		/// True when bit 2 (value 4) is set in the protocol word taken from the last SETUP frame;
		/// false before any SETUP has arrived.
		/// </summary>
		internal bool ConnectedPdIsInternal
		{
			get { return (_SupportedProtocols & 4) > 0; }
		}

		internal int MaxPayloadLength
		{
			// HighLevelFrame.MaxPayloadLength is static, so both instances see the value set by
			// whichever one most recently handled a SETUP frame.
			get { return HighLevelFrame.MaxPayloadLength; }
		}
		#endregion

		#region Members

		/// <summary>
		/// Handshake progress. The AT states lead through the text-mode dialog in
		/// _Driver_TextReceived to FrameModeStarted, then Connected once a compatible SETUP reply
		/// comes back. Disconnecting lasts until the peer answers a DISC frame or the retry thread
		/// forces a close.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private enum DataLinkState
		{
			Disconnected		= 0,
			SendingAT			= 1,
			SendingAT2			= 2,
			SendingATE			= 3,
			SendingATI0			= 4,
			SendingATS			= 5,
			FrameModeStarted	= 6,
			Connected			= 7,
			Disconnecting		= 8,
			ClosingPort			= 9,
		}

		private const int _ActualMajorProtocolValue = 4;
		/// <summary>
		/// Starts as Disconnected, the enum's zero value, and the constructor sets it explicitly as
		/// well.
		/// </summary>
		private DataLinkState                   _DataLinkState          = new DataLinkState();
		protected SystemLog                     _Log;

		protected int                           _Instance;

		private ConfigBase                      _Configuration = null;
		private ErZeQuattro						_CryptoContainer = null;
		private HighLevelDriver                 _Driver;

		/// <summary>
		/// Connection timeout in seconds. FeedTimeOutTimer turns it into milliseconds and adds the
		/// driver's offset.
		/// </summary>
		private int                             _TimeOutTime;
		private int                             _RemoteBaudRate;

		private Timer                           _ConnectionTimeoutTimer = null;
		private Timer                           _SetupTimeoutTimer = null;
		private Thread                          _DisconnectThread;
		private Timer                           _ChannelOpenTimeoutTimer = null;

		/// <summary>
		/// Counts both AT restarts and setup frame sends. StartAtCommunication resets it, and
		/// SendInitialSetup and RetryConnectionSetup give up once it exceeds the driver's
		/// SetupConnectionRetries.
		/// </summary>
		private int                             _NbSetupRetries;
		private const int                       DefaultTimeoutTime = 30;

		/// <summary>
		/// Holds exactly two instances, indexes 0 and 1. Timer callbacks receive the index as their
		/// state and find their instance through this table.
		/// </summary>
		private static ComDataLink[]            _This = null;

		/// <summary>
		/// Kept so that an ACK with an error value can resend the same object; SendFrame's counter
		/// then keeps climbing toward its limit.
		/// </summary>
		private HighLevelFrame                  _LastSentFrame = null;

		private Thread                          _DriverMonitor;
		/// <summary>
		/// Loop flag for DriverMonitorThread; clearing it ends the loop after the current sleep.
		/// </summary>
		private bool							_DriverMonitorAlive;

		private bool                            _VersionConflict;

		/// <summary>
		/// Protocol bit word read from the PD's SETUP frame.
		/// </summary>
		private ushort                          _SupportedProtocols;
		#endregion

		internal ConfigBase Configuration
		{
			get { return _Configuration; }
		}

		internal ErZeQuattro CryptoContainer
		{
			get { return _CryptoContainer; }
		}

		internal HighLevelDriver Driver
		{
			get { return _Driver; }
		}

		/// <summary>
		/// Get an instance of DataLink
		/// </summary>
		/// <returns>Instance of DataLink</returns>
		internal static ComDataLink GetInstance(int instance)
		{
			// The table is built on first use with instances 0 and 1. Any other index throws from
			// the array access.
			if (_This == null)
			{
				_This = new ComDataLink[2];
				for (int index = 0; index < 2; index++)
				{
					_This[index] = new ComDataLink(index);
				}
			}

			return _This[instance];
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private ComDataLink(int instance)
		{
			_Instance = instance;
			// The instance number is set first because ToString, used for the log name, prints it.
			_Log = new SystemLog(instance, ToString());
			_Driver = null;
			_TimeOutTime = DefaultTimeoutTime;      // Default Timeout time
			_Configuration = null;
			_LastSentFrame = null;                  // Out-Of-Range, will be set by first call to SendFrame

			_DataLinkState = DataLinkState.Disconnected;
			_DisconnectThread = null;
		}

		/// <summary>
		/// Send the given Signal
		/// </summary>
		/// <param name="signalToSend"></param>
		internal void SendSignal(Signal signalToSend)
		{
			HighLevelFrame signalFrame;

			if (signalToSend.AckNeeded)
			{
			    // Signals that need an acknowledgement go as Signal frames, which the peer ACKs.
			    // Otherwise they go as DirectSignal frames, which get no ACK, as the receive path
			    // here shows.
			    signalFrame = new HighLevelFrame(HighLevelFrame.typeDescriptor.Signal, signalToSend.GetBinarySignal());
			}
			else
			{
			    signalFrame = new HighLevelFrame(HighLevelFrame.typeDescriptor.DirectSignal, signalToSend.GetBinarySignal());
			}
			SendFrame(signalFrame);
		}

		/// <summary>
		/// Send a HighLevelFrame with reset timeout
		/// </summary>
		/// <param name="frame">HighLevelFrame to be send</param>
		internal void SendFrame(HighLevelFrame frame)
		{
			// Resend counter
            frame.SentCounter++;

			// SentCounter lives on the frame, so a separator line marks only the first
			// transmission and not the resends.
			if (frame.SentCounter == 1)
			{
				_Log.WriteSeparatorLine();
			}

			// A frame is written at most five times. The sixth attempt tears the link down
			// instead. The DISC frame Disconnect sends is a new frame with its own counter
			// starting at 1.
			if (frame.SentCounter > 5)
			{
				// No connection
				Disconnect(ConnectionEventArgs.EventReason.RemoteNotAvailable, false);
				return;
			}
			else if (frame.SentCounter > 1)
			{
				// resend
				_Log.Write("sending Frame " + frame.SentCounter + ". time");
			}

			// Save the frame (for ACK error)
			_LastSentFrame = frame;

			// Send it
			_Driver.WriteFrame(frame);
        }

		internal bool ChangeConnectionTimeouts(ushort interval, byte nullFrameNb)
		{
			if (_DataLinkState == DataLinkState.Connected)
			{
				// Send change frame
				_Log.Write("Sending NC, interval="+interval+" NullFrames:"+nullFrameNb);
                // Four-byte management payload: a command byte, a ushort interval and a byte
                // count. This matches what the NC case in HandleLayer2Frame reads after the
                // command byte.
                byte[] frame = new byte[4];
				int index = 0;
                SystemLib.ByteToArray  (frame, ref index, 5);
                SystemLib.UShortToArray(frame, ref index, interval);
                SystemLib.ByteToArray  (frame, ref index, nullFrameNb);
				HighLevelFrame framechange = new HighLevelFrame(HighLevelFrame.typeDescriptor.Management, frame);
				// The local timeout becomes interval × count seconds, e.g. 10 × 3 = 30 s. The
				// timer is re-armed before the frame is written.
				_TimeOutTime = interval * nullFrameNb;
				FeedTimeOutTimer();
				_Driver.WriteFrame(framechange);
				return true;
			}
			// Alert and give up
			_Log.Write("Can not send NC Frame: not connected");
			return false;
		}

		internal bool ChangeConnectionTimeoutsToDefault()
		{
			// 10 × 3 gives a 30 s timeout, the same as DefaultTimeoutTime.
			return ChangeConnectionTimeouts(10, 3);
		}


		/// <summary>
		/// Trys to connect with default DataLinkDriver
		/// </summary>
		[DebuggerNonUserCode()]
		internal void Connect(ConfigBase config)
		{
			// The driver comes from the configuration by instance index and replaces any driver
			// from an earlier Connect.
			_Driver = config.GetDriver(_Instance);
			_Configuration = config;

			// Debug helper
			if (_Driver.GetType() == typeof(HighLevelDriverCF))
			{
				// A CF driver skips the handshake, the timers and the handler wiring, and is
				// reported connected at once.
				_Log.Write("Connected with a CF Card");
				SystemDebugLog.WriteLine("Connected with a CF Card");
				FireDataLinkConnectedEvent(true);
				return;
			}


			_VersionConflict = false;


			// Removing before adding keeps handlers from being subscribed twice when Connect runs
			// again on the same driver.
			_Driver.FrameReceived          -= _Driver_FrameReceived;
			_Driver.TextReceived		   -= _Driver_TextReceived;
			_Driver.OpenPhysicalResult     -= _Driver_OpenPhysicalResult;
			_Driver.CarrierNotAvailable    -= _Driver_CarrierNotAvailable;

			_Driver.FrameReceived          += _Driver_FrameReceived;
			_Driver.TextReceived		   += _Driver_TextReceived;
			_Driver.OpenPhysicalResult     += _Driver_OpenPhysicalResult;

            _Driver.CarrierNotAvailable += _Driver_CarrierNotAvailable;

			_Log.Write("connecting...");
			// One-shot timer for opening the channel. The first received frame or AT reply
			// disposes it; if it fires first, the link is disconnected.
			_ChannelOpenTimeoutTimer = new Timer(ChannelOpenTimeoutEvent, _Instance, _Driver.ChannelOpenTimeout, -1/*no period*/);

			// Default timeout
			_TimeOutTime = DefaultTimeoutTime;
			// Arms the connection timeout with the 30 s default until the PD's SETUP reply
			// supplies its own value.
			FeedTimeOutTimer();

            // Get the baudrate to try to
            _RemoteBaudRate = config.DefaultBaudRate;

			// Open the serial port
			bool OpenSucceded = false;
			try
			{
				OpenSucceded = _Driver.OpenPhysical((HighLevelDriver.BaudRate)_RemoteBaudRate);
			}
			catch (SmartComException sx)
			{
				// Only a missing carrier is reported to subscribers. Other SmartComException
				// causes return silently.
				if (sx.cause == SmartComException.ExceptionID.HldCarrierNotAvailable)
				{
					_Log.WriteError("Carrier not available");
					FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
				}
				return;
			}
			catch (Exception x)
			{
				// Any other exception is only logged. OpenSucceded stays false, so no handshake
				// starts.
				_Log.WriteException(x);
			}

			if (OpenSucceded)
			{
				// USB goes directly to frame mode and the setup frame. Other drivers begin with
				// the AT text dialog.
				if (_Driver.GetType() == typeof(HldUsb))
				{
					_Driver.Mode = HighLevelDriver.EnumMode.FrameMode;
					_NbSetupRetries = 0;
					SendInitialSetup();
				}
				else
				{
					StartAtCommunication();
				}
            }
		}

		private void StartAtCommunication()
		{
			// Send "AT" to get the link really up
			_NbSetupRetries = 0;
			// Text mode has to be set before "AT" is written, and the state changes only after the
			// write. Replies are matched against this state in _Driver_TextReceived.
			_Driver.Mode = HighLevelDriver.EnumMode.TextMode;
			_Driver.WriteString("AT");
			_DataLinkState = DataLinkState.SendingAT;
		}


		/// <summary>
		/// Send the connection setup command to the PD
		/// </summary>
		internal void SendInitialSetup()
		{
			// With SetupConnectionRetries = 2, calls with the counter at 0, 1 and 2 send a frame
			// and the call at 3 gives up. Giving up closes the port, reports RemoteNotAvailable
			// and stops the timeout timer.
			if (_NbSetupRetries > _Driver.SetupConnectionRetries)
			{
				// No connection
				if (_SetupTimeoutTimer != null)
				{
					_SetupTimeoutTimer.Dispose();
					_SetupTimeoutTimer = null;
				}
				_Driver.ClosePhysical(true);
				_Log.Write("No connection was established - giving up.");
				FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.RemoteNotAvailable);
				StoppTimeOutTimer();
				return;
			}

			// Fields are written in order through ArrayIndex. Each SystemLib call advances the
			// index by the size of what it writes.
			byte[] frame = new byte[17];
			int ArrayIndex = 0;

			// Set request bit in PD info byte
			ushort SupportedProtocols = (ushort)PdInfo.Protocols.MultipleKeyplans|
										(ushort)PdInfo.Protocols.EncryptionSupport;

			// The reduced-menu bit is requested only when the configuration asks for that menu
			// mode.
			if (_Configuration.ProgrammerMenuMode == ConfigBase.ProgrammerMenuModes.ReducedExos)
				SupportedProtocols |= (ushort)PdInfo.Protocols.ReducedExos;

			ushort PdInfoValue = (ushort)PdInfo.Infos.CSVmode;


			// SmartCom major version
			SystemLib.ByteToArray  (frame, ref ArrayIndex, 2);
			// SmartCom minor version
			SystemLib.UShortToArray(frame, ref ArrayIndex, PdInfoValue);
			// SmartCom tramslation-block length
			SystemLib.UShortToArray(frame, ref ArrayIndex, _Configuration.FrameLength);
            // Supported communication options
            SystemLib.UShortToArray(frame, ref ArrayIndex, SupportedProtocols);

			// Version of software component
			SystemLib.UShortToArray(frame, ref ArrayIndex, 257);

			// Create a session salt for the key exchange protocol
			_CryptoContainer = new ErZeQuattro();
			// A new container is made on every setup attempt, and its session salt goes at the end
			// of the frame. The container stays reachable through CryptoContainer afterwards.
			SystemLib.ArrayToArray(frame, ref ArrayIndex, _CryptoContainer.GenerateSessionSalt());

			// Create new Setup frame
			HighLevelFrame setupFrame = new HighLevelFrame(HighLevelFrame.typeDescriptor.Management, frame);

			// Send it
			SendFrame(setupFrame);
            // The counter goes up only after a frame has been sent, so the limit check at the top
            // counts completed sends.
            _NbSetupRetries++;
		}

		/// <summary>
		/// Assumes that the driver is a phycical port using BaudRate to start Listening
		/// </summary>
		internal void Listen()
		{
			// Only FrameReceived is subscribed here, and the port is opened with the baud rate
			// kept from the last Connect.
			_Driver.FrameReceived          += _Driver_FrameReceived;
			_Log.Write("listening...");
			try
			{
				_Driver.OpenPhysical((HighLevelDriver.BaudRate)_RemoteBaudRate);
			}
			catch (SmartComException sx)
			{
				if (sx.cause == SmartComException.ExceptionID.HldCarrierNotAvailable)
				{
					_Log.WriteError("Carrier not available");
					FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
				}
				return;
			}
			catch (Exception x)
			{
				_Log.WriteException(x);
			}
		}

		/// <summary>
		/// Terminate the DataLink is waitForAnswer=true first set substate=disconnecting and wait for a Frame to disconnect
		/// </summary>
		/// <param name="waitForAnswer"></param>
		internal void Disconnect(ConnectionEventArgs.EventReason reason, bool waitForAnswer)
		{
			// Without a driver, nothing is sent and subscribers get CarrierNotAvailable directly.
			if (_Driver != null)
			{
				_Log.Write("disconnecting...");
				// The state must be Disconnecting before the DISC frame goes out.
				// HandleLayer2Frame uses it to tell the PD's ACK or DISC reply apart from a
				// disconnect the PD started.
				_DataLinkState = DataLinkState.Disconnecting;
				// Send Disconnect to other side (do not wait for FrameSent event since faster)
				SendDisconnectFrame();
				// When waiting, the close happens later: in HandleLayer2Frame when the ACK or DISC
				// arrives, or in DisconnectThread after its retries. Only one such thread runs at
				// a time.
				if (waitForAnswer)
				{
					// Send disconnect und starte dann thread, welcher auf die Antwort wartet bzw. nochmals disconnected sendet
 					if (_DisconnectThread == null)
					{
						_DisconnectThread = new Thread(new ThreadStart(DisconnectThread));
						_DisconnectThread.Name = "Disconnector";
						_DisconnectThread.IsBackground = true; // sonst vom mc.exe nicht terminierbar
						_DisconnectThread.Priority = ThreadPriority.Lowest; // disconnect thread low priority, da evt. auf main-thread warten soll
						_DisconnectThread.Start();
					}
					// Das Schliessen wird im Thread selbst angestossen
				}
				else
				{
					// A short pause between writing the DISC frame and closing the port.
					Thread.Sleep(12);
					// Close driver and inform about event
					CloseDriver();
					StoppTimeOutTimer();
					// Drivers that delay the disconnected notification get SignalHangUP set
					// instead of the event being raised here.
					if (!_Driver.DelayForDisconnected)
					{
						FireDataLinkDisconnectedEvent(reason);
					}
					else
					{
						if (_Driver != null)
							_Driver.SignalHangUP = true; // CF card
					}
				}

			}
			else
			{
				_Log.Write("No default driver selected");
				FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
			}
			// Runs on every path, including when there is no driver, so a pending setup or retry
			// timer cannot restart the handshake after a disconnect.
			if (_SetupTimeoutTimer != null)
			{
				_SetupTimeoutTimer.Dispose();
				_SetupTimeoutTimer = null;
			}
		}

		private void CloseDriver()
		{
			if (_Driver != null)
			{
				// CarrierNotAvailable stays subscribed. Only the three handlers added by Connect
				// are removed before the port closes.
				_Driver.FrameReceived -= _Driver_FrameReceived;
				_Driver.TextReceived -= _Driver_TextReceived;
				_Driver.OpenPhysicalResult -= _Driver_OpenPhysicalResult;
				_Driver.ClosePhysical(true);
			}
		}

		private void DisconnectThread()
		{
			SystemLog _Log = new SystemLog(0, "DisconnectThread");
			// The counter starts at 1 and rises after each 500 ms sleep. DISC is resent at counts
			// 2 to 10, and at 11 (about 5.5 s) the close is forced. The loop ends as soon as the
			// state leaves Disconnecting.
			int disctry = 1;
			while(_DataLinkState == ComDataLink.DataLinkState.Disconnecting)
			{
				Thread.Sleep(500);

				disctry++;

				if (_DataLinkState == ComDataLink.DataLinkState.Disconnecting)
				{
					if (disctry > 10)
					{
						_Log.Write("Forcing Disconnect");
						// The forced close passes false, so Disconnect starts no further thread.
						Disconnect(ConnectionEventArgs.EventReason.RemoteNotAvailable, false);		// hier auf false um rekursion zu vermeiden
					}
					else
					{
						_Log.Write("Resending Disconnect: #"+disctry);
						SendDisconnectFrame();
					}
				}
			}
		}

		private void SendDisconnectFrame()
		{
			byte[] ByteArray = new byte[1];
			ByteArray[0] = 3; // disconnect
			HighLevelFrame DiscFrame = new HighLevelFrame(HighLevelFrame.typeDescriptor.Management, ByteArray);
			SendFrame(DiscFrame);
		}

		/// <summary>
		/// COmmunication management over Layer 2
		/// </summary>
		/// <param name="frame"></param>
		private void HandleLayer2Frame(HighLevelFrame frame)
		{
			// The command code is the first byte after the frame header of the unescaped frame.
			// Index moves past it, so the NC and ACK cases read their fields straight after it.
			byte[] FrameData = frame.GetUnescapedBinaryFrame(false);
			int Index = HighLevelFrame.LengthOfHeader;
			byte Command = SystemLib.ArrayToByte(FrameData, ref Index);

			switch((HighLevelFrame.Layer2Commands)Command)
			{
				// Initial setup
				case HighLevelFrame.Layer2Commands.SmartComSetup:
				{
					_Log.Write("SETUP frame received");
					// SETUP fields are read in this order: protocol word, maximum payload, PD info
					// word, then major and minor protocol bytes.
					Index = HighLevelFrame.Index_l2_CommandCode + 1;

					_SupportedProtocols = SystemLib.ArrayToUShort(FrameData, ref Index);

					// Max Payload length for HighLevel frame
					HighLevelFrame.MaxPayloadLength = SystemLib.ArrayToUShort(FrameData, ref Index);
					ushort PdInfoData = SystemLib.ArrayToUShort(FrameData, ref Index);
					// Bits 1 to 4 of the info word give a multiplier of 30 s. For example, info
					// 0x0006 gives (0x0006 >> 1) & 0x0F = 3, so 90 s; a multiplier of 0 leaves
					// only the driver's offset on the timer.
					_TimeOutTime = ((PdInfoData >> 1) & 0x0F) * DefaultTimeoutTime;

					byte ProtocolMajor = SystemLib.ArrayToByte(FrameData, ref Index);
					byte ProtocolMinor = SystemLib.ArrayToByte(FrameData, ref Index);

					bool MultipleContacts = (PdInfoData & (ushort)PdInfo.Infos.multipleContacts) > 0;

					_Log.Write("Setup Param: Payload length=" +
						HighLevelFrame.MaxPayloadLength
						+ " TimeoutTime=" + _TimeOutTime
						+ " Info=" + ProtocolMajor + "." + ProtocolMinor
						+ "Protocol=" + _SupportedProtocols.ToString("X4"));

					// A major version below 4 is rejected. The link disconnects and waits for an
					// answer, and the conflict is reported with the version as major + minor/100,
					// e.g. 3 and 12 become 3.12.
					if (ProtocolMajor < _ActualMajorProtocolValue)
					{
						_Log.WriteError("Incompatible Version of the PD-Protocol:");
						_Log.WriteError("Expected: >=" + _ActualMajorProtocolValue + ", received " + ProtocolMajor);
						Disconnect(ConnectionEventArgs.EventReason.ProtocolConflict, true);
						SmartComInterface.GetInstance().ShotProtocolConflict(new ProtocolConflictEventArgs(ProtocolMajor + ProtocolMinor / 100.0f, _ActualMajorProtocolValue));
					}
					else
					{
						// Multiple keyplans are allowed only when the PD does not set its
						// multiple-contacts bit.
						FireDataLinkConnectedEvent(!MultipleContacts);
						// Ok, connection setup has succeeded, kille timer
						if (_SetupTimeoutTimer != null)
						{
							_SetupTimeoutTimer.Dispose();
							_SetupTimeoutTimer = null;
						}
					}
					break;
				}
				// Disconnect
				case HighLevelFrame.Layer2Commands.Disconnect:
					_Log.Write("DISC frame received");
					// If this side sent DISC first, the PD's DISC is acknowledged and the port
					// closed. Otherwise the PD started the disconnect; this side answers with its
					// own DISC and closes when the PD's ACK arrives in the ACK case.
					if (_DataLinkState == DataLinkState.Disconnecting)
					{
						// DISC received OK, frame has been sent to PC
						SendAck(HighLevelFrame.Layer2ACKValues.OK);
						_DataLinkState = DataLinkState.ClosingPort;
						_Driver.FrameReceived -= _Driver_FrameReceived;
						if (!_Driver.DelayForDisconnected)
						{
							FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.RemoteDisconnected);
						}
						_Driver.ClosePhysical(true);
						StoppTimeOutTimer();
					}
					else
					{
						// PC lost connection or doesn't have enough time left
						_DataLinkState = DataLinkState.Disconnecting;
						SendDisconnectFrame();
					}
					break;

				// Null frame (empty frame)
				case HighLevelFrame.Layer2Commands.Null:
					_Log.Write("NULL frame received");
					// Null frames serve only as keep-alives. The timeout was already re-armed in
					// _Driver_FrameReceived, so only the ACK is left to send.
					SendAck(HighLevelFrame.Layer2ACKValues.OK);
					break;

				// Connection settings frame
				case HighLevelFrame.Layer2Commands.NC:
					// Same layout as ChangeConnectionTimeouts sends: interval × count gives the
					// new timeout in seconds.
					ushort interval		= SystemLib.ArrayToUShort(FrameData, ref Index);
					byte   nullframenbr	= SystemLib.ArrayToByte(FrameData, ref Index);
					_TimeOutTime = interval * nullframenbr;
					FeedTimeOutTimer();
					_Log.Write("NC Frame: new TimeoutTime: " + _TimeOutTime + " s");
					SendAck(HighLevelFrame.Layer2ACKValues.OK);
					break;

				// ACK frame
				case HighLevelFrame.Layer2Commands.Ack:
					// A value of 1 counts as success. Any other value triggers a resend of the
					// last frame.
					if (SystemLib.ArrayToByte(FrameData, ref Index) == 1)
					{
						// An ACK while Disconnecting completes the close, whichever side started
						// it.
						if (_DataLinkState == DataLinkState.Disconnecting)
						{
							_Log.Write("ACK for Disconnect received: ok");
							_Driver.FrameReceived -= _Driver_FrameReceived;
							if (!_Driver.DelayForDisconnected)
							{
								FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.RemoteDisconnected);
							}
							_Driver.ClosePhysical(true);
							StoppTimeOutTimer();
						}
						else
						{
							_Log.Write("ACK frame received: ok");
						}
					}
					else
					{
						_Log.WriteError("ACK error");
						// send last frame again
						if (_LastSentFrame != null)
						{
							_Log.Write("Resending frame");
							// Resending goes through SendFrame, so repeated error ACKs end in a
							// RemoteNotAvailable disconnect after five writes of the frame.
							SendFrame(_LastSentFrame);
						}
						else
						{
							_Log.Write("No frame to write");
						}
					}
					break;
				// All others
				default:
                    _Log.Write(">>>>>>>>> unhandled layer 2 frame received", (int)Command);
					break;
			}
		}

		#region Timeout handling
		private void FeedTimeOutTimer()
		{
			if (_ConnectionTimeoutTimer == null)
			{
				// One-shot timer: due time in ms = driver offset + seconds × 1000, so 30 s with a
				// 500 ms offset gives 30500 ms. Long arithmetic keeps the product from overflowing
				// int.
				_ConnectionTimeoutTimer = new Timer(TimeOutTimerEvent, _Instance, _Driver.ConnectionTimeOutTimeOffset + _TimeOutTime * 1000L, -1L/*no period*/);
			}
			else
			{
				try
				{
					_ConnectionTimeoutTimer.Change(_Driver.ConnectionTimeOutTimeOffset + _TimeOutTime * 1000L, -1L/*no period*/);
				}
				catch
				{
					// If the timer can no longer be changed, it is dropped. The next feed creates
					// a new one.
					StoppTimeOutTimer();
				}
			}
		}

		private void StoppTimeOutTimer()
		{
			if (_ConnectionTimeoutTimer != null)
			{
				_Log.Write("Killing Timeout timer");
				_ConnectionTimeoutTimer.Dispose();
				_ConnectionTimeoutTimer = null;
			}
		}

		/// <summary>
		/// Method for killing ressources
		/// </summary>
		public void ReleaseTimeOutTimerRessources()
		{
			try
			{
				// Same as StoppTimeOutTimer but without logging, and it catches exceptions, since
				// it runs from timer callbacks.
				if (_ConnectionTimeoutTimer != null)
				{
					_ConnectionTimeoutTimer.Dispose();
					_ConnectionTimeoutTimer = null;
				}
			}
			catch(Exception ex)
			{
                SystemDebugLog.WriteLine("Exception in " + ToString() + ": " + ex.Message);
                _Log.WriteException(ex);
			}
		}

		private static void TimeOutTimerEvent(object state)
		{
			SystemLog.WriteStatic(Convert.ToInt32(state), "ComDataLink", "TimeOut-Timer shot -> Disconnecting");
			// The state object is the instance index boxed when the timer was made. The timer is
			// released after the disconnect so the next feed creates a new one.
			GetInstance(Convert.ToInt32(state)).Disconnect(ConnectionEventArgs.EventReason.RemoteNotAvailable, false);
			GetInstance(Convert.ToInt32(state)).ReleaseTimeOutTimerRessources();
		}

		private static void ChannelOpenTimeoutEvent(object state)
		{
			SystemLog.WriteStatic(Convert.ToInt32(state), "ComDataLink", "ChannelOpenTimeout shot -> Disconnecting");
			// This releases the connection timeout timer. The channel-open timer field is left as
			// it is.
			GetInstance(Convert.ToInt32(state)).Disconnect(ConnectionEventArgs.EventReason.RemoteNotAvailable, false);
			GetInstance(Convert.ToInt32(state)).ReleaseTimeOutTimerRessources();
		}

		private static void TimeOutSetupEvent(object state)
		{
			SystemLog.WriteStatic(Convert.ToInt32(state), "ComDataLink", "Setup-TimeOut-Timer shot");
			// Each firing sends the setup frame again and counts toward the retry limit.
			GetInstance(Convert.ToInt32(state)).SendInitialSetup();
		}

		private void SendAck(HighLevelFrame.Layer2ACKValues ackValue)
		{
			_Log.Write("Sending ACK, code", ackValue.ToString());
			// Two-byte management payload: the ACK command code and the result value.
			byte[] ByteArray = new byte[2];
			ByteArray[0] = 1; // ACK-Kommando
			ByteArray[1] = (byte) ackValue;
			HighLevelFrame ackFrame = new HighLevelFrame(HighLevelFrame.typeDescriptor.Management, ByteArray);
			_Driver.WriteFrame(ackFrame);
		}

		#endregion

		#region Driver Events
		private void _Driver_OpenPhysicalResult(bool connected)
		{
			// In this asynchronous open path, a success always leads into the AT dialog, even for
			// drivers that Connect would otherwise send straight to frame mode.
			if (connected)
			{
				_Log.Write("OpenPhysicalResult returned true");
				StartAtCommunication();
			}
			else
			{
				_Log.Write("OpenPhysicalResult returned false");
				FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
			}
		}

		private void _Driver_FrameReceived(HighLevelFrame frame)
		{
			// For every frame, reset the Timeout timer
			FeedTimeOutTimer();

			// First frame received, killl timer
			if (_ChannelOpenTimeoutTimer != null)
			{
				// The first frame of any kind, even one with a bad checksum, cancels the
				// channel-open timeout.
				_ChannelOpenTimeoutTimer.Dispose();
				_ChannelOpenTimeoutTimer = null;
			}

			// If CRC fails, ask for repeat
			if (!frame.CheckCRC())
			{
				_Log.WriteError("Checksum error in received frame");
				// A CRC error ACK goes back only for frame types that are acknowledged or managed.
				// Other corrupt frames are only logged and dropped.
				if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.Management ||
					frame._TypeField == (byte)HighLevelFrame.typeDescriptor.Signal ||
					frame._TypeField == (byte)HighLevelFrame.typeDescriptor.DirectSignal)
				{
			    SendAck(HighLevelFrame.Layer2ACKValues.CRCError);
				}
				else
				{
					_Log.WriteError("Unkown Frame");
				}
				return;
			}

			// Connection already available, so just go on
			if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.Management)
			{
				HandleLayer2Frame(frame);
			}
			// Command frame
			else if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.Signal)
			{
				SendAck(HighLevelFrame.Layer2ACKValues.OK);			// rt dont leave it out or you have to do it before CheckCRC
				FireDataLinkSignalReceived(Signal.GetSignalCommand(frame), frame.GetUnescapedBinaryFrame(false));
			}
			else if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.DirectSignal)
			{
				// DirectSignal frames are passed on without an ACK, matching how SendSignal
				// chooses this type for signals that need none.
				FireDataLinkSignalReceived(Signal.GetSignalCommand(frame), frame.GetUnescapedBinaryFrame(false));
			}
			else if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.Event)
			{
				FireDataLinkEventReceived(Signal.GetSignalCommand(frame), frame.GetUnescapedBinaryFrame(false));
			}
            // Response to information request
            else if (frame._TypeField == (byte)HighLevelFrame.typeDescriptor.LegicCommand)
            {
                // The payload alone is passed on, not the whole unescaped frame as for signals and
                // events.
                FireLegicResponseReceived(frame);
            }
			// All the others
			else
			{
				_Log.Write(">>>>>>>>> unhandled frame received", frame._TypeField.ToString());
			}
        }
        #endregion

		public override string ToString()
		{
			return "ComDataLink #0x" + _Instance.ToString("x");
		}

		#region Fire Events

		protected void FireDataLinkConnectedEvent(bool multipleKeyplansAllowed)
		{
			// Each connect starts a new monitor thread. The flag is set before Start so the loop
			// runs at least once.
			_DataLinkState = DataLinkState.Connected;
			_DriverMonitorAlive = true;
			_DriverMonitor = new Thread(new ThreadStart(DriverMonitorThread));
			_DriverMonitor.Name = "Driver Monitor";
			_DriverMonitor.IsBackground = true;
			_DriverMonitor.Priority = ThreadPriority.Lowest; // monitor thread low priority
			_DriverMonitor.Start();

			if (DataLinkConnected != null)
			{
				ConnectionEventArgs e = new ConnectionEventArgs(ConnectionEventTypes.Connected, multipleKeyplansAllowed);
				// The connected event is handed to EventThread with its argument. Disconnected and
				// data events are invoked directly on the calling thread.
				new EventThread(DataLinkConnected, new object[] {e});
			}
		}

		protected void FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason reason)
		{
			// Clearing the flag ends the monitor loop after its current 3 s sleep at most.
			if (_DriverMonitorAlive)
				_DriverMonitorAlive = false; // exit

			_DataLinkState = DataLinkState.Disconnected;
			// Waits up to 500 ms for the disconnect thread, then drops the reference so a later
			// Disconnect with waiting can start a new one.
			if (_DisconnectThread != null && _DisconnectThread.IsAlive)
			{
				_DisconnectThread.Join(500);
				_DisconnectThread = null;
			}
			if (DataLinkDisconnected != null)
			{
				DataLinkDisconnected(reason);
			}
			else
			{
				_Log.WriteError("DataLinkDisconnected not subscribed!");
			}
		}

		protected void FireDataLinkSignalReceived(Signal.CommandCode command, byte[] frame)
		{
			if (DataLinkSignalReceived != null)
			{
				DataLinkSignalReceived(command, frame);
			}
			else
			{
				_Log.WriteError("No eventhandler for DataLinkSignalReceived defined");
			}
		}

		protected void FireDataLinkEventReceived(Signal.CommandCode command, byte[] frame)
		{
			if (DataLinkEventReceived != null)
			{
				DataLinkEventReceived(command, frame);
			}
			else
			{
				_Log.WriteError("No eventhandler for DataLinkEventReceived defined");
			}
		}

        protected void FireLegicResponseReceived(HighLevelFrame frame)
        {
            if (DataLinkLegicDataReceived != null)
            {
                DataLinkLegicDataReceived(frame.Payload);
            }
            else
            {
                _Log.WriteError("No eventhandler for DataLinkLegicDataReceived defined");
            }
        }
		#endregion

		/// <summary>
		/// Switches to frame mode (changing the baud rate if required) and sends the setup
		/// </summary>
		private static void TimerReopenPort(object state)
		{
			int instance = Convert.ToInt32(state);
			SystemLog.WriteStatic(instance, "ComDataLink", "TimerReopenPort shot");
			// Runs from the timer armed after the AT&S reply. The port is switched to frame mode,
			// at the new baud rate if one is configured, before the setup frame goes out.
			if (GetInstance(instance).Configuration.BaudRateChangeRequired)
			{
				SystemLog.WriteStatic(instance, "ComDataLink", "The baud rate changes");
				GetInstance(Convert.ToInt32(state)).ChangeBaudrate((HighLevelDriver.BaudRate)GetInstance(Convert.ToInt32(state)).Configuration.CommunicationBaudRate);
			}
			else
			{
				SystemLog.WriteStatic(instance, "ComDataLink", "No need to change the baud rate");
				GetInstance(instance).Driver.Mode = HighLevelDriver.EnumMode.FrameMode;
			}
			GetInstance(instance).SendInitialSetup();
		}

		internal void ChangeBaudrate(HighLevelDriver.BaudRate rate)
		{
			// The driver is told the new remote rate before frame mode is set.
			_Driver.RemoteBaudRateChanged(rate);
			_Driver.Mode = HighLevelDriver.EnumMode.FrameMode;
		}

		/// <summary>
		/// Retries the connection setup
		/// </summary>
		private static void TimerRetryConnectionSetup(object state)
		{
			SystemLog.WriteStatic(Convert.ToInt32(state), "ComDataLink", "TimerRetryConnectionSetup shot");
			GetInstance(Convert.ToInt32(state)).RetryConnectionSetup();
		}

		internal void RetryConnectionSetup()
		{
			// Send initial setup (again)
			_Driver.PurgeBuffers();

			// Same limit as SendInitialSetup. A version conflict flag changes the reason reported
			// to subscribers.
			if (_NbSetupRetries > _Driver.SetupConnectionRetries)
			{
				// No connection
				if (_SetupTimeoutTimer != null)
				{
					_SetupTimeoutTimer.Dispose();
					_SetupTimeoutTimer = null;
				}
				_Driver.ClosePhysical(true);
				_Log.Write("No connection was established - giving up.");

				if (_VersionConflict)
				{
					FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.PdVersionConflict);
                }
                else
                {
					FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.RemoteNotAvailable);
				}
				StoppTimeOutTimer();
			}
			else
			{
				// A retry restarts the AT dialog from its first state without resetting the
				// counter.
				_Driver.Mode = HighLevelDriver.EnumMode.TextMode;
				_DataLinkState = DataLinkState.SendingAT;
				_Driver.WriteString("AT");
                _NbSetupRetries++;
			}
		}

		private void _Driver_CarrierNotAvailable()
		{
			// Frames are unsubscribed first so nothing is handled while the disconnect is reported
			// and the port closes.
			_Driver.FrameReceived -= _Driver_FrameReceived;
			_Log.Write("Carrier isn't available anymore");
			FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
			_Driver.ClosePhysical(true);
			StoppTimeOutTimer();
		}
		private void _Driver_TextReceived(string text)
		{
			if (Logger.IsOn)
			{
				string logText = "Text received: " + text + ", State: " + _DataLinkState.ToString();
				Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Verbose,
					logText);
			}
			switch (_DataLinkState)
			{
				// Physical connection is established, try to communicate
				case DataLinkState.SendingAT:
					// Any text reply while sending AT shows the channel is open, so the
					// channel-open timeout is cancelled.
					if (_ChannelOpenTimeoutTimer != null)
					{
						_ChannelOpenTimeoutTimer.Dispose();
						_ChannelOpenTimeoutTimer = null;
					}
					// catch e.g. exception
					if ((text.ToUpper().EndsWith ("OK"  )) ||
						(text.ToUpper().EndsWith("ERROR")))
					{
						// Replies ending in OK or ERROR both count as an answer. Other text makes
						// AT be sent again.
						_DataLinkState = DataLinkState.SendingAT2;
						_Driver.WriteString("AT");

					}
					else
					{
						_Driver.WriteString("AT");
					}
					break;
				case DataLinkState.SendingAT2:
					// In the second AT state, text that ends in neither OK nor ERROR is ignored.
					if ((text.ToUpper().EndsWith ("OK"  )) ||
					    (text.ToUpper().EndsWith("ERROR")))
					{
						_DataLinkState = DataLinkState.SendingATE;
						_Driver.WriteString("ATE0");
					}
					break;
	
				// At-Command returned, command echo off
				case DataLinkState.SendingATE:
							// Echo from driver
					if (text.ToUpper().EndsWith("ATE0"))
					{
					}
							// OK from command
					else if (text.ToUpper().EndsWith("OK"))
					{
						// Only a trailing OK moves on. A line ending in the echoed ATE0 is skipped
						// by the branch above, and ERROR schedules a full retry after 200 ms.
						_DataLinkState = DataLinkState.SendingATI0;
						_Driver.WriteString("ATI0");
					}
							// Error, try again
					else if (text.ToUpper().EndsWith("ERROR"))
					{
						_SetupTimeoutTimer = new Timer(TimerRetryConnectionSetup, _Instance, 200/*ms*/, -1);
					}
					else
					{
						_Log.Write("Unhandled text received: " + text);
					}
					break;
				// At-Command returned - communication name request
				case DataLinkState.SendingATI0:
					if (text.ToUpper().EndsWith("OK"))
					{
						_DataLinkState = DataLinkState.SendingATS;
						// The configured baud rate is appended only when a change is needed.
						if (_Configuration.BaudRateChangeRequired)
						{
							_Driver.WriteString("AT&S " + _Configuration.CommunicationBaudRate);
						}
						else
						{
							_Driver.WriteString("AT&S");
                        }
                    }
					else if (text.ToUpper().EndsWith("ERROR"))
					{
						_SetupTimeoutTimer = new Timer(TimerRetryConnectionSetup, _Instance, 200/*ms*/, -1);
					}
					else
					{
						_Log.Write("Unhandled text received but ok: " + text);
					}
					break;
				// At-Command returned - com name returned
				case DataLinkState.SendingATS:
					if (text.ToUpper().EndsWith("OK"))
					{
						// After OK, a 400 ms one-shot timer reopens the port in frame mode and
						// sends the setup frame. The timer is stored so Disconnect and the setup
						// reply can dispose it.
						_DataLinkState = DataLinkState.FrameModeStarted;
						// Pause, and open a port with a different baudrate
						_SetupTimeoutTimer = new Timer(TimerReopenPort, _Instance, 400/*ms*/, -1);
					}
					else if (text.ToUpper().EndsWith("ERROR"))
					{
						_SetupTimeoutTimer = new Timer(TimerRetryConnectionSetup, _Instance, 200/*ms*/, -1);
					}
					else
					{
						_Log.Write("Unhandled text received: " + text);
					}
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// Timed test for carrier availability
        /// </summary>
		private void DriverMonitorThread()
        {
            try
			{
                while (_DriverMonitorAlive)
                {
				Thread.Sleep(3000);
					// Polls every 3 s. On carrier loss, the disconnected event clears the loop
					// flag, then the port and the timeout timer are closed.
					if (!_Driver.CarrierAvailable)
					{
						_Log.Write("Carrier lost, disconnecting");
						FireDataLinkDisconnectedEvent(ConnectionEventArgs.EventReason.CarrierNotAvailable);
						_Driver.ClosePhysical(true);
						StoppTimeOutTimer();
					}
				}
			}
			catch (ThreadAbortException x)
			{
				if (Logger.IsOn)
				{
					Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Verbose,
						"Thread - caught ThreadAbortException - resetting.");
					Logger.LogCatch(MethodBase.GetCurrentMethod(), x);
				}
            }
        }

		/// <summary>
		/// Called by HighLevelDriver if driver has timed out, to set the datalink to disconnect mode
		/// </summary>
		public void FireDisconnectedEvent(ConnectionEventArgs.EventReason reason)
		{
			// Resets the state to Disconnected and raises the event without closing the driver or
			// stopping timers.
			FireDataLinkDisconnectedEvent(reason);
		}
    }
}
