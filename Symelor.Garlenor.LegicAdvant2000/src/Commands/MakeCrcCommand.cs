/*
 * Builds the eight-byte request 0xC2, which describes a CRC operation, and reads the reply's state
 * byte at offset 1 as a CrcState. The public constructor casts the enums and the length to bytes
 * and splits both ushort addresses with ToByteArrayBigEndian. The frame holds the code, CRC type,
 * flags, the two CRC address bytes, the two address bytes and the length, in that order.
 */
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// MakeCrc command.
	/// </summary>	
	public sealed class MakeCrcCommand : LegicAdvant2000Command<CrcState>
	{
		/// <summary>
		/// dataLength is cast to byte, so a value above 255 keeps only its low eight bits.
		/// </summary>
		public MakeCrcCommand(CrcType crcType, CrcFlagsPrime crcFlagsPrime, ushort crcAdrHighLow, ushort adrHighLow, int dataLength) :
			this((byte)crcType, (byte)crcFlagsPrime, crcAdrHighLow.ToByteArrayBigEndian(), adrHighLow.ToByteArrayBigEndian(), (byte)dataLength)
		{
		}

		private MakeCrcCommand(byte crcType, byte crcFlagsPrime, byte[] crcAdrHighLow, byte[] adrHighLow, byte dataLength)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xC2);
			frame.FrameData.Add(crcType);
			frame.FrameData.Add(crcFlagsPrime);
			frame.FrameData.Add(crcAdrHighLow[0]);
			frame.FrameData.Add(crcAdrHighLow[1]);
			frame.FrameData.Add(adrHighLow[0]);
			frame.FrameData.Add(adrHighLow[1]);
			frame.FrameData.Add(dataLength);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xC2;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (CrcState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
