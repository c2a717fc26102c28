/*
 * Drives a firmware download to a device over a serial or USB port, with one shared instance whose
 * `_UpdateState` field steers every callback. `Start` validates its inputs and picks a driver on
 * the caller's thread, then a background thread opens the port and waits briefly for a 'C' byte.
 * If that byte arrives, the file goes straight to the update handler. Otherwise an AT dialogue
 * (AT, ATE0, ATI0, ATI1) runs through `Driver_TextReceived`, sends AT**1, and after a delay
 * switches the remote baud rate and starts the transfer. A one-shot timeout timer, restarted on
 * each progress report, cancels stalled runs, and every finishing path returns the state to Idle.
 * `GetPdFirmwareVersion` reuses the same dialogue but stops after ATI0 and reports through
 * `FirmwareVersionRead`.
 */
using System;
using System.Text;
using System.Threading;

using Symelor.Garlenor.SmartCom;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Data;



namespace Symelor.Garlenor.SmartCom.Update
{
	public class PdFirmwareUpdate
	{
		public event UpdateProgressHandler UpdateProgress   = null;
		public event UpdateFinishedHandler UpdateFinished   = null;

		/// <summary>
		/// Raised with the version parsed from the ATI0 reply, or with null when the version-only
		/// dialogue times out or aborts.
		/// </summary>
		public event FirmwareVersionReadHandler FirmwareVersionRead = null;

		public delegate void FirmwareVersionReadHandler (PdFirmwareVersion versionOnPd);

		/// <summary>
		/// Milliseconds for the one-shot timeout timer. Both start paths assign it before arming
		/// the timer, so a value set through `TimeOutTime` only affects later re-arms.
		/// </summary>
		int m_TimeOutTime = c_DefaultTimeOut;
		private const int c_DefaultTimeOut = 8000;
		private const int m_DefaultTimeOutReadingFwVersion = 3000;
		/// <summary>
		/// Serves as both the registry section for the tuning values and the log category.
		/// </summary>
		private const string _c_RegistryKey = "Update";

		/// <summary>
		/// Backing field of the singleton returned by `GetInstance`.
		/// </summary>
		private static PdFirmwareUpdate  m_This = null;

		private IUpdate m_UpdateHandler = null;
		private HighLevelDriver m_Driver = null;

		private ConfigBase _Configuration = null;

		private string m_FileName = null;

		/// <summary>
		/// Read by the text, timer and delay callbacks to decide what to do next. It is changed
		/// only through `ChangeState`.
		/// </summary>
		private PdFirmwareUpdateState _UpdateState = PdFirmwareUpdateState.Idle;
		private PdFirmwareVersion m_FirmwareVersion = null;
		/// <summary>
		/// Version found in the update file, or null if the file has no marker. The device's
		/// version is checked against it.
		/// </summary>
		private PdFirmwareVersion _FileFirmwareVersion = null;
		/// <summary>
		/// Holds the last line received in the ATI1 state; nothing here interprets it.
		/// </summary>
		private string m_FirmwareCrc = null;

		private Thread _UpdateThread = null;
		private Timer m_TimeOutTimer = null;

		private bool _CheckFwCompatibility = false;
		/// <summary>
		/// True in `GetPdFirmwareVersion` and false after `CheckStartParams`. It ends the dialogue
		/// after ATI0 and suppresses `UpdateFinished`.
		/// </summary>
		private bool m_ReadFirmwareVersionOnly = false;
		private bool m_UseOldPdBoodLoader = false;



		/// <summary>
		/// Reads the whole file into memory and returns the 12 ASCII characters starting at the
		/// first "KEF_" marker. For example, a marker at offset 100 yields bytes 100 to 111. A
		/// missing file or no marker gives null. So does a marker closer than 12 bytes to the end,
		/// because `GetString` throws there and the exception is caught and logged.
		/// </summary>
		public static PdFirmwareVersion GetFileFirmwareVersion (string filePath)
		{
			try {
				if (System.IO.File.Exists (filePath)) {
					System.IO.FileInfo fileInfo = new System.IO.FileInfo (filePath);
					using (System.IO.FileStream stream = fileInfo.OpenRead ()) {
						byte[] bytes = new byte[fileInfo.Length];
						stream.Read (bytes, 0, bytes.Length);
						for (int i = 0; i < fileInfo.Length; ++i) {
							// Testing the first byte before decoding avoids building a string at
							// every offset.
							if (bytes[i] == 'K' && System.Text.ASCIIEncoding.ASCII.GetString (bytes, i, 4).Equals ("KEF_")) {
								stream.Close ();
								return new PdFirmwareVersion (System.Text.ASCIIEncoding.ASCII.GetString (bytes, i, 12));
							}
						}
						stream.Close ();
					}
				}
			}
			catch (Exception ex) {
				SystemDebugLog.WriteLine ("Exception in GetFileFirmwareVersion: " + ex.Message, _c_RegistryKey);
			}
			return null;
		}

		/// <summary>
		/// All callers share this one instance, so they share its state and its event
		/// subscriptions.
		/// </summary>
		public static PdFirmwareUpdate GetInstance ()
		{
			if (m_This == null) {
				m_This = new PdFirmwareUpdate ();
			}
			return m_This;

		}

		private PdFirmwareUpdate ()
		{
			// The handler's events are wired once here for the instance's lifetime. Its completion
			// reaches callers only through `m_UpdateHandler_UpdateFinished`.
			m_UpdateHandler = new XmodemSender ();

			m_UpdateHandler.UpdateFinished += new UpdateFinishedHandler (m_UpdateHandler_UpdateFinished);
			m_UpdateHandler.UpdateProgress += new UpdateProgressHandler (m_UpdateHandler_UpdateProgress);

			m_TimeOutTimer = null;

			// No one can have subscribed to `UpdateStateChanged` yet, so this only sets the field.
			ChangeState (PdFirmwareUpdateState.Idle);
		}





		/// <summary>
		/// Behaves the same as the two-argument `Start`: compatibility is checked.
		/// </summary>
		public void StartEmergencyUpdate (string fileName, ConfigBase config)
		{
			Start (fileName, config, true);
		}

		/// <summary>
		/// Validation and driver selection throw on the caller's thread before anything starts. The
		/// port work then runs on a background thread, so this returns at once and results arrive
		/// only through events.
		/// </summary>
		public void Start (string fileName, ConfigBase config, bool checkFwCompatibility)
		{
			CheckStartParams (fileName, config);

			_Configuration = config;

			// Read before the thread starts. It may be null, and is later passed to
			// `CheckCompatibility`.
			_FileFirmwareVersion = GetFileFirmwareVersion (fileName);
			_CheckFwCompatibility = checkFwCompatibility;

			if (UpdateFinished == null) {
				throw new Exception ("UpdateFinished has to be subscribed");
			}

			SystemDebugLog.WriteLine ("Params ok, File: " + fileName, _c_RegistryKey);
			_UpdateThread = new Thread (UpdateStarterThread);
			_UpdateThread.IsBackground = true;
			_UpdateThread.Name = "Update Starter Thread";
			_UpdateThread.Priority = ThreadPriority.Normal;
			_UpdateThread.Start ();
		}

		/// <summary>
		/// Set by the byte callback on the driver's side and polled by the starter thread.
		/// </summary>
		private bool _UpdateCodeReceived = false;

		/// <summary>
		/// Listens for a 'C' byte for loops times delay, by default 6 × 500 = 3000 ms. A 'C' means
		/// the device already waits for data, so the transfer starts directly. Otherwise the port
		/// is returned to text mode and the AT dialogue begins under an 8000 ms timeout.
		/// </summary>
		private void UpdateStarterThread ()
		{
			int destinationBaudRate = 0;
			SystemDebugLog.WriteLine ("Update Starter Thread Started");

			bool driverOpen = false;
			ChangeState (PdFirmwareUpdateState.OpeningPort);
			try {
				// The secondary rate is used only when all three hold: old-bootloader flag set,
				// the config's exact type is `ConfigUsb`, and a secondary rate is present.
				// Otherwise the primary rate is used.
				if (UseOldPdBoodLoader && (_Configuration.GetType () == typeof (ConfigUsb)) && (_Configuration.SecondaryUpdateBaudRate != null)) {
					destinationBaudRate = _Configuration.SecondaryUpdateBaudRate.Value;
				}
				else {
					destinationBaudRate = _Configuration.PrimaryUpdateBaudRate;
				}

				// An exception here leaves `driverOpen` false, which leads to the `PdNotFound`
				// report below.
				driverOpen = m_Driver.OpenPhysicalForPdUpdate ((HighLevelDriver.BaudRate)destinationBaudRate);
			}
			catch (Exception ex) {
				SystemDebugLog.WriteLine ("Error while opening port: " + ex.Message);
			}

			ChangeState (PdFirmwareUpdateState.CheckingForEmergencyUpdate);
			_UpdateCodeReceived = false;
			m_Driver.Mode = HighLevelDriver.EnumMode.DirectMode;
			// Direct mode plus this byte handler must be in place before the wait loop, or a 'C'
			// sent during the window would be missed.
			m_Driver.BinaryDataReceived += new BinaryDataReceivedDelegate (_Driver_DataReceived);
			if (driverOpen) {
				// Registry values fall back to the same defaults that `SetRegistryDefaults`
				// writes.
				int timeLoops = SystemRegistry.Read (_c_RegistryKey, "EmergencyUpdateTestLoops", 6);
				int testDelay = SystemRegistry.Read (_c_RegistryKey, "EmergencyUpdateTestDelay", 500);

				for (int i = 0; i < timeLoops; ++i) {
					Thread.Sleep (testDelay);
					if (_UpdateCodeReceived) {
						// Removing with a new delegate works because delegate equality compares
						// target and method. The byte handler is dropped before update mode takes
						// over the port.
						m_Driver.BinaryDataReceived -= new BinaryDataReceivedDelegate (_Driver_DataReceived);
						try {
							ChangeState (PdFirmwareUpdateState.Updating);
							m_Driver.Mode = HighLevelDriver.EnumMode.UpdateMode;
							m_UpdateHandler.StartUpdate (m_FileName, m_Driver as IUpdateDriver);
							SystemDebugLog.WriteLine ("Update Starter Thread Finished (1)");
						}
						catch (Exception ex) {
							SystemDebugLog.WriteLine (">>> " + ex.Message, _c_RegistryKey);
							new EventThread (UpdateFinished, new object[] { UpdateStatusCode.PdNotFound });
							if (m_TimeOutTimer != null) {
								m_TimeOutTimer.Dispose ();
								m_TimeOutTimer = null;
							}
							SystemDebugLog.WriteLine ("Update Starter Thread Finished (2)");
							ChangeState (PdFirmwareUpdateState.Idle);
						}
						return;
					}
				}
			}
			else {
				// The port could not be opened, so the run ends as `PdNotFound` without any
				// dialogue.
				new EventThread (UpdateFinished, new object[] { UpdateStatusCode.PdNotFound });
				SystemDebugLog.WriteLine ("Update Starter Thread Finished (3)");
				ChangeState (PdFirmwareUpdateState.Idle);
				return;
			}

			// No 'C' arrived within the window, so the normal path through the AT dialogue
			// follows.
			m_Driver.Mode = HighLevelDriver.EnumMode.TextMode;
			// The port was opened at the update rate. The driver is told to use the default rate
			// again only when the two differ.
			if (_Configuration.DefaultBaudRate != destinationBaudRate) {
				m_Driver.RemoteBaudRateChanged ((HighLevelDriver.BaudRate)_Configuration.DefaultBaudRate);
			}
			ChangeState (PdFirmwareUpdateState.AT1);
			m_Driver.TextReceived += new ReceivedTextDelegate (Driver_TextReceived);
			m_Driver.WriteString ("AT");
			//Timeout-Time is fixed
			m_TimeOutTime = c_DefaultTimeOut;
			// One-shot timer: it fires once after `m_TimeOutTime` unless `Change` re-arms it. The
			// state argument is not used by `UpdateTimeOut`.
			m_TimeOutTimer = new Timer (UpdateTimeOut, _UpdateState, m_TimeOutTime, Timeout.Infinite);
			SystemDebugLog.WriteLine ("Update Starter Thread Finished (4)");
		}

		private void _Driver_DataReceived (byte data)
		{
			SystemDebugLog.WriteLine ("Update Check, receiving data: 0x" + data.ToString ("X"));
			// Any received byte equal to 'C' marks the device as ready for the direct transfer.
			if (System.Convert.ToChar (data) == 'C') {
				_UpdateCodeReceived = true;
			}
		}

		public void Start (string fileName, ConfigBase config)
		{
			Start (fileName, config, true);

		}

		/// <summary>
		/// Opens the port at the default baud rate and runs the AT dialogue up to ATI0. It has no
		/// emergency-byte check and no USB reset. The result comes through `FirmwareVersionRead`:
		/// the parsed version on ATI0 "OK", or null on timeout or abort.
		/// </summary>
		public void GetPdFirmwareVersion (ConfigBase config)
		{
			if (_UpdateState != PdFirmwareUpdateState.Idle) {
				throw new Exception ("PdFirmwareUpdate handler not idle");
			}

			if (FirmwareVersionRead == null) {
				throw new ArgumentException ("FirmwareVersionRead must be subscribed");
			}

			// Exact type comparison, so a subclass of these configs is rejected as invalid.
			if (config.GetType () == typeof (ConfigSerialVirtual)) {
				m_Driver = new HighLevelDriverSerialPort (0, true);
			}
			else if (config.GetType () == typeof (ConfigSerial)) {
				m_Driver = new HighLevelDriverSerialPort (0, false);
			}
			else if (config.GetType () == typeof (ConfigUsb)) {
				m_Driver = new HldUsb (0);
			}
			else {
				throw new ArgumentException ("Invalid configuration:", config.ToString ());
			}

			_Configuration = config;
			m_Driver.Configure (config);
			try {
				m_Driver.OpenPhysical ((HighLevelDriver.BaudRate)config.DefaultBaudRate);
			}
			catch (Exception ex) {
				throw new Exception ("Error while opening port", ex);
			}

			m_ReadFirmwareVersionOnly = true;

			//transmition takes some time for 3 bytes, less than 10 ms each
			m_TimeOutTime = m_DefaultTimeOutReadingFwVersion;


			ChangeState (PdFirmwareUpdateState.AT1);
			m_Driver.TextReceived += new ReceivedTextDelegate (Driver_TextReceived);
			m_Driver.WriteString ("AT");
			//timeout is rather short!
			m_TimeOutTimer = new Timer (UpdateTimeOut, _UpdateState, m_TimeOutTime, Timeout.Infinite);
		}

		public void Cancel ()
		{
			Cancel (UpdateStatusCode.UserCancelled);
		}

		/// <summary>
		/// While `Updating`, only the handler is asked to stop; its `UpdateFinished` then closes
		/// the port and reports through `m_UpdateHandler_UpdateFinished`. In every other state the
		/// port is closed here, `status` is reported unless only the version is read, and the state
		/// returns to Idle. The timer is disposed in both cases.
		/// </summary>
		internal void Cancel (UpdateStatusCode status)
		{
			SystemDebugLog.WriteLine ("Canceling, State:" + _UpdateState.ToString (), _c_RegistryKey);
			if (_UpdateState == PdFirmwareUpdateState.Updating) {
				//try to cancel
				m_UpdateHandler.Cancel ();
			}
			else {
				SystemDebugLog.WriteLine ("Try to close physical Port", _c_RegistryKey);
				m_Driver.ClosePhysical (false);
				if ((UpdateFinished != null) && (!m_ReadFirmwareVersionOnly)) {
					SystemDebugLog.WriteLine ("Shot UpdateFinished event", _c_RegistryKey);
					UpdateFinished (status);
					SystemDebugLog.WriteLine ("UpdateFinished event handled", _c_RegistryKey);
				}
				else if (UpdateFinished == null) {
					SystemDebugLog.WriteLine ("UpdateFinished not called, is null", _c_RegistryKey);
				}
				else {
					SystemDebugLog.WriteLine ("UpdateFinished not called, only reading Firmware Version", _c_RegistryKey);
				}
				SystemDebugLog.WriteLine ("Idle again", _c_RegistryKey);
				ChangeState (PdFirmwareUpdateState.Idle);
			}

			if (m_TimeOutTimer != null) {
				SystemDebugLog.WriteLine ("Disposing Timeout-Timer", _c_RegistryKey);
				m_TimeOutTimer.Dispose ();
				m_TimeOutTimer = null;
			}
		}

		/// <summary>
		/// Throws before any state changes, so a rejected `Start` leaves the instance Idle. Each
		/// call replaces `m_Driver` with a new driver for the config's exact type, and resets the
		/// update handler.
		/// </summary>
		private void CheckStartParams (string fileName, ConfigBase config)
		{
			if (_UpdateState != PdFirmwareUpdateState.Idle) {
				SystemDebugLog.WriteLine ("Can not start, state: " + _UpdateState.ToString (), _c_RegistryKey);
				throw new Exception ("PdFirmwareUpdate handler not idle");
			}

			if (fileName == null) {
				throw new ArgumentException ("No valid filename");
			}
			m_FileName = fileName;

			if ((UpdateFinished == null) || (UpdateProgress == null)) {
				throw new ArgumentException ("Eventhandlers must be subscribed");
			}

			if (config.GetType () == typeof (ConfigSerialVirtual)) {
				SystemDebugLog.WriteLine ("Using Virtual Serial Driver: " + config.ToString (), _c_RegistryKey);
				m_Driver = new HighLevelDriverSerialPort (0, true);
				m_Driver.ClosePhysical (false);
			}
			else if (config.GetType () == typeof (ConfigSerial)) {
				SystemDebugLog.WriteLine ("Using Serial Driver: " + config.ToString (), _c_RegistryKey);
				m_Driver = new HighLevelDriverSerialPort (0, false);
				m_Driver.ClosePhysical (false);
			}
			else if (config.GetType () == typeof (ConfigUsb)) {
				SystemDebugLog.WriteLine ("Using USB Driver: " + config.ToString (), _c_RegistryKey);
				HldUsb driver = new HldUsb (0);
				// The USB driver is reset before configuring; the serial drivers are closed
				// instead.
				driver.ResetUsb ();
				m_Driver = driver;
			}
			else {
				SystemDebugLog.WriteLine ("Invalid Configuration: " + config.ToString (), _c_RegistryKey);
				throw new ArgumentException ("Invalid configuration:", config.ToString ());
			}

			m_Driver.Configure (config);

			m_ReadFirmwareVersionOnly = false;

			m_UpdateHandler.Reset ();
		}

		/// <summary>
		/// Ends a failed dialogue. It unsubscribes the text handler so later replies are ignored,
		/// stops the timer and reports `cause`. In version-only mode it reports a null version
		/// instead. `Start` has already ensured `UpdateFinished` is subscribed.
		/// </summary>
		private void Abort (UpdateStatusCode cause)
		{
			SystemDebugLog.WriteLine ("Aborting: " + cause.ToString (), _c_RegistryKey);
			m_Driver.TextReceived -= new ReceivedTextDelegate (Driver_TextReceived);
			if (m_TimeOutTimer != null) {
				m_TimeOutTimer.Dispose ();
				m_TimeOutTimer = null;
			}

			if (!m_ReadFirmwareVersionOnly) {
				SystemDebugLog.WriteLine ("Shooting UpdateFinished Event", _c_RegistryKey);
				UpdateFinished (cause);
				SystemDebugLog.WriteLine ("UpdateFinished Event handled", _c_RegistryKey);
			}
			else if (FirmwareVersionRead != null) {
				new EventThread (FirmwareVersionRead, new object[] { null });
			}

			ChangeState (PdFirmwareUpdateState.Idle);

			m_Driver.ClosePhysical (true);
		}

		/// <summary>
		/// Runs on a timer thread once the timeout elapses without a re-arm. In version-only mode
		/// it reports a null version first. `Cancel` then closes the port, or stops the handler if
		/// the transfer is running.
		/// </summary>
		private void UpdateTimeOut (Object state)
		{
			SystemDebugLog.WriteLine ("Timeout timer shot!", _c_RegistryKey);

			if (m_ReadFirmwareVersionOnly) {
				if (FirmwareVersionRead != null) {
					SystemDebugLog.WriteLine ("Shooting FirmwareVersionRead Event", _c_RegistryKey);
					FirmwareVersionRead (null);
					SystemDebugLog.WriteLine ("FirmwareVersionRead Event handled", _c_RegistryKey);
				}
				else {
					SystemDebugLog.WriteLine ("FirmwareVersionRead handler is null!", _c_RegistryKey);
				}
			}
			Cancel (UpdateStatusCode.TimeOut);
		}

		/// <summary>
		/// Fires after the `UpdateStartDelay` registry delay (default 800 ms) that follows AT**1.
		/// It does nothing if a timeout or cancel has already left the Reconnecting state. The
		/// remote rate becomes 38400 for a serial config or the old bootloader, otherwise 125000. A
		/// failure to switch, or to start the transfer, is reported as `PdNotFound`.
		/// </summary>
		private void UpdateStartDelay (Object state)
		{
			SystemDebugLog.WriteLine ("Starting the update", _c_RegistryKey);
			if (_UpdateState != PdFirmwareUpdateState.Reconnecting) {
				return;
			}
			if (m_TimeOutTimer != null) {
				m_TimeOutTimer.Change (m_TimeOutTime, Timeout.Infinite);
			}

			if (_Configuration.GetType () == typeof (ConfigSerial)) {
				//was already set to this speed
				m_Driver.RemoteBaudRateChanged (HighLevelDriver.BaudRate.BAUDRATE_38400);
			}
			else if (UseOldPdBoodLoader) {
				// The old bootloader keeps 38400 even over USB.
				m_Driver.RemoteBaudRateChanged (HighLevelDriver.BaudRate.BAUDRATE_38400);
			}
			else {
				try {
					m_Driver.RemoteBaudRateChanged (HighLevelDriver.BaudRate.BAUDRATE_125000);
				}
				catch {
					//state is idle, also timeout timer is done
					//call event that process has failed
					UpdateFinished (UpdateStatusCode.PdNotFound);
					if (m_TimeOutTimer != null) {
						m_TimeOutTimer.Change (Timeout.Infinite, Timeout.Infinite);
						m_TimeOutTimer.Dispose ();
						m_TimeOutTimer = null;
					}
					ChangeState (PdFirmwareUpdateState.Idle);
					return;
				}
			}

			//enter update mode and start transfering

			if (m_TimeOutTimer != null) {
				// Re-armed after the rate change so the switch's duration does not eat into the
				// transfer's timeout.
				m_TimeOutTimer.Change (m_TimeOutTime, Timeout.Infinite);
			}

			// Update mode must be set before `StartUpdate` hands the driver to the handler.
			m_Driver.Mode = HighLevelDriver.EnumMode.UpdateMode;

			try {
				ChangeState (PdFirmwareUpdateState.Updating);
				m_UpdateHandler.StartUpdate (m_FileName, m_Driver as IUpdateDriver);

			}
			catch (Exception ex) {
				SystemDebugLog.WriteLine (">>> " + ex.Message, _c_RegistryKey);
				UpdateFinished (UpdateStatusCode.PdNotFound);
				if (m_TimeOutTimer != null) {
					m_TimeOutTimer.Dispose ();
					m_TimeOutTimer = null;
				}
				m_Driver.ClosePhysical (true);
				ChangeState (PdFirmwareUpdateState.Idle);
			}


		}

		/// <summary>
		/// State machine for the AT dialogue; replies are compared case-insensitively. In AT1, one
		/// unexpected line gets a second AT in AT2, where another unexpected line aborts. A banner
		/// ending in WELCOME repeats AT in AT1 and is ignored later. A clean run goes AT, OK →
		/// ATE0, OK → ATI0, version, OK → ATI1, crc, OK → AT**1.
		/// </summary>
		private void Driver_TextReceived (string text)
		{
			SystemDebugLog.WriteLine (_UpdateState.ToString () + ", Text received: " + text, _c_RegistryKey);
			switch (_UpdateState) {
			case PdFirmwareUpdateState.AT1:
				if (text.ToUpper ().CompareTo ("AT") == 0) {
					//echo on 
					SystemDebugLog.WriteLine ("Echo received", _c_RegistryKey);
				}
				else if (text.ToUpper ().CompareTo ("OK") == 0) {
					ChangeState (PdFirmwareUpdateState.ATE);
					m_Driver.WriteString ("ATE0");
				}
				else if (text.ToUpper ().EndsWith ("WELCOME")) {
					// The banner does not change the state, so the device gets another AT without
					// using up the single retry.
					m_Driver.WriteString ("AT");
				}
				else {
					// Any other line uses up the one retry, so the next unexpected line aborts.
					ChangeState (PdFirmwareUpdateState.AT2);
					m_Driver.WriteString ("AT");
				}
				break;
			case PdFirmwareUpdateState.AT2:
				if (text.ToUpper ().CompareTo ("AT") == 0) {
					//another echo??
				}
				else if (text.ToUpper ().CompareTo ("OK") == 0) {
					ChangeState (PdFirmwareUpdateState.ATE);
					m_Driver.WriteString ("ATE0");
				}
				else if (text.ToUpper ().EndsWith ("WELCOME")) {
					//another welcome, ignored
				}
				else {
					Abort (UpdateStatusCode.PdNotFound);
				}
				break;
			case PdFirmwareUpdateState.ATE:
				if (text.ToUpper ().CompareTo ("ATE0") == 0) {
					//echo, i know, is useless
				}
				else if (text.ToUpper ().CompareTo ("OK") == 0) {
					ChangeState (PdFirmwareUpdateState.ATI0);
					m_Driver.WriteString ("ATI0");
				}
				else if (text.ToUpper ().EndsWith ("WELCOME")) {
					//another welcome, ignored
				}
				else {
					Abort (UpdateStatusCode.PdNotFound);
				}
				break;
			case PdFirmwareUpdateState.ATI0:
				if (text.ToUpper ().CompareTo ("OK") == 0) {
					// In version-only mode the dialogue ends here: the version is reported, the
					// timer stopped and the port closed.
					if (m_ReadFirmwareVersionOnly) {
						new EventThread (FirmwareVersionRead, new object[] { m_FirmwareVersion });
						SystemDebugLog.WriteLine ("Closing physical layer", _c_RegistryKey);
						if (m_TimeOutTimer != null) {
							m_TimeOutTimer.Dispose ();
							m_TimeOutTimer = null;
						}
						m_Driver.ClosePhysical (true);
						ChangeState (PdFirmwareUpdateState.Idle);
					}
					else {
						ChangeState (PdFirmwareUpdateState.ATI1);
						m_Driver.WriteString ("ATI1");
						//Prüfsumme wird hier nicht interpretiert
					}

				}
				else {
					// Each non-OK line in this state overwrites the version, so the last line
					// before OK is the one reported.
					m_FirmwareVersion = new PdFirmwareVersion (text);
					// `Abort` unsubscribes this handler, so the following OK is never processed
					// and the run stops here.
					if (_CheckFwCompatibility && (!m_FirmwareVersion.CheckCompatibility (_FileFirmwareVersion))) {
						//no download of irrelevant files allowed!
						Abort (UpdateStatusCode.IncompatibleFirmware);
					}
				}
				break;
			case PdFirmwareUpdateState.ATI1:
				if (text.ToUpper ().CompareTo ("OK") == 0) {
					//Reconnect Equipment in update mode and start transmission
					ChangeState (PdFirmwareUpdateState.Reconnecting);
					// The handler is removed before AT**1, so the device's output after that is
					// not parsed as dialogue text.
					m_Driver.TextReceived -= new ReceivedTextDelegate (Driver_TextReceived);
					m_Driver.WriteString ("AT**1");
					// The delayed start runs on its own one-shot timer; the timeout timer keeps
					// running meanwhile.
					new Timer (UpdateStartDelay, null, SystemRegistry.Read (_c_RegistryKey, "UpdateStartDelay", 800), Timeout.Infinite);
				}
				else {
					//just the firmware crc, nothing to do
					m_FirmwareCrc = text;
				}
				break;
			case PdFirmwareUpdateState.Updating:
				// Text that arrives during the transfer is only logged.
				SystemDebugLog.WriteLine ("UNHANDLED: " + text, _c_RegistryKey);
				break;
			case PdFirmwareUpdateState.Reconnecting:
				//while update mode is active it should be disconnected from here
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Reached when the handler ends with any outcome, including after `Cancel` while
		/// `Updating`. It closes the port, stops the timer, forwards the cause and returns to Idle.
		/// </summary>
		private void m_UpdateHandler_UpdateFinished (UpdateStatusCode cause)
		{
			SystemDebugLog.WriteLine ("Finished, cause: " + cause.ToString (), _c_RegistryKey);
			m_Driver.ClosePhysical (true);
			if (m_TimeOutTimer != null) {
				m_TimeOutTimer.Dispose ();
				m_TimeOutTimer = null;
			}
			if (UpdateFinished != null) {
				SystemDebugLog.WriteLine ("Shooting Event UpdateFinished", _c_RegistryKey);
				UpdateFinished (cause);
				SystemDebugLog.WriteLine ("Event UpdateFinished handled", _c_RegistryKey);
			}

			ChangeState (PdFirmwareUpdateState.Idle);
		}

		/// <summary>
		/// Each progress report re-arms the timeout, so it measures time since the last report
		/// rather than total time. With 8000 ms, a transfer may run for minutes as long as reports
		/// keep coming.
		/// </summary>
		private void m_UpdateHandler_UpdateProgress (int percentDone)
		{
			if (UpdateProgress != null) {
				SystemDebugLog.WriteLine ("Shooting Event UpdateProgress", _c_RegistryKey);
				UpdateProgress (percentDone);
				SystemDebugLog.WriteLine ("Event UpdateProgress handled", _c_RegistryKey);
			}

			if (m_TimeOutTimer != null) {
				m_TimeOutTimer.Change (m_TimeOutTime, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Declared in the order a normal run passes through its states.
		/// </summary>
		public enum PdFirmwareUpdateState
		{
			Idle,
			OpeningPort,
			CheckingForEmergencyUpdate,
			AT1,
			AT2,
			ATE,
			ATI0,
			ATI1,
			Reconnecting,
			Updating,
		}


		public delegate void UpdateStateHandler (PdFirmwareUpdateState state);

		public event UpdateStateHandler UpdateStateChanged;

		/// <summary>
		/// The field is set before subscribers are notified, so `IsIdle` reflects the new state at
		/// once.
		/// </summary>
		private void ChangeState (PdFirmwareUpdateState state)
		{
			_UpdateState = state;
			if (UpdateStateChanged != null) {
				new EventThread (UpdateStateChanged, new object[] { state });
			}
		}

		/// <summary>
		/// Writes this class's three tuning values, with the same defaults the reads above fall
		/// back to, and the driver settings under "USB Settings".
		/// </summary>
		public void SetRegistryDefaults ()
		{
			//this class
			SystemRegistry thisClass = new SystemRegistry (_c_RegistryKey);
			thisClass.Write ("EmergencyUpdateTestLoops", 6);
			thisClass.Write ("EmergencyUpdateTestDelay", 500);
			thisClass.Write ("UpdateStartDelay", 800);

			//usb class

			SystemRegistry usbClass = new SystemRegistry ("USB Settings");

			// timeout for driver commands with ST_PdUpdate
			int c_DefaultTimeoutPdUpdate = 2;
			// timeout during OpenPhysical
			int c_DefaultOpenPhysicalTimeout = 4;
			int c_DefaultOpenPhysicalMaxLoops = 4;
			// all measured in ms
			int c_DefaultOpenPhysicalLoopDelayBase = 400;
			int c_DefaultOpenPhysicalLoopDelayIncrement = 200;

			int c_DefaultBaudRateChangeRetries = 30;
			int c_DefaultBaudRateChangeTimeout = 15;
			int c_DefaultBaudRateChangeDelayBase = 250;
			int c_DefaultBaudRateChangeDelayIncrement = 15;

			usbClass.Write ("TimeoutPdUpdate", c_DefaultTimeoutPdUpdate);
			usbClass.Write ("OpenPhysicalTimeout", c_DefaultOpenPhysicalTimeout);
			usbClass.Write ("OpenPhysicalMaxLoops", c_DefaultOpenPhysicalMaxLoops);
			usbClass.Write ("OpenPhysicalLoopDelayBase", c_DefaultOpenPhysicalLoopDelayBase);
			usbClass.Write ("OpenPhysicalLoopDelayIncrement", c_DefaultOpenPhysicalLoopDelayIncrement);
			usbClass.Write ("BaudRateChangeRetries", c_DefaultBaudRateChangeRetries);
			usbClass.Write ("BaudRateChangeTimeout", c_DefaultBaudRateChangeTimeout);
			usbClass.Write ("BaudRateChangeDelayBase", c_DefaultBaudRateChangeDelayBase);
			usbClass.Write ("BaudRateChangeDelayIncrement", c_DefaultBaudRateChangeDelayIncrement);
		}

		/// <summary>
		/// Changing this during a run affects the next re-arm of the timeout. Starting a run
		/// overwrites it.
		/// </summary>
		public int TimeOutTime {
			get {
				return m_TimeOutTime;
			}
			set {
				m_TimeOutTime = value;
			}
		}

		public bool IsIdle {
			get {
				return (_UpdateState == PdFirmwareUpdateState.Idle);
			}
		}

		/// <summary>
		/// Affects the baud rate chosen when the port opens and the remote rate set before the
		/// transfer.
		/// </summary>
		public bool UseOldPdBoodLoader {
			get {
				return m_UseOldPdBoodLoader;
			}
			set {
				m_UseOldPdBoodLoader = value;
			}
		}
	}
}
