using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command DisconnectActuator
	/// </summary>
	internal class DisconnectActuatorCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriDisconnectActuatorCommandTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal DisconnectActuatorCommand()
		{
			// Single-byte request; the state becomes disconnected whatever the answer says.
			TotalSteps = 1;
			AddFrame (new byte[] { RemoteActuatorService.Command.DisconnectActuatorId });
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == RemoteActuatorService.Answer.DisconnectActuatorIdResponse)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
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

				// Raised for every matching answer, whether it succeeded, failed or was too short.
				RemoteActuatorService.Instance.FireDisconnectedEvent(ActuatorConnectionState.Disconnected);
			}
		}

		#endregion
	} // DisconnectActuatorCommand
}
