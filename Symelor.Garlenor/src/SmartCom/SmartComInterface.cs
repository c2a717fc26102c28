/*
 * Exposes one shared object that connects to a device over a main communication channel (instance
 * 0) and, for CF configurations, a second validation channel (instance 1), and forwards jobs,
 * connection state and Legic responses between callers and those channels. The static constructor
 * loads logging settings from the application settings before any instance exists. Connect decides
 * whether the validation channel is active, and that flag then drives job routing, queue counts,
 * combined connection state and event forwarding. Connect and Disconnect can start a one-shot
 * block timer, and until it fires, further connect and disconnect requests are dropped. Channel
 * events are merged in one handler and raised again on separate event threads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Garlenor.SmartCom.Update;
using Symelor.Garlenor.SmartCom;
using System.Security;

using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.SmartCom {
	/// <summary>
	/// Only reachable through GetInstance, since the constructor is private.
	/// </summary>
	public class SmartComInterface {

    	private SystemLog 				_Log;
		/// <summary>
		/// State of channel 0, written only by ComControl_ConnectionEventEx from the event
		/// arguments.
		/// </summary>
		private ConnectionEventTypes	_MainConnectionState;
		/// <summary>
		/// State of channel 1, written the same way as the main state.
		/// </summary>
		private ConnectionEventTypes	_ValidationConnectionState;
		/// <summary>
		/// Counts every AddJob call, whether or not the job could be queued on a connected channel.
		/// </summary>
		private uint					_HandledJobsNb = 0;
		/// <summary>
		/// Non-null while a block period runs, during which Connect and Disconnect return without
		/// doing anything. The timer callback disposes it and sets it back to null.
		/// </summary>
		private System.Threading.Timer	_ConnectionBlockTimer = null;
		/// <summary>
		/// Flags values; AssemblyType below always reports GARLENOR.
		/// </summary>
		[Flags]
		public enum EnumAssemblyType : int
		{
			GARLENOR 		= 0x01,
			Internal 	= 0x02,
			Fabrication	= 0x04
		}
		private ConfigBase _CurrentConfig = null;
		internal static SmartComInterface _This	= null;
		/// <summary>
		/// Job IDs start at 4096 and step by 256, so the first job gets 4096 and the second 4352.
		/// The counter is static, so it keeps counting across connections.
		/// </summary>
		private static ulong _IDcounter = 4096;

		/// <summary>
		/// True only after Connect with a ConfigCF, until Disconnect or a Connect with any other
		/// config type.
		/// </summary>
		private static bool _ValidationChannelActive;

		private static string _LogFilePath = null;

		private PdFirmwareVersion _PdFirmwareVersion = null;

		// for Hash
		private static System.Collections.Hashtable _HashTable = null;


		public EnumAssemblyType AssemblyType { get { return EnumAssemblyType.GARLENOR; } }

		public static string LogFilePath
		{
			get
			{
				// A null path or one shorter than two characters falls back to the Personal folder
				// without the SmartComLogs subfolder, and that fallback is cached. The setter
				// instead appends SmartComLogs.
				if (_LogFilePath == null || _LogFilePath.Length < 2)
				{
					_LogFilePath = System.Environment.GetFolderPath(System
						.Environment.SpecialFolder.Personal);

				}
				return _LogFilePath;
			}
			set
			{
				_LogFilePath = Path.Combine(value, @"SmartComLogs");
			}
		}

			
		public bool UsbPdAvailable
		{
			get
			{
				try
				{
					// Any exception from the USB query is logged and reported as no device.
					return HldUsb.UsbDeviceAvailable;

				}
				catch (Exception e)
				{
					_Log.WriteException(e);
					return false;
				}
			
			}
		}
		[Category("General"),
		DefaultValue("none")]
		public ConnectionEventTypes ConnectionState
		{
			get
			{
				
				// With both channels active, Disconnected wins over Connecting, which wins over
				// Disconnecting. For example, main Connected with validation Connecting gives
				// Connecting; if none of these rules apply, the main state is returned.
				if (_ValidationChannelActive)
				{
					if (_MainConnectionState == ConnectionEventTypes.Disconnected 
							|| _ValidationConnectionState == ConnectionEventTypes.Disconnected)
						return ConnectionEventTypes.Disconnected;

					if (_MainConnectionState == ConnectionEventTypes.Connecting 
							|| _ValidationConnectionState == ConnectionEventTypes.Connecting)
						return ConnectionEventTypes.Connecting;

					if (_MainConnectionState == ConnectionEventTypes.Disconnecting 
						|| _ValidationConnectionState == ConnectionEventTypes.Disconnecting)
						return ConnectionEventTypes.Disconnecting;
				}
				return _MainConnectionState;
			}
		}

		public int PendingJobsNb 
		{
			get 
			{ 				
				// The validation queue is counted only while that channel is active.
				if (_ValidationChannelActive)
					return ComControl.GetInstance().PendingJobsNb 
						+ ComControl.GetInstance(1).PendingJobsNb;
				return ComControl.GetInstance().PendingJobsNb;

			}
		}
		public PdFirmwareVersion PdFirmwareVersion
		{
			get { return _PdFirmwareVersion; }
		}

		internal PdFirmwareVersion PdFirmwareVersionInternal
		{
			get
			{
				// Lazily fills in a default firmware version and logs it, so internal callers
				// never get null.
				if (PdFirmwareVersion == null)
				{
					_PdFirmwareVersion = new PdFirmwareVersion("KEF_00.00TA");
					if (Logger.IsOn)
					{
						Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info,
							"SmartComInterface.PdFirmeVersionInternal was set with KEF_00.00TA ==> PdFirmwareVersion");
					}
				}

				return PdFirmwareVersion;
			}
			set { _PdFirmwareVersion = value; }
		}

		public uint HandledJobsNb { get { return _HandledJobsNb; } }

		internal ConfigBase CurrentConfig { get { return _CurrentConfig; } }

		public static SmartComInterface GetInstance()
		{
			// The first call also subscribes the connection and Legic handlers, because the
			// constructor does that.
			if (_This == null)
			{
				_This = new SmartComInterface();
			}
			return _This;
		}

		public static void SetDynamicProperties(Hashtable hashtable)
		{
			{	// The Patch
				// With no table given, one is built from application settings. The defaults are
				// the Personal folder for the log path, "500000" for fragment size and "10" for
				// archive duration; a non-empty setting replaces each default.
				if (hashtable == null)
				{
					hashtable = new Hashtable();
					string sTemp = System.Configuration.ConfigurationManager.AppSettings["SmartComLogPath"];
					if (sTemp == null)
					{
						sTemp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					}
					hashtable["SmartComLogPath"] = sTemp;

					sTemp = System.Configuration.ConfigurationManager.AppSettings["SmartComFragmentSize"];
					if (string.IsNullOrEmpty(sTemp))
					{
						sTemp = "500000";
					}
					hashtable["SmartComFragmentSize"] = sTemp;
					if (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["SmartComLogArchiveDuration"]))
					{
						hashtable["SmartComLogArchiveDuration"] = "10";
					}
					sTemp = System.Configuration.ConfigurationManager.AppSettings["SmartComLogArchiveDuration"];
					if (!string.IsNullOrEmpty(sTemp))
					{
						hashtable["SmartComLogArchiveDuration"] = sTemp;
					}
				}
			}

			// The table is kept even when the caller supplied it, so a later Connect with
			// ConfigPCC receives it.
			SmartComInterface._HashTable = hashtable;

			if (hashtable != null)
			{
				try
				{
					if (hashtable.ContainsKey("SmartComLogPath"))
					{
						string sTemp = (string)hashtable["SmartComLogPath"];
						// Only a non-blank path sets the log directory and enables the log writer.
						if (sTemp != null && sTemp.Trim().Length > 0)
						{
							_LogFilePath = Path.Combine(sTemp, @"SmartComLogs");
							SystemLogWriter.LogEnabled = true;
						}
					}
				}
				catch
				{
					if (Logger.IsOn)
					{
						Logger.Log(MethodInfo.GetCurrentMethod(),
							LogLevel.Info, "Error while setting SmartComLogPath");
					}
				}
				// Each setting is parsed in its own try block. A bad value such as "abc" for
				// fragment size is only logged and does not stop the archive duration from being
				// applied.
				try
				{
					if (hashtable.ContainsKey("SmartComFragmentSize"))
					{
						string sTemp = (string)hashtable["SmartComFragmentSize"];
						if (sTemp != null)
						{
							SystemLogWriter.MaxFileSize = Convert.ToInt32(sTemp, 10);
						}
					}
				}
				catch
				{
					if (Logger.IsOn)
					{
						Logger.Log(MethodInfo.GetCurrentMethod(),
							LogLevel.Info, "Error while setting SmartComFragmentSize");
					}
				}
				try
				{
					if (hashtable.ContainsKey("SmartComLogArchiveDuration"))
					{
						string sTemp = (string)hashtable["SmartComLogArchiveDuration"];
						if (sTemp != null)
						{
							SystemLogWriter.LogArchiveDuration = Convert.ToInt32(sTemp, 10);
						}
					}
				}
				catch
				{
					if (Logger.IsOn)
					{
						Logger.Log(MethodInfo.GetCurrentMethod(),
							LogLevel.Info, "Error while setting SmartComLogArchiveDuration");
					}
				}
			}
		}

		public static string GetAssemblyInfo()
		{
			return "";
		}
		private SmartComInterface()
		{

			// _This is still null here, because GetInstance assigns it only after construction.
			if (_This == null)
			{
				// That is the one instance (only one of this class exists)
				_Log = new SystemLog(0, ToString());
				_MainConnectionState = ConnectionEventTypes.Disconnected;
				_ValidationConnectionState = ConnectionEventTypes.Disconnected;
				_Log.Write(SmartComTexts.GetText(SmartComTexts.TextID.InstanceCreated), 0);
				_HandledJobsNb = 0;

				// connect ComEvents to SmartCom Events:
				ComControl.GetInstance(0).ConnectionEvent += new
						ConnectionEventDelegate(ComControl_ConnectionEventEx);
				ComControl.GetInstance(1).ConnectionEvent += new
						ConnectionEventDelegate(ComControl_ConnectionEventEx);
				ComLegic.GetInstance(0).LegicResponseReceived += new
					LegicResponseReceivedDelegate(SmartComInterface_LegicResponseReceived);
				_ConnectionBlockTimer = null;
				 
				// the following fx sets the eventhandlers to the comevents
				ComEventHandler.GetInstance(0);
			}
		}

		static SmartComInterface()
		{
			// Runs before the first use of the type, so the defaults apply even if callers never
			// call SetDynamicProperties; a later call replaces them.
			SetDynamicProperties(null);
		}

		public event ConnectionEventDelegate ConnectionEvent;
		public event LegicResponseReceivedDelegate	LegicResponseReceived;
		public event ProtocolConflictHandler		ProtocolConflict;

		public void AddJob(Job job)
		{

			// With AutoConnect set, a disconnected interface first connects over USB and polls
			// every 400 ms for up to 4 seconds. The job is added even if the connection has not
			// been made by then.
			if (Job.AutoConnect && (ConnectionState ==  ConnectionEventTypes.Disconnected))
			{
				DateTime to = DateTime.Now + new TimeSpan(0,0,4);
				Connect(new ConfigUsb());
				while ((ConnectionState != ConnectionEventTypes.Connected) && (DateTime.Now<to))
				{
					Thread.Sleep(400);
				}
			}
			// Add Job to correct device

			_HandledJobsNb++;
			_Log.Write("Adding Job " + job.ToString() + ", Jobs Pending: "
					+ PendingJobsNb.ToString());
			job.ID = _IDcounter;
			_IDcounter = _IDcounter + 256;
			// With a ConfigCF, jobs that may not run locally go to the validation channel; every
			// other job goes to channel 0.
			if (_CurrentConfig != null)
			{
				if (_CurrentConfig.GetType() == typeof(ConfigCF))
				{
					if (job.LocalExecutionAllowed)
						ComControl.GetInstance().AddJob(job);
					else
						ComControl.GetInstance(1).AddJob(job);
				}
				else
					ComControl.GetInstance().AddJob(job);
			}
			else
				ComControl.GetInstance().AddJob(job);
		}

		public bool ChangeConnectionTimeout(UInt16 interval, Byte nullFrameNb)
		{
			return
				ComDataLink.GetInstance(0).ChangeConnectionTimeouts(interval, nullFrameNb);
		}

		public static string Version				// static: before 1st instance!
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public void ExecuteJobs()
		{
			ComControl.GetInstance().ExecuteJobs();
			// The main channel runs first, then the validation channel if active.
			if (_ValidationChannelActive)
				ComControl.GetInstance(1).ExecuteJobs();
		}

		public void Cancel()
		{
			ComControl.GetInstance().CancelJobs();
			if (_ValidationChannelActive)
				ComControl.GetInstance(1).CancelJobs();
		}

		public void SendLegicCommand(byte[] command)
		{
			ComLegic.GetInstance().SendLegicCommand(command);
		}

		public void WriteLogTitle(int level, string line1, string line2, string line3)
		{
			try
			{
				_Log.WriteTitle(level, line1, line2, line3);
			}
			catch (Exception e)
			{
				_Log.WriteException(e);
			}
		}

		public void WriteLog(string text)
		{
			try
			{
				_Log.Write(text);
			}
			catch (Exception e)
			{
				_Log.WriteException(e);
			}
		}

		public void Connect(ConfigBase config)
		{
			if (config == null)
			{
				throw new ArgumentException("config must be set!", "config");
			}

			// While blocked, the request is only logged, and no connection event is raised.
			if (_ConnectionBlockTimer != null)
			{
				if (Logger.IsOn)
				{
					Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info,
									 "Not handling connect request, wait a bit!");
				}
				return;
			}
			// One-shot timer whose due time is ConnectionBlockTime in milliseconds, so 2000 blocks
			// requests for two seconds.
			if (config.ConnectionBlockTime > 0)
			{   // Set timeout before accepting new calls.
				_ConnectionBlockTimer = new System.Threading.Timer(
					new TimerCallback(ConnectionBlockTimerCallback),
						null, config.ConnectionBlockTime, System.Threading.Timeout.Infinite);
			}

			// The config is stored and the block timer started before the CF check below, so a CF
			// config without a validation configuration is still kept as current when the
			// exception is thrown.
			_CurrentConfig = config;

			if (config.GetType() == typeof(ConfigCF))
			{   // connect both channels
				if (config.ValidationConfiguration == null)
				{
					throw new ArgumentException("When using CF, a validation configuration must be set!",
						"config.ValidationConfiguration");
				}
				// The validation channel is connected before the main one, and its clock job is
				// queued and run directly on channel 1.
				_ValidationChannelActive = true;
				ComControl.GetInstance(1).Connect(config.ValidationConfiguration);
				if (config.ValidationConfiguration.AutoTimeSet)
				{
					JobParamSetDateTime jTime = new JobParamSetDateTime(
		Jobs.JobParam.SourceType.DateTime, Jobs.JobParam.DateTimeParam.DateTimePdClock, DateTime.Now);
					ComControl.GetInstance(1).AddJob(jTime);
					ComControl.GetInstance(1).ExecuteJobs();
				}
			}
			else if (config.GetType() == typeof(ConfigPCC))
			{
				_ValidationChannelActive = false;
				ConfigPCC cc = config as ConfigPCC;
				if (cc != null)
				{
					// Assign the hashtable to the _HashTable
					cc.DynamicHashtable = _HashTable;
				}
			}
			else
			{
				_ValidationChannelActive = false;
			}

			ComControl.GetInstance().Connect(config);

			if (config.AutoTimeSet)
			{
				JobParamSetDateTime jTime = new JobParamSetDateTime(
	Jobs.JobParam.SourceType.DateTime, Jobs.JobParam.DateTimeParam.DateTimePdClock, DateTime.Now);
				// Going through AddJob gives the clock job an ID and routes it by config type;
				// ExecuteJobs runs both channels in CF mode.
				AddJob(jTime);
				ExecuteJobs();
			}

		}


		private void jobGetVersion_Finished(int channel, Job job)
		{


		}
		/// <summary>
		/// Closes all connections 
		/// </summary>
		public void Disconnect()
		{
			// Follows the same block rule as Connect, using the block time of the last connected
			// config.
			if (_ConnectionBlockTimer != null)
			{
				if (Logger.IsOn)
				{
					Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info,
									 "Not handling disconnect request, wait a bit!");
				}
				return;
			}
			if (_CurrentConfig != null && _CurrentConfig.ConnectionBlockTime > 0)
			{   // Set timeout before accepting new calls.
				_ConnectionBlockTimer = new System.Threading.Timer(
					new TimerCallback(ConnectionBlockTimerCallback),
						null, _CurrentConfig.ConnectionBlockTime, System.Threading.Timeout.Infinite);
			}

			ComControl.GetInstance().Disconnect();
			if (_ValidationChannelActive)
			{
				ComControl.GetInstance(1).Disconnect();
				// Cleared after the disconnect call, so later channel 1 events are forwarded as in
				// single-channel mode.
				_ValidationChannelActive = false;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; clearing the field lets the next connect or disconnect
		/// request through.
		/// </summary>
		private void ConnectionBlockTimerCallback(Object obj)
		{
			if (Logger.IsOn)
			{
				Logger.Log(MethodInfo.GetCurrentMethod(),
					LogLevel.Info, "Ready again for Connection requests");
			}
			_ConnectionBlockTimer.Dispose();
			_ConnectionBlockTimer = null;
		}

		private void ComControl_ConnectionEventEx(int instance, ConnectionEventArgs conEvent)
		{
			if (instance == 0)
			{
				_MainConnectionState = conEvent.ConnectionState;
			}
			else if (instance == 1)
			{
				_ValidationConnectionState = conEvent.ConnectionState;

			}

			// When the validation channel drops while the main one is connecting or connected, the
			// whole interface disconnects, subject to the block timer. Events are forwarded only
			// when both states match, so main Connected with validation Connecting is held back
			// until validation also reaches Connected.
			if (_ValidationChannelActive)
			{
				// main instance connection events do not occur in this mode
				// => direct operator
				// => clean it!
				if (instance == 1)
				{
					if (conEvent.ConnectionState == ConnectionEventTypes.Disconnecting 
						|| conEvent.ConnectionState == ConnectionEventTypes.Disconnected)
					{
						if (_MainConnectionState == ConnectionEventTypes.Connecting
							|| _MainConnectionState == ConnectionEventTypes.Connected)
						{
							Disconnect();
						}
					}
				}
				// forward only if both instances have the same status
				// (This means only if "CF" is present)
				if (_MainConnectionState == _ValidationConnectionState)
				{
					ShotConnectionEvent(instance, conEvent);
				}

			}
			else
			{
				// No "CF" present (or important), forward only status of master instance
				ShotConnectionEvent(instance, conEvent);
			}
		}

		private void ShotConnectionEvent(int instance, ConnectionEventArgs conEvent)
		{
			// Subscribers receive the instance number and event arguments through an EventThread,
			// not on the channel's own thread.
			if (ConnectionEvent != null)
				new EventThread(ConnectionEvent, new object[] { instance, conEvent });
		}
		/// <summary>
		/// Validates a string for use as an actuator name.
		/// </summary>
		/// <param name="original"></param>
		/// <returns></returns>
		public string ValidateStringForActuator(string original)
		{
			return ActuatorName.ValidateString(original);
		}
		/// <summary>
		/// This is only for accessories (other PDs which are not covered by Smartcom, Jobs...)
		/// It is intended for calculating the CRC during diagnostics (or update) of a low level
		/// protocol. Eg. Sprucker (not smartcom Protocol)
		/// </summary>
		/// <param name="frame"></param>
		/// <returns></returns>
		public string CalculateCRC(string frame)
		{
			// The frame is hex bytes separated by spaces, such as "01 A2 FF". Empty tokens from
			// repeated spaces are skipped, and a token that is not hex makes Convert.ToByte throw.
			char[] splitChar = { ' ' };
			string[] arr = frame.Split(splitChar);
			byte b;
			// Each byte is folded into the running value, starting from 0xFFFF, by
			// SystemLib.CalculateCRC.
			int crc = 0xFFFF;
			ushort crc16;
			foreach (string elem in arr)
			{
				if (elem.Trim().Length > 0)
				{
					b = Convert.ToByte(elem, 16);
					crc = SystemLib.CalculateCRC(crc, b);
                }
            }
			// Inverting an int also sets the upper bits, and the cast keeps only the low 16. For
			// example, 0x1234 becomes 0xFFFFEDCB and then 0xEDCB, printed as uppercase hex without
			// leading zeros.
			crc = ~crc;
			crc16 = (ushort)crc;
			return crc16.ToString("X");
		}

		private void SmartComInterface_LegicResponseReceived(byte[] response)
		{
			// Forwards responses from Legic channel 0, which the constructor subscribes to.
			if (LegicResponseReceived != null)
				new EventThread(LegicResponseReceived, new object[] { response });

		}

		internal void ShotProtocolConflict(ProtocolConflictEventArgs args)
		{
			// Subscribers receive this interface as the sender, followed by the conflict
			// arguments.
			if (ProtocolConflict != null)
				new EventThread(ProtocolConflict, new object[] { this, args });
		}
	}
}
