using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using System;
using System.Linq;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command ImportTraceBack
	/// </summary>
	internal class ImportTraceBackCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriImportTraceBackTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal ImportTraceBackCommand()
		{
			// Single-byte request; progress frames may arrive before the final result.
			AddFrame (new byte[] { RemoteActuatorService.Command.ImportTraceBackData });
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
				if (receivedFrame.Payload[0] == RemoteActuatorService.Answer.ImportTraceBackDataResponse)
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
				else if (receivedFrame.Payload[0] == RemoteActuatorService.Answer.ImportTraceBackDataProgress && receivedFrame.Payload.Length >= 2)
				{
					// Progress is in byte 1, capped at 100.
					var progressPercent = Math.Min((int)receivedFrame.Payload[1], 100);
					FireExecutingEvent (progressPercent);
				}
			}
		}

		#endregion
	} // ImportTraceBackCommand
}
