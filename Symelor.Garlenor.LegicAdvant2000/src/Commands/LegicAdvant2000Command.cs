/*
 * Base for the command classes. It holds one Answer<T>, created in the constructor, that backs
 * both Result and Status. Each derived AnalyzeFrame calls this AnalyzeFrame first, which stores a
 * status frame in Status; the subclass then tests the same frame for its own reply.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// LegicAdvant 2000 command.
	/// </summary>
	public abstract class LegicAdvant2000Command<T> : Command<Answer<T>>
	{
		/// <summary>
		/// The result of a command.
		/// </summary>
		public T Result
		{
			get
			{
				return CommandResultValue.Result;
			}
			set
			{
				CommandResultValue.Result = value;
			}
		}

		/// <summary>
		/// The status.
		/// </summary>
		public Status Status
		{
			get
			{
				return CommandResultValue.Status;
			}
			set
			{
				CommandResultValue.Status = value;
			}
		}
		

		public LegicAdvant2000Command()
		{
			CommandResultValue = new Answer<T>();
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			// A status frame has more than seven bytes and 0x30 at offset 0. Any other frame
			// leaves Status unchanged.
			if (IsFrameAStatus(receivedFrame))
			{
				Status = GetStatus(receivedFrame);
				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}

		protected Status GetStatus(IFrame receivedFrame)
		{
			// Returns null for any frame that is not a status frame. Bytes 2 to 4 are never read.
			Status status = null;

			if (receivedFrame.FrameData.Count > 7 && receivedFrame.FrameData[0] == 0x30)
			{
				status = new Status();
				status.StatusState = (StatusState)receivedFrame.FrameData[1];
				status.SmState = (SmState)receivedFrame.FrameData[5];
				status.HfPower = receivedFrame.FrameData[6];
				status.StatusTxpState = (StatusTxpState)receivedFrame.FrameData[7];
			}

			return status;
		}

		private bool IsFrameAStatus(IFrame frame)
		{
			return frame.FrameData.Count > 7 && frame.FrameData[0] == 0x30;
		}
	}
}
