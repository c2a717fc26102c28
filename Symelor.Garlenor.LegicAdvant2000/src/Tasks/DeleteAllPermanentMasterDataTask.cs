/*
 * Queues one delete command for each permanent record number and judges each executed command's
 * outcome to decide whether the task waits, succeeds or ends. The constructor fills the queue
 * through AddCommand, and AnalyzeCommandData reads each command's Status, Result and MasterNumber.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Deletes permanent master records 21 to 30 in order. Stops at the first failure.
    /// </summary>
    public class DeleteAllPermanentMasterDataTask : Task<MasterRecordNumber>
    {
        public DeleteAllPermanentMasterDataTask()
        {
            // Both bounds are inclusive, so ten commands are queued (21, 22, … 30), and the
            // success check on 30 below must match the upper bound.
            for (int i = 21; i <= 30; i++)
            {
                AddCommand(new DeleteMasterDataCommand(i));
            }
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is DeleteMasterDataCommand)
            {
                DeleteMasterDataCommand deleteMasterDataCommand = executedCommand as DeleteMasterDataCommand;

                // A non-null Status ends the task without success, before Result is read.
                if (deleteMasterDataCommand.Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                if (deleteMasterDataCommand.Result is Enums.DeleteMasterDataState.Ok)
                {
                    // Only record 30 ends the task successfully; earlier records wait for the next
                    // queued delete.
                    if (deleteMasterDataCommand.MasterNumber == 30)
                    {
                        return AnalyzeFeedback.TaskCompletedSuccessfully;
                    }

                    return AnalyzeFeedback.WaitForNewCommandData;
                }

                // Any Result other than Ok ends the task without success.
                return AnalyzeFeedback.TaskCompleted;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
