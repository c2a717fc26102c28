/*
 * Deletes the reader's launch data slots numbered 1 to 16 as one batch. All sixteen delete
 * commands are queued in the constructor, and AnalyzeCommandData checks each reply as it arrives.
 * The task stops at the first reply that has a Status or a false Result, and it reports success
 * only when slot 16 succeeds.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class DeleteAllLaunchDataTask : Task<bool>
    {
        public DeleteAllLaunchDataTask()
        {
            // Slots are queued 1 through 16, and the analysis below treats slot 16 as the final
            // one, so the loop bound and that check must stay in step.
            for (int i = 1; i <= 16; i++)
            {
                AddCommand(new DeleteLaunchDataCommand(i));
            }
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is DeleteLaunchDataCommand)
            {
                DeleteLaunchDataCommand deleteLaunchDataCommand = executedCommand as DeleteLaunchDataCommand;

                if (deleteLaunchDataCommand.Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                if (deleteLaunchDataCommand.Result)
                {
                    if (deleteLaunchDataCommand.LaunchDataNumber == 16)
                    {
                        return AnalyzeFeedback.TaskCompletedSuccessfully;
                    }

                    return AnalyzeFeedback.WaitForNewCommandData;
                }

                return AnalyzeFeedback.TaskCompleted;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
