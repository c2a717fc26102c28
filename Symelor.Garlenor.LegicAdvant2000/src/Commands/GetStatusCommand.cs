/*
 * Queues the fixed request 0x30 0x00. Once a reply longer than seven bytes starting with 0x30
 * arrives, it hands that reply to GetStatus to build the Status result.
 */
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
   public sealed class GetStatusCommand : LegicAdvant2000Command<Status>
    {
        public Shared.Communication.Framing.IFrame Frame
        {
            get;
            set;
        }

        public GetStatusCommand()
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0x30);
            frame.FrameData.Add(0x00);
            // The request frame is kept in Frame as well as queued, so callers can see what was
            // sent.
            this.Frame = frame;
            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            // Shorter replies with the same first byte are ignored and the command keeps waiting.
            return frame.FrameData.Count > 7 && frame.FrameData[0] == 0x30;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            if (this.IsFrameForThisCommand(receivedFrame))
            {
                this.Result = GetStatus(receivedFrame);
                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
