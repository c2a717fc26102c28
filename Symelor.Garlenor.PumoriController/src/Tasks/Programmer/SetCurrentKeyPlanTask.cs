/*
 * Makes a key plan the programmer's current one by moving into its directory. At first only
 * GetCurrentDirectoryCommand is queued. Once it reports the directory, the change-directory
 * commands from TaskHelper are appended and TotalSteps is reset to match. VirtualProgrammer's
 * CurrentKeyPlan is cleared meanwhile, and it is set to this plan only when no move is needed or
 * when the last change-directory command succeeds.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Sets the current key plan. Reads header of files on programmer.
	/// </summary>
	public sealed class SetCurrentKeyPlanTask : Task
	{
		private ProgrammerKeyPlanInternal KeyPlanInternal { get; set; }

		/// <summary>
		/// <see cref="Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan" />
		/// </summary>
		public ProgrammerKeyPlan KeyPlan { get; private set; }

		public SetCurrentKeyPlanTask(ProgrammerKeyPlan keyPlan)
		{
			this.KeyPlan = keyPlan;
			this.KeyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlan.Name);
			AddCommand(new GetCurrentDirectoryCommand());
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(object, CommandResult)" />
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, CommandResult result)
		{
			if (result != CommandResult.Successful)
				return false;

			// NumberOfExecutedCommands already counts the command just finished, so 1 means the
			// GetCurrentDirectoryCommand queued in the constructor.
			if (this.NumberOfExecutedCommands == 1) //Command[0]==GetCurrentDirectory
			{
				VirtualProgrammer.Instance.CurrentKeyPlan = null;
				if (result == CommandResult.Successful)
				{
					string currentDirectoryName = (executedCommand as GetCurrentDirectoryCommand).FullDirectoryName;
					var cmdGetWorkspace = TaskHelper.GetCommandsForChangeDirectory(currentDirectoryName, KeyPlanInternal.FullDirectoryName);
					if (cmdGetWorkspace.Count > 0)
					{
						AddCommands(cmdGetWorkspace);
					}
					else //Workspace retrieved allready
					{
						VirtualProgrammer.Instance.CurrentKeyPlan = KeyPlanInternal;
					}

					// Example: three change-directory commands give TotalSteps 4, so the final
					// check below fires when the fourth command completes.
					TotalSteps = 1 + cmdGetWorkspace.Count;
					return true;
				}
				return false;
			}

			if (this.NumberOfExecutedCommands == this.TotalSteps)
			{
				if (result == CommandResult.Successful)
				{
					VirtualProgrammer.Instance.CurrentKeyPlan = KeyPlanInternal;
				}
			}

			return true;
		}
	}
}
