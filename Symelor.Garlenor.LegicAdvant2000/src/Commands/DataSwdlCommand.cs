/*
 * Wraps a block of data in a request whose first byte is 0xBE and reads the reply's state byte at
 * offset 1 as a DataSwdlState. The List overload copies the data to an array and passes it to the
 * array constructor. An empty block sends the code byte alone. Any reply of two or more bytes that
 * starts with 0xBE is accepted.
 */
using System.Collections.Generic;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// DataSwdl command.
	/// </summary>	
	public sealed class DataSwdlCommand : LegicAdvant2000Command<DataSwdlState>
	{
		public DataSwdlCommand(List<byte> data) :
			this(data.ToArray())
		{
		}

		public DataSwdlCommand(byte[] data)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xBE);

			foreach (var xByte in data)
				frame.FrameData.Add(xByte);

			AddFrame(frame);
		}		

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xBE;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (DataSwdlState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
