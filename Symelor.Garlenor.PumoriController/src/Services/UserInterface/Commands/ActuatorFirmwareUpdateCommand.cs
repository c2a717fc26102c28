using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.UserInterface.Commands
{
	/// <summary>
	/// Implementation of command ActuatorFirmwareUpdate
	/// </summary>
	internal class ActuatorFirmwareUpdateCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => UserInterfaceService.Instance;

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// 5min
		/// </summary>
		public override int TimeoutFrame => 300000;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal ActuatorFirmwareUpdateCommand (string firmwareVersion, byte lineType)
		{
			// Frame: command byte, 12 bytes for the version text, then the line type in the last
			// byte.
			var commandFrame = new byte[14];
			commandFrame[0] = 18;
			var arrayIndex = 1;
			// The version text must fit 12 ASCII bytes, or lineType would not land at index 13 or
			// the copy would overrun the frame.
			firmwareVersion.ToAsciiByteArray().ToByteArray (commandFrame, ref arrayIndex);
			commandFrame[arrayIndex] = lineType;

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
				// Answer 19 is the final result; 20 is an intermediate progress report.
				if (receivedFrame.Payload[0] == 19)
				{
					if (receivedFrame.Payload.Length >= 2)
					{
						if (receivedFrame.Payload[1] == 0)
						{
							CommandExecuted();
						}
						else
						{
							CommandExecuted ((RemoteFirmwareUpdateResult)receivedFrame.Payload[1]);
						}
					}
					else
					{
						CommandExecuted (CommandResult.InvalidConfirmationStructure);
					}
				}
				else if (receivedFrame.Payload[0] == 20 && receivedFrame.Payload.Length >= 4)
				{
					// Progress is in byte 3 and is capped at 100 before being reported.
					var progressPercent = Math.Min ((int)receivedFrame.Payload[3], 100);
					FireExecutingEvent (progressPercent);
				}
			}
		}

		#endregion
	} // ActuatorFirmwareUpdateCommand
}
