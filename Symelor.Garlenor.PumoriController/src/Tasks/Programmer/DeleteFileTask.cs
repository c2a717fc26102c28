/*
 * Deletes a set of programmer files and then drops their headers from the in-memory key plan. The
 * constructor queues one DeleteFileCommand per header. CommandExecuted collects each header that a
 * successful command reports as deleted. TaskExecuted runs after the commands and removes exactly
 * those collected headers from the internal key plan, which is looked up by the parent plan's
 * name.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	public class DeleteFileTask : Task, IParentKeyPlan
	{
		/// <summary>
		/// Internal counterpart of ParentKeyPlan, resolved once by name in the constructor;
		/// TaskExecuted edits its header lists.
		/// </summary>
		private ProgrammerKeyPlanInternal ParentKeyPlanInternal { get; set; }

		/// <summary>
		/// <see cref="Task.IsCurrentKeyPlanRequired" />
		/// </summary>
		internal override bool IsCurrentKeyPlanRequired
		{
			get { return true; }
		}

		public string FileName { get; private set; }

		/// <summary>
		/// Contains all <see cref="ProgrammerFileHeader">programmer files</see> that have been deleted.
		/// </summary>
		public List<ProgrammerFileHeader> DeletedActuatorFiles { get; private set; }

		public ProgrammerKeyPlan ParentKeyPlan { get; private set; }

		public DeleteFileTask(IList<ProgrammerFileHeader> filesToDelete, ProgrammerKeyPlan parentKeyPlan)
		{
			DeletedActuatorFiles = new List<ProgrammerFileHeader>();
			ParentKeyPlan = parentKeyPlan;
			ParentKeyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(parentKeyPlan.Name);
			foreach (ProgrammerFileHeader file in filesToDelete)
			{
				AddCommand(new DeleteFileCommand(file));
			}

			CalculateTotalSteps();
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(object, Symelor.Garlenor.PumoriController.ResultCodes.CommandResult)" />
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, CommandResult result)
		{
			if (result != CommandResult.Successful)
				return false;

			DeleteFileCommand command = executedCommand as DeleteFileCommand;
			if (command != null)
			{
				// A successful command that reports no DeletedFile is skipped, so only headers
				// actually reported back are removed later.
				if (command.DeletedFile != null)
					DeletedActuatorFiles.Add(command.DeletedFile);
			}

			return true;
		}

		/// <summary>
		/// <see cref="Task.TaskExecuted(Symelor.Garlenor.PumoriController.ResultCodes.CommandResult)" />
		/// </summary>
		protected override void TaskExecuted(CommandResult result)
		{
			// The result is not checked here, so headers of files deleted before a failing command
			// are still removed from the key plan.
			foreach (var header in DeletedActuatorFiles)
			{
				ParentKeyPlanInternal.RemoveProgrammerFileHeader(header);
			}
		}
	}
}
