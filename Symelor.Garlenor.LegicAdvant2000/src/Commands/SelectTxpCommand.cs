/*
 * Builds the 0xB1 select request from an RF standard, a UID and an optional mode, and reads the
 * reply into a TxpSelectionAnswer. Public constructors either take the RF standard directly or,
 * given a transponder, look it up from the last search through
 * SearchTxpCommand.GetAppropriateTxpRfStandard using the effective UID. All of them chain to the
 * last private constructor, which records TxpRfStandard and UID and queues the frame. A null mode
 * leaves the mode byte out of the frame.
 */
using Symelor.Shared.Communication.BatchProcessing;
using Txp = Symelor.Garlenor.DTO.Transponder;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class SelectTxpCommand : LegicAdvant2000Command<TxpSelectionAnswer>
    {
        public Enums.TxpRfStandard TxpRfStandard
        {
            get;
            private set;
        }

        public Symelor.Garlenor.DTO.UID UID { get; private set; }

        public SelectTxpCommand(Enums.TxpRfStandard txpRfStandard, Symelor.Garlenor.DTO.UID uid)
            : this((byte)txpRfStandard, (byte)uid.Value.Length, uid.Value, null)
        {
        }

        /// <summary>
        /// GetEffectiveUid is called three times here, once for each argument that needs it.
        /// </summary>
        public SelectTxpCommand(Txp transponder)
            : this((byte)SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), (byte)transponder.GetEffectiveUid().Value.Length, transponder.GetEffectiveUid().Value, null)
        {
        }

        public SelectTxpCommand(Enums.TxpRfStandard txpRfStandard, Symelor.Garlenor.DTO.UID uid, Enums.TxpMode mode)
            : this((byte)txpRfStandard, (byte)uid.Value.Length, uid.Value, (byte)mode)
        {
        }

        public SelectTxpCommand(Txp transponder, Enums.TxpMode mode)
            : this((byte)SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), (byte)transponder.GetEffectiveUid().Value.Length, transponder.GetEffectiveUid().Value, (byte)mode)
        {
        }

        private SelectTxpCommand(Enums.TxpRfStandard txpRfStandard, byte[] uid, Enums.TxpMode mode)
         : this((byte)txpRfStandard, (byte)uid.Length, uid, (byte)mode)
        {
        }

        private SelectTxpCommand(byte txpRfStandard, byte[] uid, byte? mode)
         : this(txpRfStandard, (byte)uid.Length, uid, mode)
        {
        }

        /// <summary>
        /// uidLength is sent as given rather than recomputed from uid, and callers pass the UID's
        /// length; above 255 only the low byte goes out.
        /// </summary>
        private SelectTxpCommand(byte txpRfStandard, byte uidLength, byte[] uid, byte? mode)
        {
            this.TxpRfStandard = (Enums.TxpRfStandard)txpRfStandard;

            this.UID = new Symelor.Garlenor.DTO.UID(uid);

            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0xB1);
            frame.FrameData.Add(txpRfStandard);
            frame.FrameData.Add(uidLength);

            foreach (var b in uid)
            {
                frame.FrameData.Add(b);
            }

            // The frame is three bytes plus the UID, plus one more when a mode is set, so a
            // four-byte UID gives 7 or 8 bytes.
            if (mode.HasValue)
            {
                frame.FrameData.Add(mode.Value);
            }

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            // More than three bytes are required because bytes 1 to 3 are all read.
            return frame.FrameData.Count > 3 && frame.FrameData[0] == 0xB1;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);

            if (this.IsFrameForThisCommand(receivedFrame))
            {
                this.Result = new TxpSelectionAnswer();
                this.Result.TxpState = (Enums.TxpState)receivedFrame.FrameData[1];
                this.Result.FileSystemVersion = (Enums.FileSystemVersion)receivedFrame.FrameData[2];
                this.Result.EventState = (Enums.EventState)receivedFrame.FrameData[3];

                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }
    }
}
