/*
 * Connects to a remote actuator and reads its ZigBee information. After the connect command, the
 * GetZigBeeInfoCommand result is copied into ZigBeeInfo; a failure at either step leaves the
 * property unchanged.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.EventArguments;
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
	/// Gets ZigBee information from the remote actuator.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class GetZigBeeInfoTask : Task
	{
		public GetZigBeeInfoTask()
		{
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new GetZigBeeInfoCommand());
		}

		/// <summary>
		/// <see cref="ZigBeeInfo" />
		/// </summary>
		public ZigBeeInfo ZigBeeInfo { get; set; }

		/// <summary>
		/// <see cref="Task.CommandExecuted(EventArguments.CommandExecutedEventArgs)" />
		/// </summary>
		protected override bool CommandExecuted(CommandExecutedEventArgs args)
		{
			// Returning false here leaves ZigBeeInfo as it was, which is null unless it was set
			// through the public setter.
			if (args.Result != CommandResult.Successful)
				return false;

			// The connect command fails this cast and passes through with true; only the ZigBee
			// command sets the property.
			GetZigBeeInfoCommand command = args.ExecutedCommand as GetZigBeeInfoCommand;
			if (command != null)
			{
				ZigBeeInfo = command.ZigBeeInfo;
			}

			return true;
		}
	}
}
