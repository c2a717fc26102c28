using Symelor.Garlenor.DTO;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task Remove Segment
    /// </summary>
    public class RemoveSegmentTask : Task<SegmentState>
    {
        #region Properties

        /// <summary>
        /// TxpRfStandard
        /// </summary>
        public TxpRfStandard TxpRfStandard { get; private set; }

        /// <summary>
        /// The Transponder unique identifier as 32 or 64 bits unsigned Integer. Partition ID is supported on MIM V2c or later. If Custom UID is used use that one instead.
        /// </summary>
        public UID UID { get; private set; }

        /// <summary>
        /// Segment Number
        /// </summary>
        public ushort SegmentNumber { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Create a new instance of RemoveSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="segmentNumber">segmentNumber</param>
        public RemoveSegmentTask(Transponder transponder, ushort segmentNumber)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segmentNumber)
        {
        }

        /// <summary>
        /// Create a new instance of RemoveSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        /// <param name="segmentNumber">segmentNumber</param>
        public RemoveSegmentTask(TxpRfStandard txpRfStandard, UID uid, ushort segmentNumber)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SegmentNumber = segmentNumber;

            // The transponder must be selected before a segment on it can be removed, so only the
            // select is queued here.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        #endregion

        #region Base Method

        /// <summary>
        /// Analyze Command Data
        /// </summary>
        /// <param name="executedCommand">executedCommand</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand selectTxpCommand = executedCommand as SelectTxpCommand;
                if (selectTxpCommand.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                // Unlike the search task, Result is not checked for null before it is read here.
                if (selectTxpCommand.Result.TxpState == TxpState.Ok)
                {
                    // The remove command is queued only after a successful select.
                    AddCommand(new RemoveSegmentCommand(SegmentNumber));
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is RemoveSegmentCommand)
            {
                RemoveSegmentCommand removeSegmentCommand = executedCommand as RemoveSegmentCommand;
                if (removeSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                // The state is stored before the check, so callers can see the reader's actual
                // state even when the task ends in Error.
                TaskResultValue = removeSegmentCommand.Result;
                if (removeSegmentCommand.Result == SegmentState.Ok)
                {
                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }

        #endregion
    }
}
