/*
 * Sends one stored actuator configuration to a connected remote actuator after checking that it
 * belongs there. Only the connect and info commands are queued at first. When the info arrives,
 * CommandExecuted checks device type, access level and programming master, and appends the export
 * and clock commands only if all three pass. TaskExecuted then marks the matching header in the
 * internal key plan as exported and copies the actuator's serial number and battery level into it.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;
using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Connects to a remote actuator and transmits actuator configuration file.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class RemoteExportTask : Task
	{
		private ProgrammerKeyPlan KeyPlan { get; set; }

		private ActuatorInfo ActuatorInfo { get; set; }

		/// <summary>
		/// <see cref="ProgrammerFileHeader" />
		/// </summary>
		internal ProgrammerFileHeader FileToExport { get; set; }

		public RemoteExportTask(ProgrammerFileHeader fileToExport, ProgrammerKeyPlan keyPlan)
		{
			this.FileToExport = fileToExport;
			this.KeyPlan = keyPlan;
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new GetActuatorInfoCommand());
			// TotalSteps is fixed here rather than derived from the queued commands, which grow
			// from two to four during a successful run.
			this.TotalSteps = 103;
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(EventArguments.CommandExecutedEventArgs)" />
		/// </summary>
		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			if (args.Result != CommandResult.Successful)
				return false;

			GetActuatorInfoCommand command = args.ExecutedCommand as GetActuatorInfoCommand;
			if (command != null)
			{
				ActuatorInfo = command.ActuatorInfo;
				// A file DeviceId of 0xFFFF matches any actuator. On a mismatch the actuator's
				// DeviceId picks the error: 0x1923 & 0x0F00 gives 0x0900 and reports not logged
				// in, while 0x1423 gives 0x0400 and reports not compatible.
				if (ActuatorInfo.DeviceId != FileToExport.DeviceId && FileToExport.DeviceId != 0xFFFF)
				{
					if ((ActuatorInfo.DeviceId & 0x0F00) == 0x900)
						args.Result = CommandResult.RemoteActuatorNotLoggedIn;
					else
						args.Result = CommandResult.RemoteActuatorNotCompatible;

					return false;
				}

				// Exporting requires exactly the Programmer access level; any other level reports
				// not logged in.
				if (ActuatorInfo.AccessLevel != ActuatorAccessLevel.Programmer)
				{
					args.Result = CommandResult.RemoteActuatorNotLoggedIn;
					return false;
				}

				// A ProgrammingMasterType of Unknown (0xFF) skips the master check; otherwise the UIDs must
				// compare equal.
				if (FileToExport.ProgrammingMasterType != ProgrammingMasterType.Unknown &&
					((UID)ActuatorInfo.ProgrammingMasterUid).CompareTo(FileToExport.ProgrammingMasterUid) != 0)
				{
					args.Result = CommandResult.RemoteActuatorWrongProgrammingMaster;
					return false;
				}

				// Queued only after every check passes, so a rejected actuator gets neither the
				// export nor the clock command.
				AddCommand(new ExportActuatorCommand(KeyPlan.KeyPlanId, FileToExport.FileId));
				AddCommand(new SetActuatorClockCommand());
			}

			return true;
		}

		/// <summary>
		/// <see cref="Task.TaskExecuted(Symelor.Garlenor.PumoriController.ResultCodes.CommandResult)" />
		/// </summary>
		protected override void TaskExecuted(CommandResult result)
		{
			// ActuatorInfo is set whenever the task succeeds, because the export commands exist
			// only after the info command has filled it.
			if (result == CommandResult.Successful)
			{
				var keyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(KeyPlan.Name);

				if (keyPlanInternal != null)
				{
					var programmerFile = keyPlanInternal.GetProgrammerFileHeader(FileToExport);
					if (programmerFile != null)
					{
						// FileToExport is switched to the key plan's own header instance so
						// callers see the updated status, serial number and battery level.
						FileToExport = programmerFile;

						programmerFile.FileStatus = Symelor.Garlenor.DTO.Actuator.FileStatus.Exported;

						programmerFile.SerialNumber = ActuatorInfo.SerialNumber;
						programmerFile.BatteryLevel = ActuatorInfo.BatteryInfo.BatteryLevel;
					}
				}
			}
		}
	}
}
