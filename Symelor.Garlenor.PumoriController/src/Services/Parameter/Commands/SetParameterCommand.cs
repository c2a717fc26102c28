using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.Parameter.Commands
{
	/// <summary>
	/// Implementation of command SetParameter
	/// </summary>
	[Serializable]
	internal class SetParameterCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => ParameterService.Instance;

		/// <summary>
		/// Parameter info
		/// </summary>
		internal ParameterInfo ParameterInfo { get; private set; }

		/// <summary>
		/// Parameter value which has been set
		/// </summary>
		internal object ParameterValue { get; private set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parameterInfo">Parameter to set</param>
		/// <param name="parameterValue">Value to set</param>
		internal SetParameterCommand (ParameterInfo parameterInfo, object parameterValue)
		{
			// Value is stored before the frame is built because createCommandFrame reads it.
			TotalSteps = 1;
			ParameterInfo = parameterInfo;
			ParameterValue = parameterValue;

			// The value bytes are placed at index 3 onward first; the header fills bytes 0 to 2
			// afterwards.
			var commandFrame = createCommandFrame();
			commandFrame[0] = ParameterService.Command.SetParameter;
			var arrayIndex = 1;
			commandFrame.ToByteArrayBigEndian ((ushort)ParameterInfo.Id, ref arrayIndex);
			AddFrame (commandFrame);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="requestedParameter">Requested parameter</param>
		/// <param name="parameterValue">Value to set</param>
		internal SetParameterCommand (ParameterId requestedParameter, object parameterValue) : this (ParameterInfo.GetParameter (requestedParameter), parameterValue)
		{
		}

		/// <summary>
		/// Creates a byte array with correct size in which the value of the parameter is already set
		/// </summary>
		/// <returns>Byte array</returns>
		private byte[] createCommandFrame()
		{
			// Each case sizes the frame as 3 header bytes plus the value; an interface type not
			// listed leaves it null.
			byte[] commandFrame = null;
			var arrayIndex = -1;

			switch (ParameterInfo.InterfaceType)
			{
				case InterfaceType.UInt8:
					commandFrame = new byte[4];
					// The unboxing cast requires the value to be a boxed byte; another numeric
					// type throws InvalidCastException.
					commandFrame[3] = (byte)ParameterValue;
					break;

				case InterfaceType.UInt16:
					commandFrame = new byte[5];
					arrayIndex = 3;
					commandFrame.ToByteArrayBigEndian ((ushort)ParameterValue, ref arrayIndex);
					break;

				case InterfaceType.UInt32:
					commandFrame = new byte[7];
					arrayIndex = 3;
					commandFrame.ToByteArrayBigEndian ((uint)ParameterValue, ref arrayIndex);
					break;

				case InterfaceType.Int8:
					commandFrame = new byte[4];
					// Convert.ToSByte accepts any convertible numeric value but throws
					// OverflowException outside -128..127; the result is stored as its
					// two's-complement byte.
					commandFrame[3] = (byte)Convert.ToSByte (ParameterValue);
					break;

				case InterfaceType.Int16:
					commandFrame = new byte[5];
					arrayIndex = 3;
					// Unboxing casts here likewise require the exact boxed type.
					commandFrame.ToByteArrayBigEndian ((short)ParameterValue, ref arrayIndex);
					break;

				case InterfaceType.Int32:
					commandFrame = new byte[7];
					arrayIndex = 3;
					commandFrame.ToByteArrayBigEndian ((int)ParameterValue, ref arrayIndex);
					break;

				case InterfaceType.String:
					if (string.IsNullOrEmpty ((string)ParameterValue))
					{
						// Null or empty string is sent as just the terminating zero byte at index
						// 3.
						commandFrame = new byte[4];
					}
					else
					{
						// One byte per character plus the terminating zero; "AB" gives a 6-byte
						// frame.
						commandFrame = new byte[4 + ((string)ParameterValue).Length];
						arrayIndex = 3;
						((string)ParameterValue).ToAsciiByteArrayZeroTerminated (ActiveStringEncoding, commandFrame, ref arrayIndex);
					}
					break;
			}

			return commandFrame;
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			// Frames with another answer byte are ignored here, leaving the command waiting.
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == ParameterService.Answer.WriteParameter)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
					// The result byte is passed on as a parameter result code, including the OK
					// value.
					CommandExecuted ((ParameterResult)receivedFrame.Payload[1]);
				}
				else
				{
					CommandExecuted (CommandResult.InvalidConfirmationStructure);
				}
			}
		}

		#endregion
	} // SetParameterCommand
}
