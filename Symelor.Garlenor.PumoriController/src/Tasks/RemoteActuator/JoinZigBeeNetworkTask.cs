using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Causes the remote actuator to join to the ZigBee network immediately.<br />
	/// Requires the following parameters:<br />
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class JoinZigBeeNetworkTask : Task
	{
		/// <summary>
		/// As with leaving, the actuator must be connected before the join command is sent.
		/// </summary>
		public JoinZigBeeNetworkTask()
		{
			AddCommand(new ConnectActuatorCommand());
			AddCommand(new JoinCommand());
		}
	}
}
