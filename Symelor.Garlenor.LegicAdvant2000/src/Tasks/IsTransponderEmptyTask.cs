/*
 * Decides whether a transponder carries no used segments. After selecting the card, the task
 * searches for segment 1 as a Standard segment. SegmentNotFound means empty, while a found segment
 * leads to a GetTxpInfoCommand for segment information. Empty is reported only when that first
 * segment is both the last one and unoccupied; otherwise the result is false, still with success.
 * A non-null Status, a failed select or an unexpected state ends the task without success.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class IsTransponderEmptyTask : Task<bool>
    {
        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }

        public IsTransponderEmptyTask(Transponder transponder) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid())
        {
        }

        public IsTransponderEmptyTask(TxpRfStandard txpRfStandard, UID uid)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;

            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand selectTxpCommand = executedCommand as SelectTxpCommand;

                if (selectTxpCommand.Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                if (selectTxpCommand.Result.TxpState is TxpState.Okay)
                {
                    // Only segment 1 is examined; its answer decides the whole result.
                    AddCommand(new SearchSegmentCommand(1, LegicSegmentType.Standard, new StandardSegmentData()));
                }
                else
                {
                    return AnalyzeFeedback.TaskCompleted;
                }
            }
            else if (executedCommand is GetTxpInfoCommand)
            {
                GetTxpInfoCommand getTxpInfoCommand = executedCommand as GetTxpInfoCommand;

                if (getTxpInfoCommand.Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                if (getTxpInfoCommand.Result != null && getTxpInfoCommand.Result.GetTxpInfoState is GetTxpInfoState.Okay)
                {
                    if (getTxpInfoCommand.Result.TxpInfo is SegmentInfo)
                    {
                        // A single free segment counts as empty. For example, an unoccupied
                        // segment 1 that is last gives true, while an unoccupied segment 1
                        // followed by more segments gives false.
                        if ((getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsLastSegment && !(getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsSegmentOccupied)
                        {
                            TaskResultValue = true;

                            return AnalyzeFeedback.TaskCompletedSuccessfully;
                        }
                        // Every other combination is a definite answer of not empty and is still
                        // reported as success.
                        TaskResultValue = false;

                        return AnalyzeFeedback.TaskCompletedSuccessfully;
                    }
                }
                else
                {
                    return AnalyzeFeedback.TaskCompleted;
                }
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                SearchSegmentCommand searchSegmentCommand = executedCommand as SearchSegmentCommand;

                if (searchSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                // No segment at number 1 means the card is empty, without any segment information
                // being read.
                if (searchSegmentCommand.Result != null && searchSegmentCommand.Result.SegmentState is SegmentState.SegmentNotFound)
                {
                    TaskResultValue = true;

                    return AnalyzeFeedback.TaskCompletedSuccessfully;
                }

                // A found segment needs its information read before deciding; any other state, or
                // a null result, stops the task.
                if (searchSegmentCommand.Result != null && (searchSegmentCommand.Result.SegmentState is SegmentState.Okay or SegmentState.OkReadOnly))
                {
                    AddCommand(new GetTxpInfoCommand(InfoType.SegmentInformation));
                }
                else
                {
                    return AnalyzeFeedback.TaskCompleted;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
