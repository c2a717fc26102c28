/*
 * Queues request 0x14 with a one-byte RF flag and maps the reader's two-byte reply to a bool.
 */
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class IdleCommand : LegicAdvant2000Command<bool>
    {
        /// <summary>
        /// The flag is inverted on the wire: doRfOn true sends 0 and false sends 1.
        /// </summary>
        public IdleCommand(bool doRfOn)
            : this((byte)(!doRfOn ? 1 : 0))
        {
        }

        private IdleCommand(byte doRfOn)
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0x14);
            frame.FrameData.Add(doRfOn);

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            return frame.FrameData.Count == 2 && frame.FrameData[0] == 0x14;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);
            // When the base call leaves Status set, the command ends as Timeout without looking at
            // the frame.
            if (this.Status != null)
            {
                return AnalyzeFeedback.Timeout;
            }
            if (this.IsFrameForThisCommand(receivedFrame))
            {
                // A zero status byte becomes true and any other value becomes false.
                this.Result = receivedFrame.FrameData[1] == 0;
                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
