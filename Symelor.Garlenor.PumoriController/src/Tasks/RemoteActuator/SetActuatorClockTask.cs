/*
 * Sets the clock of a connected remote actuator. After the connect and info commands,
 * CommandExecuted appends the SetActuatorClockCommand only if the actuator reports an access level
 * other than None. When that command completes, its daylight-saving flag is copied into
 * HasDaylightSavingTimeAdjusted.
 */
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;
using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	public class SetActuatorClockTask : Task
	{
		public SetActuatorClockTask()
		{
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new GetActuatorInfoCommand());
		}

		/// <summary>
		/// <see cref="Task.CommandExecuted(EventArguments.CommandExecutedEventArgs)" />
		/// </summary>
		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			if (args.Result != CommandResult.Successful)
				return false;

			var command = args.ExecutedCommand as GetActuatorInfoCommand;
			if (command != null)
			{
				// Unlike the export task, any access level except None is enough to set the clock.
				if (command.ActuatorInfo.AccessLevel == Symelor.Garlenor.DTO.Enumerations.ActuatorAccessLevel.None)
				{
					args.Result = CommandResult.RemoteActuatorNotLoggedIn;
					return false;
				}

				AddCommand(new SetActuatorClockCommand());
			}

			// Checked separately because the clock command is appended later and arrives here as
			// its own executed command.
			var setClockCommand = args.ExecutedCommand as SetActuatorClockCommand;
			if (setClockCommand != null)
			{
				HasDaylightSavingTimeAdjusted = setClockCommand.HasDaylightSavingTimeAdjusted;
			}

			return true;
		}

		/// <summary>
		/// <see cref="HasDaylightSavingTimeAdjusted"/>
		/// </summary>
		public bool HasDaylightSavingTimeAdjusted { get; private set; }
	}
}
