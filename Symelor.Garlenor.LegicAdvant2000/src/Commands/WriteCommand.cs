/*
 * Builds the 0xC1 write request from a CRC type, a CRC address, a start address and the data to
 * write, and returns the reply's state byte as a WriteState. The public constructor converts the
 * addresses and the list to arrays. The middle constructor derives the length byte from the array,
 * and the last one lays out seven header bytes followed by the data and queues the frame.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Enumerations = Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class WriteCommand : LegicAdvant2000Command<Enumerations.WriteState>
    {
        public WriteCommand(CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data)
            : this((byte)crcType, crcAdrHighLow.ToByteArrayBigEndian(), adrHighLow.ToByteArrayBigEndian(), data.ToArray())
        {
        }

        /// <summary>
        /// The length is data.Length narrowed to a byte, so 300 bytes are announced as 44 while all
        /// 300 are still appended.
        /// </summary>
        private WriteCommand(byte crcType, byte[] crcAdrHighLow, byte[] adrHighLow, byte[] data)
            : this(crcType, crcAdrHighLow, adrHighLow, (byte)data.Length, data)
        {
        }

        private WriteCommand(byte crcType, byte[] crcAdrHighLow, byte[] adrHighLow, byte dataLength, byte[] data)
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0xC1);
            frame.FrameData.Add(crcType);
            frame.FrameData.Add(crcAdrHighLow[0]);
            frame.FrameData.Add(crcAdrHighLow[1]);
            frame.FrameData.Add(adrHighLow[0]);
            frame.FrameData.Add(adrHighLow[1]);
            frame.FrameData.Add(dataLength);
            foreach (var d in data)
            {
                frame.FrameData.Add(d);
            }

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            // Any reply of two or more bytes that starts with 0xC1 is accepted, and byte 1 becomes
            // the result.
            return frame.FrameData.Count > 1 && frame.FrameData[0] == 0xC1;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);
            if (this.IsFrameForThisCommand(receivedFrame))
            {
                this.Result = (Enumerations.WriteState)receivedFrame.FrameData[1];
                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
