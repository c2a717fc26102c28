using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command GetZigBeeInfo
	/// </summary>
	internal class GetZigBeeInfoCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Actuator info
		/// </summary>
		internal ZigBeeInfo ZigBeeInfo { get; private set; }

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriAirLinkCommandsTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal GetZigBeeInfoCommand()
		{
			// Single-byte request with no arguments.
			TotalSteps = 1;
			AddFrame (new byte[] { RemoteActuatorService.Command.GetZigBeeInfo });
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == RemoteActuatorService.Answer.GetZigBeeInfoResponse)
			{
				// 18 bytes are needed for all fields read below, ending with LQI at index 17.
				if (receivedFrame.Payload.Length >= 18)
				{
					if (receivedFrame.Payload[1] == 0)
					{
						var zigBeeInfo = new ZigBeeInfo();
						// Layout: byte 2 major version, bytes 3-4 minor, byte 5 skipped, bytes
						// 6-13 serial, then status, channel, RSSI, LQI.
						var arrayIndex = 3;
						// The major byte sits just before arrayIndex; e.g. 1 then 0x0017 yields
						// "01.0023".
						zigBeeInfo.FirmwareVersion = $"{receivedFrame.Payload[arrayIndex - 1]:00}.{receivedFrame.Payload.ToUInt16BigEndian (ref arrayIndex):0000}";
						arrayIndex++;
						zigBeeInfo.SerialNumber = $"{receivedFrame.Payload.ToByteArray (ref arrayIndex, 8).ToHexStringBigEndian ()}";
						zigBeeInfo.JoinStatus = (ZigBeeNetworkStatus)receivedFrame.Payload[arrayIndex];
						arrayIndex++;
						zigBeeInfo.ZigBeeChannel = receivedFrame.Payload[arrayIndex];
						arrayIndex++;
						// RSSI is signed, so 0xC4 reads as -60.
						zigBeeInfo.Rssi = (sbyte)receivedFrame.Payload[arrayIndex];
						arrayIndex++;
						zigBeeInfo.Lqi = receivedFrame.Payload[arrayIndex];

						ZigBeeInfo = zigBeeInfo;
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
	} // GetZigBeeInfoCommand
}
