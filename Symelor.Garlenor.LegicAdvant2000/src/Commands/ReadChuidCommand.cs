/*
 * Sends the request 0xB3 0x30 and reads the reply into a ReadChuidAnswer made of a state byte and
 * a length-prefixed data block.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// ReadChuid command.
	/// </summary>	
	public sealed class ReadChuidCommand : LegicAdvant2000Command<ReadChuidAnswer>
	{
		public ReadChuidCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xB3);
			// This 0x30 sits at offset 1, while a status frame needs 0x30 at offset 0, so the
			// request does not have the shape of a status frame.
			frame.FrameData.Add(0x30);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			// The request is sent with code 0xB3 and the reply is matched on code 0xB3.
			return frame.FrameData.Count > 3 && frame.FrameData[0] == 0xB3;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new ReadChuidAnswer();
				Result.ReadChuidState = (ReadChuidState)receivedFrame.FrameData[1];
				// Byte 2 gives the data length and the data starts at offset 3, whatever the
				// state. For example, B3 00 02 11 22 yields the two bytes 11 22.
				Result.Data = receivedFrame.FrameData.GetRange(3, receivedFrame.FrameData[2]).ToArray();

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
