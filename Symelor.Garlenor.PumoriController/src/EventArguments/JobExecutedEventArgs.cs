using System;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein Auftrag ausgeführt 
	/// wurde.
	/// </summary>
	[Serializable]
	public class JobExecutedEventArgs : EventArgs
	{
		/// <summary>
		/// Das Ergebnis der Auftragsausführung
		/// </summary>
		public CommandResult Result { get; private set; }

		/// <summary>
		/// Der Auftrag, der ausgeführt wurde
		/// </summary>
		public Job ExecutedJob { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="executedJob">Der Auftrag, der ausgeführt wurde.</param>
		/// <param name="result">Das Ergebnis des Auftrags.</param>
		internal JobExecutedEventArgs(Job executedJob, CommandResult result)
		{
			// The job is referenced, not copied, so handlers see its current state.
			ExecutedJob = executedJob;
			Result = result;
		}
	}
}
