using System;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein Befehl ausgeführt wurde.
	/// </summary>
	[Serializable]
	public class CommandExecutedEventArgs : EventArgs
	{
		public CommandResult Result { get; internal set; }

		public ICommand ExecutedCommand { get; private set; }

		internal CommandExecutedEventArgs(ICommand executedCommand, CommandResult result)
		{
			// Result has an internal setter, so the library may adjust it after construction
			// before handlers read it.
			ExecutedCommand = executedCommand;
			Result = result;
		}
	}
}
