using System;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls die Firmware vollständig 
	/// aktualisiert wurde.
	/// </summary>
	[Serializable]
	public class FirmwareUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// Ergebnis der Firmware-Aktualisierung
		/// </summary>
		public CommandResult Result { get; private set;}

		/// <summary>
		/// Grundsätzliches Ergebnis der Ausführung
		/// </summary>
		public FirmwareUpdateResult ResultFirmwareUpdate { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="result">Ergebnis der Firmware-Aktualisierung</param>
		internal FirmwareUpdatedEventArgs(CommandResult result)
		{
			// This constructor leaves ResultFirmwareUpdate at its enum default, so only Result is
			// meaningful here.
			Result = result;
		}

		internal FirmwareUpdatedEventArgs(
			FirmwareUpdateResult result, CommandResult originalResult)
		{
			// The overall update outcome and the underlying command result are reported side by
			// side.
			ResultFirmwareUpdate = result;
			Result = originalResult;
		}
	}
}
