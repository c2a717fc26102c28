/*
 * Clears a transponder by walking its segments from number 1 upward and removing each one that is
 * in use. After the transponder is selected, each step runs a segment search, then a segment info
 * query, then a removal. AnalyzeCommandData queues each next command from the previous result, and
 * the calls share the current segment number, a last-segment flag and an error flag. A failed
 * removal on a segment that is not the last is recorded and the walk goes on, so later segments
 * are still removed but the task ends in failure. The task returns true when the last segment is
 * removed or a search finds no segment, provided no earlier removal failed.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class FormatTask : Task<bool>
    {
        #region Fields

        /// <summary>
        /// Set once a removal fails on a segment that is not the last; from then on, reaching the
        /// end of the walk fails the task instead of returning true.
        /// </summary>
        private bool _ErrorOccured;
        /// <summary>
        /// Number of the segment being handled; starts at 1 and rises by one after every removal
        /// attempt that does not end the task.
        /// </summary>
        private int _SegmentNumber = 1;
        /// <summary>
        /// Set from segment info when the current segment reports itself as the last, so the next
        /// removal result ends the task either way.
        /// </summary>
        private bool _IsLast;

        #endregion // Fields

        #region Properties

        public TxpRfStandard TxpRfStandard { get; private set; }

        public UID UID { get; private set; }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Derives the RF standard from the transponder's effective UID and selects with that same
        /// UID.
        /// </summary>
        public FormatTask(Transponder transponder) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid())
        {

        }

        public FormatTask(TxpRfStandard txpRfStandard, UID uid)
        {
            // Preset
            TxpRfStandard = txpRfStandard;
            UID = uid;

            // Selection is the only command queued up front; every later command is queued from
            // AnalyzeCommandData in response to the previous result.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        #endregion // Constructors

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand selectTxpCommand = executedCommand as SelectTxpCommand;

                // Every branch in this method stops with failure on a non-null Status before it
                // reads the command's result.
                if (selectTxpCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (selectTxpCommand.Result.TxpState == TxpState.Ok)
                {
                    // Starts the walk by searching for the current segment number with segment
                    // type Unkown and a fresh StandardSegmentData.
                    AddCommand(new SearchSegmentCommand(_SegmentNumber, LegicSegmentType.Unkown, new StandardSegmentData()));
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is GetTxpInfoCommand)
            {
                GetTxpInfoCommand getTxpInfoCommand = executedCommand as GetTxpInfoCommand;

                if (getTxpInfoCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (getTxpInfoCommand.Result != null && getTxpInfoCommand.Result.GetTxpInfoState == GetTxpInfoState.Ok)
                {
                    if (getTxpInfoCommand.Result.TxpInfo is SegmentInfo)
                    {
                        if ((getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsLastSegment)
                        {
                            _IsLast = true;
                        }

                        // A segment is removed when it has a known type or is marked occupied; for
                        // example, an occupied segment of type Unkown is still removed.
                        if ((getTxpInfoCommand.Result.TxpInfo as SegmentInfo).SegmentType != LegicSegmentType.Unkown || (getTxpInfoCommand.Result.TxpInfo as SegmentInfo).IsSegmentOccupied)
                        {
                            AddCommand(new RemoveSegmentCommand((ushort)_SegmentNumber));
                        }
                    }
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is RemoveSegmentCommand)
            {
                RemoveSegmentCommand removeSegmentCommand = executedCommand as RemoveSegmentCommand;

                if (removeSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (removeSegmentCommand.Result == SegmentState.Ok)
                {
                    // Trace for segments 1 and 2, where 2 is last: removing 1 succeeds and the
                    // number becomes 2; the search and info for 2 set _IsLast; removing 2
                    // succeeds; with no earlier error, the task returns true.
                    if (_IsLast)
                    {
                        if (_ErrorOccured)
                        {
                            return AnalyzeFeedback.StopWithFailure;
                        }
                        else
                        {
                            TaskResultValue = true;
                            return AnalyzeFeedback.StopWithResult;
                        }
                    }

                    // The number is advanced only after the last-segment check, so the next search
                    // targets the following segment.
                    _SegmentNumber++;
                    AddCommand(new SearchSegmentCommand(_SegmentNumber, LegicSegmentType.Unkown, new StandardSegmentData()));
                }
                else
                {
                    // A failed removal of the last segment ends the task at once, because no later
                    // segment is left to continue with.
                    if (_IsLast)
                    {
                        return AnalyzeFeedback.StopWithFailure;
                    }

                    _SegmentNumber++;
                    // The failure is recorded, but the walk continues with the next segment
                    // number.
                    _ErrorOccured = true;
                    AddCommand(new SearchSegmentCommand(_SegmentNumber, LegicSegmentType.Unkown, new StandardSegmentData()));
                }
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                SearchSegmentCommand searchSegmentCommand = executedCommand as SearchSegmentCommand;

                if (searchSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                // OkReadOnly counts as found, so read-only segments also go on to the info and
                // removal steps.
                if (searchSegmentCommand.Result != null && (searchSegmentCommand.Result.SegmentState == SegmentState.Ok || searchSegmentCommand.Result.SegmentState == SegmentState.OkReadOnly))
                {
                    AddCommand(new GetTxpInfoCommand(InfoType.SegmentInfo));
                }
                else
                {
                    // A segment that cannot be found means there is nothing further to remove, so
                    // the outcome depends on whether any earlier segment failed; any other failed
                    // search fails the task.
                    if (_ErrorOccured || searchSegmentCommand.Result == null || searchSegmentCommand.Result.SegmentState != SegmentState.SegmentNotFound)
                    {
                        return AnalyzeFeedback.StopWithFailure;
                    }

                    TaskResultValue = true;
                    return AnalyzeFeedback.StopWithResult;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
