using System;
using Symelor.Garlenor.PumoriController.Tasks;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls eine Aufgabe ausgeführt wird.
	/// </summary>
	[Serializable]
	public class TaskExecutingEventArgs : EventArgs
	{
		/// <summary>
		/// Die Aufgabe, welche ausgeführt wird
		/// </summary>
		public Task ExecutingTask { get; private set; }

		/// <summary>
		/// Gesamtzahl auszuführender Schritte
		/// </summary>
		public int TotalSteps { get; private set; }

		/// <summary>
		/// Aktueller Schritt
		/// </summary>
		public int CurrentStep { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="executingTask">Die Aufgabe, welche ausgeführt wird</param>
		/// <param name="totalSteps">Gesamtzahl auszuführender Schritte</param>
		/// <param name="currentStep">Aktueller Schritt</param>
		internal TaskExecutingEventArgs(Task executingTask, int totalSteps, int currentStep)
		{
			// CurrentStep is reported against TotalSteps, for example step 3 of 8.
			ExecutingTask = executingTask;
			TotalSteps = totalSteps;
			CurrentStep = currentStep;
		}
	}
}
