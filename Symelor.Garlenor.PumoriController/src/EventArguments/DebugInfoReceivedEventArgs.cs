using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls Debuginformationen vom 
	/// Actuatormodul empfangen werden.
	/// </summary>
	[Serializable]
	internal class DebugInfoReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Debuginformationen
		/// </summary>
		internal string DebugInfo { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="debugInfo">Die Debuginformation</param>
		internal DebugInfoReceivedEventArgs(string debugInfo)
		{
			// The text is stored as received from the actuator module, without parsing.
			DebugInfo = debugInfo;
		}
	}
}
