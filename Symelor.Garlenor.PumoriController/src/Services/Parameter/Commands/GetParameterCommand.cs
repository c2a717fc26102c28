/*
 * Builds a GetParameter request and turns the device's read answer into a typed value. The
 * ParameterId constructor resolves the id to its ParameterInfo through ParameterInfo.GetParameter,
 * then chains to the main constructor, which queues the single request frame. When a validated
 * frame arrives, ValidFrameReceived checks, in order, the answer code, the result byte and the
 * payload length expected for the parameter's InterfaceType. It then stores ParameterValue and
 * ends with CommandExecuted, or ends with InvalidConfirmationStructure or the device's
 * ParameterResult.
 */
using System;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.Parameter.Commands
{
	/// <summary>
	/// Implementation of command GetParameter
	/// </summary>
	[Serializable]
	internal class GetParameterCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => ParameterService.Instance;

		/// <summary>
		/// Requested parameter info
		/// </summary>
		internal ParameterInfo ParameterInfo { get; private set; }

		/// <summary>
		/// Parameter value
		/// </summary>
		internal object ParameterValue { get; private set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="requestedParameter">Requested parameter</param>
		internal GetParameterCommand (ParameterInfo requestedParameter)
		{
			TotalSteps = 1;
			ParameterInfo = requestedParameter;

			// Frame layout is the opcode at byte 0 and the 16-bit id high byte first at bytes 1
			// and 2, so id 0x0102 gives {opcode, 0x01, 0x02}.
			var commandFrame = new byte[3];
			commandFrame[0] = ParameterService.Command.GetParameter;
			var arrayIndex = 1;
			// The cast keeps only the low 16 bits of the id, and the call advances arrayIndex past
			// the two bytes it writes.
			commandFrame.ToByteArrayBigEndian ((ushort)ParameterInfo.Id, ref arrayIndex);
			AddFrame (commandFrame);
		}

		/// <summary>
		/// Resolves the id to its ParameterInfo first, so the main constructor can read Id and,
		/// later, InterfaceType from it.
		/// </summary>
		internal GetParameterCommand (ParameterId requestedParameter) : this (ParameterInfo.GetParameter ( requestedParameter))
		{
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == ParameterService.Answer.ReadParameter)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
					if (receivedFrame.Payload[1] == (byte)ParameterResult.Successful)
					{
						// Value bytes start after the answer code and the result byte.
						var valueStartIndex = 2;

						if (ParameterInfo.InterfaceType == InterfaceType.UInt8)
						{
							// Expected length is 2 header bytes plus the value size: 3 for 8-bit,
							// 4 for 16-bit and 6 for 32-bit values. The match must be exact, so
							// extra trailing bytes are rejected too.
							if (receivedFrame.Payload.Length == 3)
							{
								ParameterValue = receivedFrame.Payload[2];
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);								
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.UInt16)
						{
							if (receivedFrame.Payload.Length == 4)
							{
								// For example, payload {code, 0, 0x01, 0x2C} yields 300.
								ParameterValue = receivedFrame.Payload.ToUInt16BigEndian (ref valueStartIndex);
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.UInt32)
						{
							if (receivedFrame.Payload.Length == 6)
							{
								ParameterValue = receivedFrame.Payload.ToUInt32BigEndian (ref valueStartIndex);
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.Int8)
						{
							if (receivedFrame.Payload.Length == 3)
							{
								// The cast reinterprets the byte as signed, so 0xFF becomes -1.
								ParameterValue = (sbyte)receivedFrame.Payload[2];
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.Int16)
						{
							if (receivedFrame.Payload.Length == 4)
							{
								ParameterValue = receivedFrame.Payload.ToInt16BigEndian (ref valueStartIndex);
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.Int32)
						{
							if (receivedFrame.Payload.Length == 6)
							{
								ParameterValue = receivedFrame.Payload.ToInt32BigEndian (ref valueStartIndex);
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
						else if (ParameterInfo.InterfaceType == InterfaceType.String)
						{
							if (receivedFrame.Payload.Length >= 2)
							{
								// Reads from offset 2 up to the zero terminator using
								// ActiveStringEncoding.
								ParameterValue = receivedFrame.Payload.ToAsciiStringZeroTerminated (ActiveStringEncoding, ref valueStartIndex);
								CommandExecuted();
							}
							else
							{
								CommandExecuted (CommandResult.InvalidConfirmationStructure);
							}
						}
					}
					else
					{
						CommandExecuted ((ParameterResult)receivedFrame.Payload[1]);
					}
				}
				else
				{
					// A payload holding only the answer code carries no result byte.
					CommandExecuted (CommandResult.InvalidConfirmationStructure);
				}
			}
			else
			{
				CommandExecuted (CommandResult.InvalidConfirmationStructure);
			}
		}

		#endregion
	} // GetParameterCommand
}
