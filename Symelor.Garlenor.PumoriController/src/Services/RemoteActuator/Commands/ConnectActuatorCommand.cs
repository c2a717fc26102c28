using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command ConnectActuator
	/// </summary>
	internal class ConnectActuatorCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriConnectActuatorCommandTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal ConnectActuatorCommand()
		{
			// Single-byte request; its outcome also drives the service's connection state event.
			TotalSteps = 1;
			AddFrame (new byte[] { RemoteActuatorService.Command.ConnectActuatorId });
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == RemoteActuatorService.Answer.ConnectActuatorIdResponse)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
					if (receivedFrame.Payload[1] == 0)
					{
						CommandExecuted();
						// Despite the event name, Connected is reported on success.
						RemoteActuatorService.Instance.FireDisconnectedEvent(ActuatorConnectionState.Connected);
					}
					else
					{
						CommandExecuted ((RemoteActuatorResult)receivedFrame.Payload[1]);
						// Any failure, including a malformed answer below, reports the actuator as
						// disconnected.
						RemoteActuatorService.Instance.FireDisconnectedEvent(ActuatorConnectionState.Disconnected);
					}
				}
				else
				{
					CommandExecuted (CommandResult.InvalidConfirmationStructure);
					RemoteActuatorService.Instance.FireDisconnectedEvent(ActuatorConnectionState.Disconnected);
				} 
			}
		}

		#endregion
	} // ConnectActuatorCommand
}
