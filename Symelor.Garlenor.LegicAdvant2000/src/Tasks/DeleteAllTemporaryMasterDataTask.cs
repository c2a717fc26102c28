/*
 * Queues one delete command for each temporary record number and judges each executed command's
 * outcome to decide whether the task waits, succeeds or ends. The constructor fills the queue
 * through AddCommand, and AnalyzeCommandData reads each command's Status, Result and MasterNumber.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Deletes temporary master records 1 to 20 in order. Stops at the first failure.
    /// </summary>
    public class DeleteAllTemporaryMasterDataTask : Task<MasterRecordNumber>
    {
        public DeleteAllTemporaryMasterDataTask()
        {
            // Both bounds are inclusive, so twenty commands are queued (1, 2, … 20), and the
            // success check on 20 below must match the upper bound.
            for (int i = 1; i <= 20; i++)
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
                    // Only record 20 ends the task successfully; earlier records wait for the next
                    // queued delete.
                    if (deleteMasterDataCommand.MasterNumber == 20)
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
