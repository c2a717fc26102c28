/*
 * Sends the one-byte request 0xBA and reads byte 1 of a reply starting with 0xBA as a StatusState.
 * A status frame starts with 0x30, so it is not this reply; the base class stores it in Status
 * instead.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// Superuser command.
	/// </summary>	
	public sealed class SuperuserModeCommand : LegicAdvant2000Command<StatusState>
	{
		public SuperuserModeCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xBA);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xBA;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (StatusState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
