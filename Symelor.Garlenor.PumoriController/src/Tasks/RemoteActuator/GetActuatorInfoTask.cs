/*
 * Connects to a remote actuator and reads its information. The connect and info commands run in
 * that order. CommandExecuted keeps the ActuatorInfo from the info command and lets the connect
 * command pass without effect.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;
using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Connects to a remote actuator and gets actuator information.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class GetActuatorInfoTask : Task
	{
		public GetActuatorInfoTask()
		{
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new GetActuatorInfoCommand());
		}

		/// <summary>
		/// <see cref="ActuatorInfo" />
		/// </summary>
		public ActuatorInfo ActuatorInfo { get; set; }

		/// <summary>
		/// <see cref="Task.CommandExecuted(EventArguments.CommandExecutedEventArgs)" />
		/// </summary>
		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			// On any failed command ActuatorInfo keeps its previous value, which is null unless
			// the info command succeeded or the public setter was used.
			if (args.Result != CommandResult.Successful)
				return false;

			// Only the GetActuatorInfoCommand carries data; for the connect command the cast
			// yields null and the method just returns true.
			GetActuatorInfoCommand command = args.ExecutedCommand as GetActuatorInfoCommand;
			if (command != null)
			{
				ActuatorInfo = command.ActuatorInfo;
			}

			return true;
		}
	}
}
