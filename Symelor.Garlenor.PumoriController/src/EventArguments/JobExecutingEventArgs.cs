using System;
using Symelor.Garlenor.PumoriController.Jobs;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein Auftrag ausgeführt wird.
	/// </summary>
	[Serializable]
	public class JobExecutingEventArgs : EventArgs
	{
		/// <summary>
		/// Der aktuelle Fortschritt
		/// </summary>
		public int Progress { get; private set; }

		/// <summary>
		/// Die Liste aus Befehlen, die ausgeführt werden 
		/// und deren Auftrag gegeben wurde.
		/// </summary>
		public Job ExecutingJob { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="executingJob">Die Liste aus Befehlen,
		/// die ausgeführt werden und deren Auftrag gegeben wurde.</param>
		/// <param name="progress">Der aktuelle Fortschritt</param>
		internal JobExecutingEventArgs(Job executingJob, int progress)
		{
			// Also the base of SimpleFileTransferingEventArgs, which adds file details to the same
			// progress.
			ExecutingJob = executingJob;
			Progress = progress;
		}
	}
}
