/*
 * Looks up one segment on a selected transponder and returns its SegmentInfo. Every constructor
 * leads into the last one, which stores the target and queues SelectTxpCommand. AnalyzeCommandData
 * then queues SearchSegmentCommand and, if a segment is found, GetTxpInfoCommand for segment
 * information; the SegmentInfo in that reply becomes the result. A segment that is not found sets
 * the result to null and ends the task.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetSegmentInfoTask : Task<SegmentInfo>
    {
        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }
        public int SearchNumber { get; private set; }
        public StandardSegmentData StandardSegmentData { get; private set; }

        /// <summary>
        /// Builds search data from a byte string: SearchStringLength and StampLengthPrime both take
        /// the string's count, and the search starts at number 1. A non-empty string later switches
        /// the search to ApplicationStorage segments.
        /// </summary>
        public GetSegmentInfoTask(Transponder transponder, List<byte> searchString) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString })
        {
        }

        public GetSegmentInfoTask(Transponder transponder, StandardSegmentData standardSegmentData) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, standardSegmentData)
        {
        }

        /// <summary>
        /// Passes no search data, so the main constructor substitutes an empty StandardSegmentData,
        /// which gives a Standard segment search.
        /// </summary>
        public GetSegmentInfoTask(Transponder transponder, int searchNumber) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber)
        {
        }

        public GetSegmentInfoTask(Transponder transponder, int searchNumber, StandardSegmentData standardSegmentData) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, standardSegmentData)
        {
        }

        public GetSegmentInfoTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber) : this(txpRfStandard, uid, searchNumber, null)
        {
        }

        public GetSegmentInfoTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, StandardSegmentData standardSegmentData)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SearchNumber = searchNumber;
            // Null search data is replaced here, so the SearchStringList check after selection
            // never reads through a null object.
            StandardSegmentData = standardSegmentData ?? new StandardSegmentData();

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
                    // The segment type follows from the search data: a non-empty SearchStringList
                    // searches ApplicationStorage segments, and a null or empty one searches
                    // Standard segments.
                    AddCommand(new SearchSegmentCommand(SearchNumber, (StandardSegmentData.SearchStringList != null && StandardSegmentData.SearchStringList.Count > 0) ? LegicSegmentType.ApplicationStorage : LegicSegmentType.Standard, StandardSegmentData));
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

                if (searchSegmentCommand.Result.SegmentState is SegmentState.Okay or SegmentState.OkReadOnly)
                {
                    AddCommand(new GetTxpInfoCommand(InfoType.SegmentInformation));
                }
                else
                {
                    // For any state other than Okay or OkReadOnly, the result is cleared to null
                    // before the task ends without success.
                    TaskResultValue = null;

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

                // KeylockActive is accepted as well, so information is still returned for locked
                // segments. A reply carrying any other TxpInfo type falls through to the base
                // class.
                if (getTxpInfoCommand.Result != null && (getTxpInfoCommand.Result.GetTxpInfoState is GetTxpInfoState.Okay or GetTxpInfoState.KeylockActive))
                {
                    if (getTxpInfoCommand.Result.TxpInfo is SegmentInfo)
                    {
                        TaskResultValue = getTxpInfoCommand.Result.TxpInfo as SegmentInfo;

                        return AnalyzeFeedback.TaskCompletedSuccessfully;
                    }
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
