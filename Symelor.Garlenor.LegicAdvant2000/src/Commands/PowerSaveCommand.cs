/*
 * Sends the two-byte request 0xBF 0x00 and reads the reply's state byte as a PowerSaveState. Only
 * a reply of exactly two bytes that starts with 0xBF counts as this command's answer. Any other
 * frame gets only the base class's status check.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// PowerSave command.
	/// </summary>	
	public sealed class PowerSaveCommand : LegicAdvant2000Command<PowerSaveState>
	{
		public PowerSaveCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xBF);
			frame.FrameData.Add(0x00);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count == 2 && frame.FrameData[0] == 0xBF;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (PowerSaveState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
