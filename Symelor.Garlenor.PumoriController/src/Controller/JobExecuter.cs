using System;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Controller
{
	/// <summary>
	/// Klasse, um die EventHandler zu wrappen, die der Programmer im Endeffekt aufrufen muss.
	/// </summary>
	/// <typeparam name="TEventArgs">Eventhandlern, die Ausgeführt werden</typeparam>
	internal class JobExecuter<TEventArgs> where TEventArgs : ExecutedEventArgs, new()
	{
		/// <summary>
		/// Wird aufgerufen, falls eine Datei übertragen wird.
		/// </summary>
		internal EventHandler<FileTransferingEventArgs> FileTransferingEventHandler
		{ get; set; }
		/// <summary>
		/// Wird aufgerufen, falls ein Vorgang gerade ausgeführt wird
		/// </summary>
		internal EventHandler<ExecutingEventArgs> ExecutingEventHandler { get; set; }
		/// <summary>
		/// Wird aufgerufen, falls ein Vorgang ausgeführt wird
		/// </summary>
		internal EventHandler<TEventArgs> ExecutedEventHandler { get; set; }
		/// <summary>
		/// Der Auftrag, welche die Eventhandler behandeln soll
		/// </summary>
		internal Job Job { get; set; }
		/// <summary>
		/// Die Methode, welche als Wrapper-EventHandler dient bei vorhandenen Zusätzlichen Berechnungen
		/// </summary>
		internal ExecutedDelegate<TEventArgs> OnExecuted { get; set; }

		/// <summary>
		/// Der OnJobFileTransferingEvent-Handler
		/// </summary>
		/// <param name="sender">Der Absender des Ereignisses</param>
		/// <param name="e">Das zu übertragende Ereignis</param>
		private void OnJobFileTransfering(
			object sender, FileTransferingEventArgs e)
		{
			// Subscribed only when a handler is set, so this Invoke has a target.
			FileTransferingEventHandler.Invoke(sender, e);
		}

		/// <summary>
		/// Der OnJobExecutingEvent-Handler
		/// </summary>
		/// <param name="sender">Der Absender des Ereignisses</param>
		/// <param name="args">Die Daten des aktuellen Ereignisses</param>
		private void OnJobExecuting(object sender, JobExecutingEventArgs args)
		{
			// Only Progress is forwarded; the job reference is dropped.
			ExecutingEventHandler.Invoke(
				sender,
				new ExecutingEventArgs { Progress = args.Progress });
		}

		/// <summary>
		/// Der OnJobExecutedEvent-Handler
		/// </summary>
		/// <param name="sender">Der Absender des Ereignisses</param>
		/// <param name="args">Die Daten des aktuellen Ereignisses</param>
		private void OnJobExecuted(object sender, JobExecutedEventArgs args)
		{
			// Without OnExecuted, the result maps to three outcomes: Successful,
			// ActuatorAccessInvalidValues as invalid parameter, and all else as common failure.
			if (OnExecuted == null)
			{
				if (args.Result == CommandResult.Successful)
				{
					ExecutedEventHandler.Invoke(sender,
						new TEventArgs
						{
							GeneralResult = ExecutionResult.Success
						});
					return;
				}
				if (args.Result == CommandResult.ActuatorAccessInvalidValues)
				{
					ExecutedEventHandler.Invoke(sender,
						new TEventArgs
						{
							GeneralResult =
							ExecutionResult.InvalidParameter
						});
					return;
				}
				ExecutedEventHandler.Invoke(sender,
					new TEventArgs
					{
						GeneralResult = ExecutionResult.CommonFailure
					});
				return;
			}
			// With OnExecuted set, it builds the arguments itself and the default mapping is
			// skipped.
			var newArgs = OnExecuted(sender, args);
			ExecutedEventHandler.Invoke(sender, newArgs);
		}

		/// <summary>
		///  Startet den Auftrag.
		/// </summary>
		internal void Start()
		{
			// Each handler is attached before Execute, so events raised at once are not missed.
			if (ExecutingEventHandler != null)
			{
				Job.Executing += OnJobExecuting;
			}
			if (FileTransferingEventHandler != null)
			{
				Job.FileTransfering += OnJobFileTransfering;
			}

			if (ExecutedEventHandler != null)
			{
				Job.Executed += OnJobExecuted;
			}
			Job.Execute();
		}
	}
}
