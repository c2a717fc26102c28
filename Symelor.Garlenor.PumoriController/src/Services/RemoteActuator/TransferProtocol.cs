namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator
{
	/// <summary>
	/// Fixed sizes and values of the remote actuator answers.
	/// </summary>
	internal static class TransferProtocol
	{
		internal static class GetActuatorInfo
		{
			internal static class BaseProtocol
			{
				internal static class Answer
				{
					/// <summary>
					/// Answer byte, result and the fields up to the info data (through byte 139).
					/// </summary>
					internal const int TotalLength = 140;
				}
			}

			internal static class Version_1_2_10
			{
				internal static class Answer
				{
					/// <summary>
					/// Base answer plus battery type and battery quantity.
					/// </summary>
					internal const int TotalLength = 142;
				}
			}
		}

		internal static class SetTimeInfo
		{
			internal static class DST
			{
				internal const byte NONE = 0;
				internal const byte RULE_BASED = 1;
				internal const byte FIXED = 2;

				/// <summary>
				/// The whole daylight saving time block: the mode byte and 16 bytes of rules or
				/// timestamps.
				/// </summary>
				internal const int LENGTH_DST_NONE = 17;
			}
		}
	}
}
