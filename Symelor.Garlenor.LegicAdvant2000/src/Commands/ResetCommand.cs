/*
 * Sends the one-byte request 0xB7 and takes a status frame as its reply. IsFrameForThisCommand
 * uses the same test as the base class's status check. So one status frame sets both Status and
 * Result, each built by GetStatus from the same bytes.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// Reset command.
	/// </summary>	
	public sealed class ResetCommand : LegicAdvant2000Command<Status>
	{
		public ResetCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xB7);
			AddFrame(frame);
		}		

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 7 && frame.FrameData[0] == 0x30;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = GetStatus(receivedFrame);

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
