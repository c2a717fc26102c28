/*
 * Builds the 0xC0 read request from a CRC type, CRC flags, a CRC address, a start address and a
 * length. It parses the reply into a ReadAnswer that holds the read state and, on success, the
 * returned bytes. Both public constructors turn the ushort addresses into two bytes each and chain
 * to the private one, which lays out the eight-byte frame and queues it.
 */
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class ReadCommand : LegicAdvant2000Command<ReadAnswer>
    {
        /// <summary>
        /// dataLength is narrowed to a byte, so any length above 255 is sent as its low byte, with
        /// 300 becoming 44.
        /// </summary>
        public ReadCommand(CrcType crcType, CrcFlagsPrime crcFlagsPrime, ushort crcAdrHighLow, ushort adrHighLow, ushort dataLength)
         : this((byte)crcType, (byte)crcFlagsPrime, crcAdrHighLow.ToByteArrayBigEndian(), adrHighLow.ToByteArrayBigEndian(), (byte)dataLength)
        {
        }

        public ReadCommand(CrcType crcType, CrcFlagsPrime crcFlagsPrime, ushort crcAdrHighLow, ushort adrHighLow, byte dataLength)
            : this((byte)crcType, (byte)crcFlagsPrime, crcAdrHighLow.ToByteArrayBigEndian(), adrHighLow.ToByteArrayBigEndian(), dataLength)
        {
        }

        private ReadCommand(byte crcType, byte crcFlagsPrime, byte[] crcAdrHighLow, byte[] adrHighLow, byte dataLength)
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0xC0);
            frame.FrameData.Add(crcType);
            frame.FrameData.Add(crcFlagsPrime);
            // Address bytes go out in the order ToByteArrayBigEndian returns them, index 0 before
            // index 1.
            frame.FrameData.Add(crcAdrHighLow[0]);
            frame.FrameData.Add(crcAdrHighLow[1]);
            frame.FrameData.Add(adrHighLow[0]);
            frame.FrameData.Add(adrHighLow[1]);
            frame.FrameData.Add(dataLength);

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            return frame.FrameData.Count > 2 && frame.FrameData[0] == 0xC0;
        }

      protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);

            // A Status left by the base call ends the command as Timeout before the frame is
            // checked.
            if (this.Status != null)
            {
                return AnalyzeFeedback.Timeout;
            }
            if (this.IsFrameForThisCommand(receivedFrame))
            {
                this.Result = new ReadAnswer();
                this.Result.ReadState = (Enums.ReadState)receivedFrame.FrameData[1];
                // Only a ReadState of zero copies the payload, which starts at byte 3 with its
                // length in byte 2. Any other state leaves Data null.
                this.Result.Data = (byte)this.Result.ReadState == 0 ? receivedFrame.FrameData.GetRange(3, receivedFrame.FrameData[2]) : null;
                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
