/*
 * Builds a 0xB5 request that writes a parameter and reads the reply's state byte at offset 1 as a
 * SetParameterState. The public constructor fixes the IDB version at 1 and takes the length byte
 * from the data array. Frame layout: code, oid, index, storage mode, IDB version, length, then the
 * data bytes.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// SetParameter command.
	/// </summary>	
	public sealed class SetParameterCommand : LegicAdvant2000Command<SetParameterState>
	{
		public SetParameterCommand(Oid oid, byte index, StorageMode mode, byte[] data) :
			this((byte)oid, index, (byte)mode, 1, (byte)data.Length, data)
		{
		}

		private SetParameterCommand(byte oid, byte index, byte mode, byte idbVersion, byte dataLength, byte[] data)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xB5);
			frame.FrameData.Add(oid);
			frame.FrameData.Add(index);
			frame.FrameData.Add(mode);
			frame.FrameData.Add(idbVersion);
			frame.FrameData.Add(dataLength);

			foreach (var currentData in data)
				frame.FrameData.Add(currentData);

			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xB5;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (SetParameterState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
