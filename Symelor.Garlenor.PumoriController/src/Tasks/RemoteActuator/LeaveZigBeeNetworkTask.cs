using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Causes the remote actuator to leave the ZigBee network immediately.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class LeaveZigBeeNetworkTask : Task
	{
		public LeaveZigBeeNetworkTask()
		{
			// The connect command is queued first, so the leave command is only sent once the
			// actuator link is up.
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new LeaveCommand());
		}
	}
}
