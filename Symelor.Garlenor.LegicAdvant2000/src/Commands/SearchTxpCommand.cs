/*
 * Sends the one-byte 0xB0 search request and parses the list of transponders from a successful
 * reply. Each parsed list is also kept in the static LastSearchedTransponders, which
 * GetAppropriateTxpRfStandard reads. A later SelectTxpCommand built from a transponder therefore
 * relies on a search having run in the same process.
 */
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    public sealed class SearchTxpCommand : LegicAdvant2000Command<List<SearchedTransponder>>
    {
        /// <summary>
        /// Static and shared by every instance, and each successful search replaces it.
        /// </summary>
        public static List<SearchedTransponder> LastSearchedTransponders { get; set; }

        public SearchTxpCommand()
        {
            var frame = new Shared.Communication.Framing.Frame();
            frame.FrameData.Add(0xB0);

            this.AddFrame(frame);
        }

        protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
        {
            return frame.FrameData.Count > 2 && frame.FrameData[0] == 0xB0;
        }

        protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
        {
            base.AnalyzeFrame(receivedFrame);

            // Only a zero status byte is accepted, and a matching reply with any other status
            // keeps the command waiting.
            if (this.IsFrameForThisCommand(receivedFrame) && receivedFrame.FrameData[1] == 0)
            {
                this.Result = new List<SearchedTransponder>();

                var numberTransponders = receivedFrame.FrameData[2];
                var currentOffset = 3;

                // Each entry is [rfStandard, uidSize, uid...], so a first entry with uidSize 4 at
                // offset 3 puts the next entry at 3 + 2 + 4 = 9.
                for (int txpCounter = 0; txpCounter < numberTransponders; txpCounter++)
                {
                    SearchedTransponder transponder = new SearchedTransponder();

                    transponder.TxpRfStandard = (Enums.TxpRfStandard)receivedFrame.FrameData[currentOffset];

                    var uidSize = receivedFrame.FrameData[currentOffset + 1];
                    var uidBytes = receivedFrame.FrameData.GetRange(currentOffset + 2, uidSize).ToArray();
                    transponder.UID = new DTO.UID(uidBytes);

                    this.Result.Add(transponder);

                    currentOffset = currentOffset + 2 + uidSize;
                }

                LastSearchedTransponders = this.Result;

                return AnalyzeFeedback.Success;
            }

            return AnalyzeFeedback.StillWaiting;
        }

        internal static Enums.TxpRfStandard GetAppropriateTxpRfStandard(DTO.UID uid)
        {
            if (LastSearchedTransponders != null)
            {
                // UIDs are compared with Equals, and the first match wins.
                SearchedTransponder transponder = LastSearchedTransponders.FirstOrDefault(txp => txp.UID.Equals(uid));
                if (transponder != null)
                {
                    return transponder.TxpRfStandard;
                }
            }

            // Without a stored search result or a matching UID, Iso14443A is assumed.
            return Enums.TxpRfStandard.Iso14443A;
        }
    }
}
