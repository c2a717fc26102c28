using System.Collections.Generic;

namespace Symelor.Shared.Diagnostics
{
	/// <summary>
	/// 	Log information.
	/// </summary>
	[System.Serializable]
    public class LogInfo
	{
		/// <summary>
		/// 	Gets or sets the full path of the current log file.
		/// </summary>
		public string FullLogFilePath { get; set; }

		/// <summary>
		/// 	Gets or sets the maximum storage of the last recent log entries is reached, overflow indicates that the oldest log entry is being forgotten when a new one is being logged.
		/// </summary>
		public bool LogEntriesOverflow { get; set; }

		/// <summary>
		/// 	Gets or sets the number of current log entries cached.
		/// </summary>
		public int NumberOfLogEntries { get; set; }

		/// <summary>
		/// 	Gets or sets the maximum number of allowed log entries cached.
		/// </summary>
		public int MaxNumberOfLogEntries { get; set; }

		/// <summary>
		/// 	Gets or sets the current log entries cached.
		/// </summary>
		public List<string> LogEntries { get; set; }
	}
}
