using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls die Verbindung 
	/// verloren geht. Hier sind bisher keine Ereignisdaten vorgesehen.
	/// </summary>
	[Serializable]
	public class ConnectionLostEventArgs : EventArgs
	{
		/// <summary>
		/// Carries no data; handlers learn only that the link dropped.
		/// </summary>
		public ConnectionLostEventArgs()
		{}
	}
}
