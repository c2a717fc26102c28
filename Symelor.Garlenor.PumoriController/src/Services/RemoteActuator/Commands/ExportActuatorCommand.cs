using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using System;
using System.Linq;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command ExportActuator
	/// </summary>
	internal class ExportActuatorCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriExportActuatorCommandTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal ExportActuatorCommand(ushort keyPlanId, ushort actuatorId)
		{
			// Frame: command byte, key plan id and actuator id, each two bytes big-endian.
			var commandFrame = new byte[5];
			commandFrame[0] = RemoteActuatorService.Command.ExportActuatorData;
			var arrayIndex = 1;
			commandFrame.ToByteArrayBigEndian (keyPlanId, ref arrayIndex);
			commandFrame.ToByteArrayBigEndian (actuatorId, ref arrayIndex);

			AddFrame (commandFrame);
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0)
			{
				// The final response carries a result code; progress frames carry a percentage in
				// byte 1.
				if (receivedFrame.Payload[0] == RemoteActuatorService.Answer.ExportActuatorDataResponse)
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
				}
				else if (receivedFrame.Payload[0] == RemoteActuatorService.Answer.ExportActuatorDataProgress && receivedFrame.Payload.Length >= 2)
				{
					// Capped at 100 so a device value above it is not passed on.
					var progressPercent = Math.Min((int)receivedFrame.Payload[1], 100);
					FireExecutingEvent (progressPercent);
				}
			}
		}

		#endregion
	} // ExportActuatorCommand
}
