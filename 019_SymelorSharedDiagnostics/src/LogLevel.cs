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
		Debug
	}
}
