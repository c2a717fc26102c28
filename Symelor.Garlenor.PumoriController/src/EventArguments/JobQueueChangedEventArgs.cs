using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls sich der Jobwarteschlange geändert hat.
	/// </summary>
	[Serializable]
	public class JobQueueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Anzahl anstehender Jobs in der Job-Queue
		/// </summary>
		public int NumberOfPendingJobs { get; private set; }
		/// <summary>
		/// Gibt an, ob ein Job hinzugefügt oder aus der Queue entfernt wurde.
		/// </summary>
		public JobAction Action { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="numberOfPendingJobs">Anzahl anstehender Jobs in der Job-Queue</param>
		/// <param name="action">Gibt an, ob ein Job hinzugefügt oder aus der Queue entfernt wurde.</param>
		internal JobQueueChangedEventArgs(int numberOfPendingJobs, JobAction action)
		{
			// The count is taken at the moment of the change, after the add or remove given by
			// Action.
			NumberOfPendingJobs = numberOfPendingJobs;
			Action = action;
		}
	}
}
