using System;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls eine Benutzerdatei übertragen wird.
	/// </summary>
	[Serializable]
	public class SimpleFileTransferingEventArgs : JobExecutingEventArgs
	{
		/// <summary>
		/// Die Datei, welche gerade übertragen wird
		/// </summary>
		public ProgrammerFile TransferingFile { get; private set; }
		/// <summary>
		/// Anzahl von Dateien, die insgesamt angefragt werden
		/// </summary>
		public int NumberOfTotalFiles { get; private set; }
		/// <summary>
		/// Nummer der Datei, die gerade angefragt wird
		/// </summary>
		public int NumberOfCurrentFile { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="executingJob">Der Auftrag, welcher abegarbeitet wird.</param>
		/// <param name="progress">Der Fortschritt.</param>
		/// <param name="transferingFile">Die Datei, welche gerade übertragen wird</param>
		/// <param name="numberOfTotalFiles">Anzahl von Dateien, die insgesamt angefragt werden</param>
		/// <param name="numberOfCurrentFile">Nummer der Datei, die gerade angefragt wird</param>
		internal SimpleFileTransferingEventArgs(Job executingJob, int progress, ProgrammerFile transferingFile, int numberOfTotalFiles, int numberOfCurrentFile)
			: base(executingJob, progress)
		{
			// Current file number and total let a handler show, for example, file 2 of 5 alongside
			// the job progress.
			TransferingFile = transferingFile;
			NumberOfTotalFiles = numberOfTotalFiles;
			NumberOfCurrentFile = numberOfCurrentFile;
		}
	}
}
