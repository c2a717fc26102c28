/*
 * Runs a three-step command chain against one transponder and yields a MasterRecordNumber. The
 * constructor queues a SelectTxpCommand. AnalyzeCommandData runs after each command. It queues a
 * SearchSegmentCommand for segment 1 once the transponder is selected contactless. It then queues
 * an AddMasterDataCommand once that segment reads as enabled or read-only. A command with a
 * non-null Status, or an unexpected state, ends the task as Finished, and only the last command
 * can yield FinishedSuccessful.
 */
using Symelor.Garlenor.DTO;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Commands;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class AddMasterDataTask : Task<MasterRecordNumber>
    {
        #region properties

        public TxpRfStandard TxpRfStandard { get; private set;}
        public UID UID { get; private set; }
        #endregion

        #region constructors

        /// <summary>
        /// Derives both the RF standard and the UID from transponder.GetEffectiveUid(), which it
        /// calls twice, and then delegates to the explicit constructor.
        /// </summary>
        public AddMasterDataTask(Transponder transponder)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid())
        {
        }

        public AddMasterDataTask(TxpRfStandard txpRfStandard, UID uid)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;

            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        #endregion

        #region methods

        /// <summary>
        /// A branch that queues the next command does not return; it falls through to the base
        /// implementation at the end, as do command types not handled here.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                var selectedTxpCommand = executedCommand as SelectTxpCommand;
                if (selectedTxpCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                // Only the contactless selected state continues; the search targets segment number
                // 1 as a Standard segment with a new StandardSegmentData.
                if (selectedTxpCommand.Result.TxpState == TxpState.SelectedTxpContactless)
                    AddCommand(new SearchSegmentCommand(1, Symelor.Garlenor.DTO.Enumerations.LegicSegmentType.Standard, new StandardSegmentData()));
                else
                    return AnalyzeFeedback.Finished;
            }
            else if(executedCommand is SearchSegmentCommand)
            {
                var searchSegmentCommand = executedCommand as SearchSegmentCommand;
                if (searchSegmentCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                // Both an enabled and a read-only segment allow the master data step; any other
                // segment state stops the task.
                if (searchSegmentCommand.Result.SegmentState == SegmentState.OkReadEnabled ||
                    searchSegmentCommand.Result.SegmentState == SegmentState.OkReadOnly)
                    AddCommand(new AddMasterDataCommand());
                else
                    return AnalyzeFeedback.Finished;
            }
            else if(executedCommand is AddMasterDataCommand)
            {
                var addMasterDataCommand = executedCommand as AddMasterDataCommand;
                if (addMasterDataCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                // The result is stored before its state is checked, so TaskResultValue holds it
                // even when the task ends as Finished. An already existing record counts as
                // success, just as Ok does.
                TaskResultValue = addMasterDataCommand.Result;
                if (addMasterDataCommand.Result.AddMasterDataState == AddMasterDataState.Ok ||
                    addMasterDataCommand.Result.AddMasterDataState == AddMasterDataState.MasterDataRecordAlreadyExisting)
                    return AnalyzeFeedback.FinishedSuccessful;
                else
                    return AnalyzeFeedback.Finished;
            }
            return base.AnalyzeCommandData(executedCommand);
        }
        #endregion
    }
}
