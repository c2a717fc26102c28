using System;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls eine Aufgabe ausgeführt wurde.
	/// </summary>
	[Serializable]
	public class TaskExecutedEventArgs : EventArgs
	{
		/// <summary>
		/// Das Ergebnis der Aufgabenausführung
		/// </summary>
		public CommandResult Result { get; private set; }

		/// <summary>
		/// Die Aufgabe, die ausgeführt wurde
		/// </summary>
		public Task ExecutedTask { get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="executedTask">Die Aufgabe, die ausgeführt wurde.</param>
		/// <param name="result">Das Ergebnis der Aufgabe.</param>
		internal TaskExecutedEventArgs(Task executedTask, CommandResult result)
		{
			ExecutedTask = executedTask;
			Result = result;
		}
	}
}
