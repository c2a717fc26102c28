using System;

namespace Symelor.Shared.Diagnostics
{
	/// <summary>
	/// 	Defines the logging output destination.
	/// </summary>
	[Flags]
	public enum LogDestination
	{
		/// <summary>
		/// 	The output is sent to debug target, e.g. Visual Studio output window.
		/// </summary>
		Debug = 0x0001,

		/// <summary>
		/// 	The output is sent to console.
		/// </summary>
		Console = 0x0002,

		/// <summary>
		/// 	The output is sent to a text file.
		/// </summary>
		TextFile = 0x0004,
	}
}
