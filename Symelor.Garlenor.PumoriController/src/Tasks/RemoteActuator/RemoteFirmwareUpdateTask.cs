using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.UserInterface.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.RemoteActuator
{
	/// <summary>
	/// Changes the firmware revision of a remote actuator - pending or immediately, depending on whether it is online. <br/>Requires the following parameter: <br/>
	/// <see cref="Services.Parameter.ParameterId">AccessLevel</see>
	/// </summary>
	public class RemoteFirmwareUpdateTask : Task
	{
		public RemoteFirmwareUpdateTask(string firmwareVersion, byte lineType)
		{
			AddCommand(new ActuatorFirmwareUpdateCommand(firmwareVersion, lineType));
			TotalSteps = 100;
		}
	}
}
