using System;
using Symelor.Garlenor.PumoriController.Services;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein Befehl ausgeführt wird.
	/// </summary>
	[Serializable]
	public class CommandExecutingEventArgs : EventArgs
	{
		/// <summary>
		/// Der Befehl, welcher ausgeführt wird
		/// </summary>
		public ICommand ExecutingCommand { get; private set; }

		/// <summary>
		/// Gesamtzahl auszuführender Schritte
		/// </summary>
		public int TotalSteps { get; private set; }

		/// <summary>
		/// Aktueller Schritt
		/// </summary>
		public int CurrentStep { get; private set; }

		internal CommandExecutingEventArgs(
			ICommand executingCommand,
			int totalSteps, int currentStep)
		{
			// CurrentStep is reported against TotalSteps, for example step 2 of 4.
			ExecutingCommand = executingCommand;
			TotalSteps = totalSteps;
			CurrentStep = currentStep;
		}
	}
}
