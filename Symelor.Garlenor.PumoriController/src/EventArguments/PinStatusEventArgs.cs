using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein neuer Pin-Wert empfangen wird.
	/// </summary>
	public class PinStatusEventArgs : EventArgs
	{
		/// <summary>
		/// Der Gesamte Pin-Status von Kataly
		/// </summary>
		public PinStatus PinStatus { get; set; }
	}
}
