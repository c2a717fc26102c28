using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command Leave
	/// </summary>
	internal class LeaveCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriAirLinkCommandsTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal LeaveCommand()
		{
			// Single-byte request; the answer carries only a result code.
			AddFrame (new byte[] { RemoteActuatorService.Command.ZigBeeLeave });
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == RemoteActuatorService.Answer.ZigBeeLeaveResponse)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
					// Result 0 means success; any other value is reported as a remote actuator
					// result code.
					if (receivedFrame.Payload[1] == 0)
					{
						CommandExecuted();
					}
					else
					{
						CommandExecuted ((RemoteActuatorResult)receivedFrame.Payload[1]);
					}
				}
				else
				{
					CommandExecuted (CommandResult.InvalidConfirmationStructure);
				}
			}
		}

		#endregion
	} // LeaveCommand
}
