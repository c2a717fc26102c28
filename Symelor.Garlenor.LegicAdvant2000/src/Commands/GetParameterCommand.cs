/*
 * Requests a parameter with the frame 0xB6, oid, index, IDB version and reads the reply into a
 * Parameter. The overloads without an IDB version send 1. Int arguments are cast to byte, which
 * keeps only their low eight bits.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// GetParameter command.
	/// </summary>	
	public sealed class GetParameterCommand : LegicAdvant2000Command<Parameter>
	{
		public GetParameterCommand(Oid oid, int index) :
			this((byte)oid, (byte)index, 1)
		{
		}

		public GetParameterCommand(Oid oid, byte index) :
			this((byte)oid, index, 1)
		{
		}

		public GetParameterCommand(Oid oid, int index, byte idbVersion) :
			this((byte)oid, (byte)index, idbVersion)
		{
		}

		private GetParameterCommand(byte oid, byte index, byte idbVersion)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xB6);
			frame.FrameData.Add(oid);
			frame.FrameData.Add(index);
			frame.FrameData.Add(idbVersion);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xB6;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new Parameter();
				Result.GetParameterState = (GetParameterState)receivedFrame.FrameData[1];
				// Data is read only when the state byte is 0x00. Byte 2 gives the count and the
				// data starts at offset 3. Example: the reply B6 00 02 AA BB gives Data AA BB. Any
				// other state leaves Data null.
				Result.Data = (byte)Result.GetParameterState == 0x00 ? receivedFrame.FrameData.GetRange(3, receivedFrame.FrameData[2]) : null;

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
