/*
 * Sends 0xC6 with a segment number and returns the state byte of the matching two-byte reply as a
 * SegmentState.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class RemoveSegmentCommand : LegicAdvant2000Command<SegmentState>
    {
        /// <summary>
        /// The ushort is narrowed to a byte, so segment 256 is sent as 0 and 258 as 2.
        /// </summary>
        public RemoveSegmentCommand(ushort segmentNumber)
            : this((byte)segmentNumber)
        {
        }

        private RemoveSegmentCommand(byte segmentNumber)
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0xC6);
            frame.FrameData.Add(segmentNumber);

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            return frame.FrameData.Count == 2 && frame.FrameData[0] == 0xC6;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);

            if (this.IsFrameForThisCommand(receivedFrame))
            {
                // The cast is unchecked, so any byte value becomes the result even without a named
                // member.
                this.Result = (SegmentState)receivedFrame.FrameData[1];
                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
