/*
 * Requests actuator information with a one-byte frame and parses the fixed-layout answer into an
 * ActuatorInfo. The command uses its own timeout from ConfigurableValues. ValidFrameReceived
 * accepts an answer only if it has the right answer code, is at least the base protocol length and
 * has result byte 0. It reads the fields with a running index that the big-endian readers advance,
 * but resets the index to fixed offsets (52, 88, 101, 132) after variable-length strings and at
 * the UID end. Battery type and quantity are read only when the payload reaches the Version_1_2_10
 * length.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Shared.Common.Timing;
using System;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
	/// <summary>
	/// Implementation of command GetActuatorInfo
	/// </summary>
	internal class GetActuatorInfoCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => RemoteActuatorService.Instance;

		/// <summary>
		/// Actuator info
		/// </summary>
		internal ActuatorInfo ActuatorInfo { get; private set; }

		/// <summary>
		/// Timeout frame of this command. This time will override the global timeout defined for the service comunication.
		/// </summary>
		public override int TimeoutFrame => ConfigurableValues.PumoriGetActuatorInfoCommandTimeoutFrame;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		internal GetActuatorInfoCommand()
		{
			TotalSteps = 1;
			AddFrame (new byte[] { RemoteActuatorService.Command.GetActuatorInfo });
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			// Frames with any other answer code are ignored here and do not end the command.
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == RemoteActuatorService.Answer.GetActuatorInfoResponse)
			{
				// The minimum length guards the fixed-offset reads below; a shorter answer ends
				// the command as InvalidConfirmationStructure.
				if (receivedFrame.Payload.Length >= TransferProtocol.GetActuatorInfo.BaseProtocol.Answer.TotalLength)
				{
					if (receivedFrame.Payload[1] == 0)
					{
						var actuatorInfo = new ActuatorInfo();
						// Fields from offset 2 are read in sequence: DeviceId, then three 16-bit
						// battery values, the two time flags and the UTC offset.
						var arrayIndex = 2;
						actuatorInfo.DeviceId = receivedFrame.Payload.ToUInt16BigEndian (ref arrayIndex);

						// Battery Info
						actuatorInfo.BatteryInfo = new DTO.Actuator.ActuatorBatteryInfo (
							receivedFrame.Payload.ToUInt16BigEndian (ref arrayIndex),
							receivedFrame.Payload.ToUInt16BigEndian (ref arrayIndex),
							receivedFrame.Payload.ToUInt16BigEndian (ref arrayIndex));

						// Time informations
						actuatorInfo.IsTimeSupported = receivedFrame.Payload.ToBoolean (ref arrayIndex);
						actuatorInfo.IsClockRunning = receivedFrame.Payload.ToBoolean (ref arrayIndex);
						actuatorInfo.UtcOffset = receivedFrame.Payload.ToInt16BigEndian (ref arrayIndex);

						// Daylight saving time
						switch (receivedFrame.Payload[arrayIndex])
						{
							// The mode byte decides how far arrayIndex moves. Rule-based and fixed
							// both move it 17 bytes from the mode byte (1+4+12 and 9+4+4), so the
							// clock fields after the switch start at the same offset in either
							// layout.
							case TransferProtocol.SetTimeInfo.DST.NONE:
							{
								actuatorInfo.DaylightSavingTimeMode = DaylightSavingTimeType.NONE;
								arrayIndex += TransferProtocol.SetTimeInfo.DST.LENGTH_DST_NONE;
							}
							break;

							case TransferProtocol.SetTimeInfo.DST.RULE_BASED:
							{
								actuatorInfo.DaylightSavingTimeMode = DaylightSavingTimeType.RULE_BASED;
								arrayIndex++;
								// Each rule is built from four consecutive bytes; the start rule
								// begins right after the mode byte.
								actuatorInfo.DaylightSavingTimeRuleStart = receivedFrame.Payload[arrayIndex].ToDaylightSavingTimeRule (receivedFrame.Payload[arrayIndex + 1], receivedFrame.Payload[arrayIndex+2], receivedFrame.Payload[arrayIndex + 3]);
								arrayIndex += 4;
								actuatorInfo.DaylightSavingTimeRuleEnd = receivedFrame.Payload[arrayIndex].ToDaylightSavingTimeRule (receivedFrame.Payload[arrayIndex + 1], receivedFrame.Payload[arrayIndex + 2], receivedFrame.Payload[arrayIndex + 3]);
								// The 12 covers the 4 end-rule bytes plus 8 further bytes of the
								// block.
								arrayIndex += 12;
							}
							break;

							case TransferProtocol.SetTimeInfo.DST.FIXED:
							{
								actuatorInfo.DaylightSavingTimeMode = DaylightSavingTimeType.FIXED;
								// The fixed start and end timestamps sit 9 bytes past the mode
								// byte.
								arrayIndex += 9;
								try
								{
									actuatorInfo.DaylightSavingTimeFixedStart = new TimeStamp (receivedFrame.Payload.ToUInt32BigEndian (ref arrayIndex));
									actuatorInfo.DaylightSavingTimeFixedEnd = new TimeStamp (receivedFrame.Payload.ToUInt32BigEndian (ref arrayIndex));
								}
								catch (Exception ex)
								{
									// If building a TimeStamp throws, the mode falls back to NONE
									// instead of failing the whole command.
									actuatorInfo.DaylightSavingTimeMode = DaylightSavingTimeType.NONE;

									if (Logger.IsOn)
									{
										Logger.LogCatch (System.Reflection.MethodBase.GetCurrentMethod(), ex);
									}
								}
							}
							break;

							default:
							{
								var message = $"This value ({receivedFrame.Payload[arrayIndex]}) is not supported for the daylight saving time mode.";
								if (Logger.IsOn)
								{
									Logger.Log (System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Warning, message);
								}
								// An unknown mode is logged and then handled like NONE, including
								// its index advance.
								actuatorInfo.DaylightSavingTimeMode = DaylightSavingTimeType.NONE;
								arrayIndex += TransferProtocol.SetTimeInfo.DST.LENGTH_DST_NONE;
							}
							break;
						}

						actuatorInfo.CurrentActuatorClock = new TimeStamp(receivedFrame.Payload.ToUInt32BigEndian (ref arrayIndex));
						actuatorInfo.CurrentProgrammerClock = new TimeStamp(receivedFrame.Payload.ToUInt32BigEndian (ref arrayIndex));

						// Device Info
						actuatorInfo.FirmwareVersion = receivedFrame.Payload.ToAsciiStringZeroTerminated (ActiveStringEncoding, ref arrayIndex);
						// The firmware string has variable length, so the index jumps to the fixed
						// offset 52 for the serial number.
						arrayIndex = 52;
						actuatorInfo.SerialNumber = receivedFrame.Payload.ToUInt32BigEndian (ref arrayIndex);
						actuatorInfo.Name = receivedFrame.Payload.ToAsciiStringZeroTerminated (ActiveStringEncoding, ref arrayIndex);
						arrayIndex = 88;
						actuatorInfo.KeyPlanName = receivedFrame.Payload.ToAsciiStringZeroTerminated (ActiveStringEncoding, ref arrayIndex);
						arrayIndex = 101;

						// Guid
						var guid = new byte[16];
						// Copies raw bytes 101 to 116; System.Guid(byte[]) reads the first three
						// groups little-endian.
						Array.Copy (receivedFrame.Payload, arrayIndex, guid, 0, 16);
						actuatorInfo.Guid = new System.Guid (guid);
						arrayIndex += 16;

						// The hash is at offsets 117 to 120, the access level at 121, and the
						// 10-byte master UID at 122 to 131.
						actuatorInfo.ConfigurationHash = receivedFrame.Payload.ToInt32BigEndian (ref arrayIndex);
						actuatorInfo.AccessLevel = (DTO.Enumerations.ActuatorAccessLevel)receivedFrame.Payload[arrayIndex];
						arrayIndex++;

						var progMasterUid = new byte[10];
						Array.Copy(receivedFrame.Payload, arrayIndex, progMasterUid, 0, 10);
						actuatorInfo.ProgrammingMasterUid = new DTO.MifareUid(progMasterUid);

						// 132 is 122 + 10, the end of the UID. KeyPlanId then occupies 132-133,
						// ActuatorId 134-135 and InfoData 136-139.
						arrayIndex = 132;
						actuatorInfo.KeyPlanId = receivedFrame.Payload.ToUInt16BigEndian(ref arrayIndex);
						actuatorInfo.ActuatorId = receivedFrame.Payload.ToUInt16BigEndian(ref arrayIndex);

						actuatorInfo.InfoData = (DTO.Enumerations.AdditionalFeature)receivedFrame.Payload.ToUInt32BigEndian(ref arrayIndex);

						// Only longer answers carry battery type and quantity, at offsets 140 and
						// 141; shorter answers leave these properties unset.
						if (receivedFrame.Payload.Length >= TransferProtocol.GetActuatorInfo.Version_1_2_10.Answer.TotalLength)
						{
							actuatorInfo.BatteryType = (DTO.Actuator.BatteryType)receivedFrame.Payload[arrayIndex];
							arrayIndex++;
							actuatorInfo.BatteryQuantity = receivedFrame.Payload[arrayIndex];
						}

						// The result is published only after the whole parse has finished, just
						// before CommandExecuted.
						ActuatorInfo = actuatorInfo;
						CommandExecuted();
					}
					else
					{
						// A non-zero result byte is passed on as a RemoteActuatorResult, and no
						// fields are parsed.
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
	} // GetActuatorInfoCommand
}
