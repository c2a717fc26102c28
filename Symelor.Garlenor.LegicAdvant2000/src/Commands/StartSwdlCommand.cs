/*
 * Sends the request 0xBD 0x00 with a baud-rate byte and reads the reply into a StartSwdlAnswer.
 * The state byte is read from every matching reply. The device details at fixed offsets are filled
 * only when the reply holds 27 or more bytes.
 */
using Symelor.Garlenor.Common.Timing;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// StartSwdl command.
	/// </summary>	
	public sealed class StartSwdlCommand : LegicAdvant2000Command<StartSwdlAnswer>
	{
		public StartSwdlCommand(Baudrate baudrate) :
			this((byte)baudrate)
		{
		}

		private StartSwdlCommand(byte baudrate)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xBD);
			frame.FrameData.Add(0x00);
			frame.FrameData.Add(baudrate);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			// Only two bytes are guaranteed; the fields up to offset 26 are read below only
			// when the reply is long enough.
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xBD;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new StartSwdlAnswer();
				Result.StartSwdlState = (StartSwdlState)receivedFrame.FrameData[1];
				// A reply of 2 to 26 bytes returns here with only StartSwdlState set.
				if (receivedFrame.FrameData.Count < 27)
				{
					return AnalyzeFeedback.FrameAnalyzed;
				}
				Result.Baudrate = (Baudrate)receivedFrame.FrameData[2];
				// The versions are four-byte BCD groups at offsets 3, 15 and 19. Byte 8 is never
				// read, and the serial number is the four raw bytes at offsets 9 to 12.
				Result.BootloaderVersion = new BcdNumber(receivedFrame.FrameData.GetRange(3, 4));
				Result.LicensePartnerCode = receivedFrame.FrameData[7];
				Result.SerialNumber = receivedFrame.FrameData.GetRange(9, 4).ToArray();
				Result.LegicAdvantSerie = (LegicAdvantSerie)receivedFrame.FrameData[13];
				Result.LegicAdvantSmType = (LegicAdvantSmType)receivedFrame.FrameData[14];
				Result.SoftwareVersion = new BcdNumber(receivedFrame.FrameData.GetRange(15, 4));
				Result.HardwareVersion = new BcdNumber(receivedFrame.FrameData.GetRange(19, 4));
				// Byte 23 is the week, and byte 24 is a year counted from 2000.
				Result.ProductionDate = new WeekYear(receivedFrame.FrameData[23], receivedFrame.FrameData[24] + 2000);
				// Only 0xFF counts as activated; any other value gives false.
				Result.IsLegicCashStandardActivated = receivedFrame.FrameData[25] == 0xFF;
				Result.RfStandard = (RfStandard)receivedFrame.FrameData[26];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}
