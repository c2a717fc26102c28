/*
 * Computes the free bytes on a transponder's application storage by walking its segments. After
 * selecting the card, the task reads file-system information to get the total storage size. It
 * then alternates SearchSegmentCommand and GetTxpInfoCommand for segment 1, 2, 3 and so on, taking
 * each counted segment's length off a running total. The walk ends with success at the segment
 * flagged as last, while a non-null Status or an unexpected state ends it without success. The
 * private fields carry the running total and the segment counter from one call to the next.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetFreeSpaceTask : Task<int>
    {
        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }

        /// <summary>
        /// Running state for the segment walk: the storage size comes from FsInfo and the free
        /// space shrinks per segment. None of these fields is reset in this class.
        /// </summary>
        private ushort _ApplicationStorageSize = 0;
        private ushort _FreeSpace = 0;
        private int _SegmentNumber = 1;

        /// <summary>
        /// Derives the RF standard from the transponder's effective UID and passes both to the main
        /// constructor.
        /// </summary>
        public GetFreeSpaceTask(Transponder transponder) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid())
        {
        }

        public GetFreeSpaceTask(TxpRfStandard txpRfStandard, UID uid)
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

                // File-system information is requested only after a successful select; any other
                // select state ends the task without a result.
                if (selectTxpCommand.Result.TxpState is TxpState.Okay)
                {
                    AddCommand(new GetTxpInfoCommand(InfoType.FsInformation));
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
                    if (getTxpInfoCommand.Result.TxpInfo is FsInfo)
                    {
                        _ApplicationStorageSize = (getTxpInfoCommand.Result.TxpInfo as FsInfo).ApplicationStorageSize;
                        // Free space starts at the full storage size and is reduced as each
                        // segment is read.
                        _FreeSpace = _ApplicationStorageSize;

                        // Searching segment 1 starts the walk; each found segment leads to a
                        // SegmentInformation request in the SearchSegmentCommand branch.
                        AddCommand(new SearchSegmentCommand(_SegmentNumber, LegicSegmentType.Standard, new StandardSegmentData()));
                    } else if (getTxpInfoCommand.Result.TxpInfo is SegmentInfo)
                    {
                        // A segment counts as used when it is not a Standard segment or is marked
                        // occupied, while a free Standard segment leaves the total unchanged.
                        // Example: size 1024 and segment 1 occupied with length 200 gives 824; if
                        // segment 2 is Standard, free and last, 824 is the result.
                        if (((getTxpInfoCommand.Result.TxpInfo as SegmentInfo).SegmentType != LegicSegmentType.Standard) || (getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsSegmentOccupied) {
                            _FreeSpace -= (getTxpInfoCommand.Result.TxpInfo as SegmentInfo).SegmentLength;
                        }

                        if ((getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsLastSegment)
                        {
                            TaskResultValue = _FreeSpace;

                            return AnalyzeFeedback.TaskCompletedSuccessfully;
                        }
                        else
                        {
                            // Moves to the next segment number and searches it, which continues
                            // the loop until a segment reports IsLastSegment.
                            _SegmentNumber++;

                            AddCommand(new SearchSegmentCommand(_SegmentNumber, LegicSegmentType.Standard, new StandardSegmentData()));
                        }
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

                // AuthorisationMissing is accepted like Okay, so segments the reader cannot access
                // are still measured; any other state, or a null result, stops the task.
                if (searchSegmentCommand.Result != null && (searchSegmentCommand.Result.SegmentState is SegmentState.Okay or SegmentState.OkReadOnly or SegmentState.AuthorisationMissing))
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
