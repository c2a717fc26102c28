namespace Symelor.Shared.Diagnostics
{
	/// <summary>
	/// 	Defines the logging levels.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// 	Log error situations only.
		/// </summary>
		Error = 0,

		/// <summary>
		/// 	Log error and warning situations.
		/// </summary>
		Warning,

		/// <summary>
		/// 	Log error, warning and info situations.
		/// </summary>
		Info,

		/// <summary>
		/// 	Log error, warning, info and debug situations.
		/// </summary>
		Debug,

		/// <summary>
		/// 	Other names of the levels above, as callers use them.
		/// </summary>
		ERROR = Error,
		Fatal = Error,
		Critical = Error,
		Fault = Error,
		MassiveError = Error,
		Warn = Warning,
		WARN = Warning,
		Information = Info,
		INF = Info,
		Message = Info,
		DEBUG = Debug,
		Trace = Debug,
		Fine = Debug,
		Verbose = Debug,
		Detail = Debug,
		VeryInformational = Debug
	}
}
