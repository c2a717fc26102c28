using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Symelor.Shared.Diagnostics.LogFileWriter;

[assembly: InternalsVisibleToAttribute("Symelor.Shared.Diagnostics.UnitTests")]
namespace Symelor.Shared.Diagnostics
{
	/// <summary>
	///     Provides a class for logging operating activity.
	/// </summary>
	public class Logger
	{
		#region Fields

		private const string LogFileName = "LogFile";
		private const string LogFileExtension = ".txt";
		private static readonly object InstanceLock;
		private static bool? _isOn = null;
		private static string _configurationFullFileName;
		private static string _defaultLogFilePath;
		#endregion

		#region Singleton/Constructors

	    private static Logger _instance;

        /// <summary>
        /// Runs before any static member is used, so every static Log call already has an instance
        /// and a configuration loaded.
        /// </summary>
        static Logger()
		{
			InstanceLock = new object();
			CreateLogger();
		}

		private Logger()
		{
			if (string.IsNullOrEmpty(_configurationFullFileName))
			{
			    // Falls back to this library's assembly when there is no entry assembly, so the
			    // XML file is looked for beside whichever assembly is found.
			    var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetAssembly(GetType());
			    if (assembly != null)
			    {
			        _configurationFullFileName = Path.GetDirectoryName(assembly.Location) + "\\LoggerConfiguration.xml";
			    }
			}
            ReloadConfigurationFile();
		}
		#endregion

		#region Properties
		/// <summary>
		/// 	Gets or sets a value indicating whether logging is on or off.
		/// </summary>
		public static bool IsOn
		{
			// Null means no configuration has set the flag yet, and it reads as off.
			get
			{
				if (_isOn == null)
				{
					return false;
				}
				return _isOn.Value;
			}
			set
			{
				_isOn = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the default log file path. The UNC path can be described by its local equivalent, e.g. C:\ or using a UNC (Universal Naming Convention) path, e.g. \\MyComputer\MyShare\Files\.
		/// </summary>
		/// <value>The default log file path.</value>
		public static string DefaultLogFilePath
		{
			get
			{
				return _defaultLogFilePath;
			}
			set
			{
				// Guarantees a trailing backslash, so "C:\Logs" becomes "C:\Logs\" before file
				// names are appended; a null value throws here.
				if (!value.EndsWith("\\"))
				{
					_defaultLogFilePath = value + "\\";
				}
				else
				{
					_defaultLogFilePath = value;
				}
			}
		}

		/// <summary>
		/// 	Gets or sets the full name of the file of the configuration file which specifies the behavior of logging including message destinations and levels.
		/// </summary>
		/// <value>The full name of the file of the configuration file which specifies the behavior of logging including message destinations and levels.</value>
		public static string ConfigurationFullFileName
		{
			get
			{
				return _configurationFullFileName;
			}
            set
            {
                _configurationFullFileName = value;
                if (Instance != null)
                {
                    Instance.ReloadConfigurationFile();
                }
            }
		}

		/// <summary>
		/// 	Gets the full log file path and name of the current log file.
		/// </summary>
		/// <value>The full log file path and name of the current log file.</value>
		public static string CurrentLogFullFileName { get; private set; }

		/// <summary>
		///     Gets or sets the maximum number of cached log entries.
		/// </summary>
		/// <value>The maximum number of last log entries.</value>
		/// <remarks>If the value is larger than 0 a maximum number of log entries is cached. If the value is "null" or lower a 0 no log entries are cached.</remarks>
		public static int? MaxNumberOfChachedLogEntries
		{
			// Returns null whenever file logging is not active, because the cache lives in the
			// file writer.
			get
			{
				if (Instance == null || Instance.LogFileWriter == null)
				{
					return null;
				}
				return Instance.LogFileWriter.MaxNumberOfChachedLogEntries;
			}
			// Ignored while no file writer exists, and a file writer created later starts with no
			// limit of its own.
			set
			{
				if (Instance != null && Instance.LogFileWriter != null)
				{
					Instance.LogFileWriter.MaxNumberOfChachedLogEntries = value;
				}
			}
		}

		private static Logger Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// 	Gets or sets the configuration.
		/// </summary>
		/// <value>The configuration.</value>
		private LoggerConfiguration Configuration { get; set; }

		private string CurrentLogFilePath { get; set; }

		private IFileWriter LogFileWriter { get; set; }

		private string CurrentOldLogFilePath
		{
			get
			{
				// Archive folder for files moved aside at start-up, e.g. "C:\Logs\" gives
				// "C:\Logs\Old Log Files\".
				return CurrentLogFilePath + "Old Log Files\\";
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// 	Terminates this instance. This method should be called before terminating the application.
		/// </summary>
		public static void Terminate()
		{
			Instance.CloseLogFileWriter();
		}

		/// <summary>
		/// 	Logs the specified log message with the specified logging level.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="logLevel">The logging level.</param>
		/// <param name="logMessage">The log message.</param>
		public static void Log(MethodBase method, LogLevel logLevel, string logMessage)
		{
			Instance.WriteLog(new LogItem(method, logLevel, logMessage));
		}

		/// <summary>
		/// 	Logs the call of the specified method with the specified logging level.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="logLevel">The logging level.</param>
		public static void Log(MethodBase method, LogLevel logLevel)
		{
			Instance.WriteLog(new LogItem(method, logLevel, null));
		}

		/// <summary>
		/// 	Logs the specified message with the debug logging level.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="msg">The log message.</param>
		public static void Log(MethodBase method, string msg)
		{
			Instance.WriteLog(new LogItem(method, LogLevel.Debug, msg));
		}

		/// <summary>
		/// 	Logs the specified exception and specified logging level.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="ex">The exception.</param>
		public static void LogCatch(MethodBase method, Exception ex)
		{
			LogCatch(method, LogLevel.Warning, ex);
		}

		/// <summary>
		/// 	Logs the specified exception and specified logging level.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="logLevel">The logging level.</param>
		/// <param name="ex">The exception.</param>
		public static void LogCatch(MethodBase method, LogLevel logLevel, Exception ex)
		{
			Instance.WriteLog(new LogItem(method, logLevel, string.Format("Exception ({0}): {1}; {2}", ex.GetType().FullName, ex.Message, ex.StackTrace)));
		}

		/// <summary>
		/// 	Logs the specified assert message.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="assertMessage">The assert message.</param>
		public static void LogAssert(MethodBase method, string assertMessage)
		{
			Instance.WriteLog(new LogItem(method, LogLevel.Error, string.Format("Assert: {0}", assertMessage)));
		}

		/// <summary>
		/// 	Logs the specified time Measurement.
		/// </summary>
		/// <param name="method">The method.</param>
		public static void LogTimeMeasurement(MethodBase method)
		{
			Instance.WriteLog(new LogItem(method, LogLevel.Debug, "Time Measurement Start.                 "));
		}

		/// <summary>
		/// 	Logs the specified time Measurement.
		/// </summary>
		/// <param name="method">The method.</param>
        /// <param name="logMessage">Log message.</param>
        public static void LogTimeMeasurement(MethodBase method, string logMessage)
        {
            Instance.WriteLog(new LogItem(method, LogLevel.Debug, logMessage));
        }

		/// <summary>
		/// 	Logs the specified time measurement.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="stopWatch">The stop watch.</param>
		public static void LogTimeMeasurement(MethodBase method, Stopwatch stopWatch)
		{
			Instance.WriteLog(new LogItem(method, LogLevel.Debug, string.Format("Time Measurement Stop. Duration: {0:0.000} s", stopWatch.Elapsed.TotalSeconds)));
		}

		/// <summary>
		/// 	Logs the specified message. If logging level is smaller than message debug logging level nothing is logged.
		/// </summary>
		/// <param name="method">The method.</param>
		public static void Log(MethodBase method)
		{
			Instance.WriteLog(new LogItem(method, LogLevel.Debug, null));
		}

		/// <summary>
		/// 	Enables AES encryption. AES key settings must be define by XML configuration file.
		/// </summary>
		/// <param name="aesKey">The AES key (Base64, 256-bit key).</param>
		/// <param name="aesIv">The AES initiating vector (Base64, 128-bit key).</param>
		/// <param name="aesKeySize">Size of the AES key (Normally 256 bit).</param>
		public static void EnableAesEncryption(string aesKey, string aesIv, int aesKeySize)
		{
			if (Instance.LogFileWriter != null)
			{
				Instance.LogFileWriter.EnableAesEncryption(aesKey, aesIv, aesKeySize);
			}
		}

		/// <summary>
		/// 	Disables AES encryption. AES encryption must be enabled before.
		/// </summary>
		public static void DisableAesEncryption()
		{
			// Unlike EnableAesEncryption there is no null check, so this throws while file logging
			// is off.
			Instance.LogFileWriter.DisableAesEncryption();
		}

		/// <summary>
		/// 	Reloads the configuration file.
		/// </summary>
        public void ReloadConfigurationFile()
		{
            Configuration = ConfigurationFileReader.ReadFile(ConfigurationFullFileName);
			// Only an explicit True or False in the file changes the flag; a file without it keeps
			// the current value.
			if (Configuration.IsOn != null)
			{
				_isOn = Configuration.IsOn.Value;
			}
			// LogType.CompareTo sorts namespaces in descending order, so a more specific namespace
			// such as "A.B" comes before "A". IsToLog uses the first prefix match, so this order
			// decides which rule wins.
			Configuration.LogTypes.Sort();
			bool fileLoggingOn = false;
			// Only the first TextFile output counts; any further ones are ignored.
			foreach (OutputType outputType in Configuration.OutputTypes)
			{
				if (outputType.Destination == LogDestination.TextFile)
				{
					fileLoggingOn = true;
					if (!string.IsNullOrEmpty(outputType.FilePath))
					{
						if (!outputType.FilePath.EndsWith("\\"))
						{
							CurrentLogFilePath = outputType.FilePath + "\\";
						}
						else
						{
							CurrentLogFilePath = outputType.FilePath;
						}
						break;
					}
					if (!string.IsNullOrEmpty(DefaultLogFilePath))
					{
						CurrentLogFilePath = DefaultLogFilePath;
					}
					else
					{
						// Used only when the TextFile entry has no path and no default path has
						// been set.
						CurrentLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Symelor\LogFiles\";
					}
					break;
				}
			}

            if (fileLoggingOn)
            {
                // A new file is created only when there is no writer yet or the folder has
                // changed. The comparison is with the full file name, so it may differ even when
                // the folder is the same.
                if (LogFileWriter == null || CurrentLogFilePath != Path.GetFullPath(LogFileWriter.FullFileName))
                {
                    CreateLogFile();
                }
            }
            else
            {
                CloseLogFileWriter();
            }
        }

		/// <summary>
		/// 	Gets information about the current log output.
		/// </summary>
		/// <returns>Current log information.</returns>
		public static LogInfo GetCurrentLogInfo()
		{
			// Throws while file logging is off, because there is no writer.
			return Instance.LogFileWriter.GetCurrentLogInfo();
		}
		#endregion

		#region General methods
		internal static string GetFormattedString(LogItem logItem)
		{
            // Tab-separated fields, for example "05.03.2024 14:07:09,123\tThreadId:
            // 7\tInfo\tmsg\tNs.Type\tVoid Run()"; a null message leaves that field empty.
            return string.Format("{0:dd.MM.yyyy HH:mm:ss,fff}\tThreadId: {1}\t{2}\t{3}\t{4}\t{5}", logItem.LogDateTime, logItem.ThreadId,
                                 logItem.LogLevelName, logItem.LogMessage, logItem.Method.DeclaringType, logItem.Method);
		}
		#endregion

        #region Private methods

        /// <summary>
        /// 	Creates the singleton <see cref="Logger" /> object if it does not exist yet.
        /// </summary>
        /// <returns>The singleton <see cref="Logger" /> object.</returns>
        private static Logger CreateLogger()
		{
			// Guards creation; the static constructor already runs only once, so in practice this
			// takes effect just once.
			lock (InstanceLock)
			{
				if (_instance == null)
				{
					_instance = new Logger();
				}
			}
			return _instance;
		}

		private void WriteLog(LogItem logItem)
		{
			// IsOn and the level filter are applied first and cover every destination.
			if (!IsOn || !IsToLog(logItem.Method.DeclaringType, logItem.LogLevel))
			{
				return;
			}
			if (IsDestinationEnabled(LogDestination.Debug))
			{
				Debug.WriteLine(GetFormattedString(logItem));
			}
			if (IsDestinationEnabled(LogDestination.Console))
			{
                Console.WriteLine(GetFormattedString(logItem));
			}
			if (LogFileWriter != null)
			{
				LogFileWriter.Write(logItem);
			}
		}

		/// <summary>
		/// Uses the rule of the first namespace prefix match in sorted order, and returns false
		/// when no rule matches. Levels are cumulative: a Debug rule passes everything, an Error
		/// rule passes only errors.
		/// </summary>
		private bool IsToLog(Type type, LogLevel logLevel)
		{
			foreach (LogType logType in Configuration.LogTypes)
			{
				// A null LogNamespace makes StartsWith throw, and an empty namespace matches every
				// type.
				if (type.FullName.StartsWith(logType.LogNamespace))
				{
					switch (logLevel)
					{
						case LogLevel.Error:
							return true;
						case LogLevel.Warning:
							return logType.LogLevel == LogLevel.Warning || logType.LogLevel == LogLevel.Info || logType.LogLevel == LogLevel.Debug;
						case LogLevel.Info:
							return logType.LogLevel == LogLevel.Info || logType.LogLevel == LogLevel.Debug;
						case LogLevel.Debug:
							return logType.LogLevel == LogLevel.Debug;
						default:
							return false;
					}
				}
			}
			return false;
		}

		private bool IsDestinationEnabled(LogDestination destination)
		{
			foreach (OutputType outputType in Configuration.OutputTypes)
			{
				if (outputType.Destination == destination)
				{
					return true;
				}
			}
			return false;
		}

		private string GetLogFileName()
		{
            // For example "LogFile 2024-03-05 at 14-07-09.txt". A second writer started within the
            // same second gets the same name.
            return string.Format("{0} {1:yyyy-MM-dd} at {1:HH-mm-ss}{2}", LogFileName, DateTime.Now, LogFileExtension);
		}

		/// <summary>
		/// Only when the folder already exists are earlier "LogFile*.txt" files moved to the
		/// archive folder, so the new file starts alone.
		/// </summary>
		private void CreateLogFile()
		{
			//Create log file path if not existing.
			if (!Directory.Exists(CurrentLogFilePath))
			{
				Directory.CreateDirectory(CurrentLogFilePath);
			}
			else
			{
				//Create "Old Log Files" path if not existing.
				if (!Directory.Exists(CurrentOldLogFilePath))
				{
					Directory.CreateDirectory(CurrentOldLogFilePath);
				}
				//Move old log files in "Old Log Files" path.
				string[] files = Directory.GetFiles(CurrentLogFilePath, "*.txt", SearchOption.TopDirectoryOnly);
				foreach (string fileName in files)
				{
					if (Path.GetFileName(fileName).StartsWith(LogFileName))
					{
						try
						{
							// A failed move, such as a name already in the archive or a file
							// locked by another process, is skipped and that file stays in place.
							File.Move(fileName, CurrentOldLogFilePath + Path.GetFileName(fileName));
						}
						catch
						{
						}
					}
				}
			}
			// Replaces the writer without closing the previous one; any cache size or AES setting
			// on the old writer is lost.
			LogFileWriter = new TextFileWriter();
			CurrentLogFullFileName = CurrentLogFilePath + GetLogFileName();
			LogFileWriter.Create(CurrentLogFullFileName);
		}

		private void CloseLogFileWriter()
		{
			if (LogFileWriter != null)
			{
				LogFileWriter.Close();
			}
			LogFileWriter = null;
		}
	    
        #endregion

    }
}
