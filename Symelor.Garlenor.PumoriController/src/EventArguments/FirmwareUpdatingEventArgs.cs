using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls an der Firmware 
	/// Aktualisierungen vorgenommen werden.
	/// </summary>
	[Serializable]
	public class FirmwareUpdatingEventArgs : EventArgs
	{
		/// <summary>
		/// Der aktuelle Fortschritt
		/// </summary>
		public int Progress { get; private set; }

		/// <summary>
		/// Der aktuelle Update-Status
		/// </summary>
		public UpdateStatus Status { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="status">Der aktuelle Update-Status</param>
		/// <param name="progress">Der aktuelle Fortschritt</param>
		internal FirmwareUpdatingEventArgs(UpdateStatus status, int progress)
		{
			// Progress is passed through unchanged; its scale is set by whoever raises the event.
			Status = status;
			Progress = progress;
		}
	}
}
