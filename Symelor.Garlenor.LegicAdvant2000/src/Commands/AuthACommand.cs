/*
 * Sends the one-byte request 0xD0 and reads its reply into an AuthAAnswer. The state byte at
 * offset 1 is read from every matching reply. Bytes 2 to 9 go through ToUInt32BigEndian into
 * RandomNumber only when the reply holds at least ten bytes; otherwise RandomNumber keeps its
 * default.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// AuthA command.
	/// </summary>	
	public sealed class AuthACommand : LegicAdvant2000Command<AuthAAnswer>
	{
		public AuthACommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xD0);
			AddFrame(frame);
		}		

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			// Only three bytes are guaranteed; the random number is read below only when
			// ten are present.
			return frame.FrameData.Count > 2 && frame.FrameData[0] == 0xD0;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new AuthAAnswer();
				Result.AuthState = (AuthState)receivedFrame.FrameData[1];
				// A short reply, such as one of three bytes, still counts as analyzed with only
				// AuthState filled.
				if (receivedFrame.FrameData.Count >= 10)
					Result.RandomNumber = receivedFrame.FrameData.GetRange(2, 8).ToArray().ToUInt32BigEndian();

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
