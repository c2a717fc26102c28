/*
 * Sends the one-byte request 0x03 and takes byte 1 of a reply starting with 0x03 as a
 * PasswordLockState. A status frame is stored by the base class instead, because base.AnalyzeFrame
 * runs before the code check and status frames start with 0x30.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// Lock command.
	/// </summary>
	public sealed class LockCommand : LegicAdvant2000Command<PasswordLockState>
	{
		public LockCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0x03);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 0 && frame.FrameData[0] == 0x03;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (PasswordLockState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
