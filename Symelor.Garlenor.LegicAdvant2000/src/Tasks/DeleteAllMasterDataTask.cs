/*
 * Deletes master data slots 1 through 30 as one batch. The constructor queues one delete command
 * per slot in ascending order. The analysis step accepts each successful reply and finishes only
 * when slot 30 reports Ok. Any status or non-Ok result fails the task.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task that write a 0 lenght on all 30 Master Data
    /// </summary>
    public class DeleteAllMasterDataTask : Task<bool>
    {
        #region Constructor

        /// <summary>
        /// Create a new instance of DeleteAllMasterDataTask
        /// </summary>
        public DeleteAllMasterDataTask()
        {
            // Both bounds are inclusive, giving 30 commands numbered 1 to 30; the 30 must match
            // the finishing check on MasterNumber below.
            for (int i = 1; i <= 30; i++)
            {
                AddCommand(new DeleteMasterDataCommand(i));
            }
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
            if (executedCommand is DeleteMasterDataCommand command)
            {
                // Any non-null Status counts as a failure, and it is checked before Result is
                // consulted.
                if ((executedCommand as DeleteMasterDataCommand).Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if (command.Result == Enums.DeleteMasterDataState.Ok)
                {
                    // All Master Delete
                    if (command.MasterNumber == 30)
                    {
                        return AnalyzeFeedback.Finished;
                    }
                    else
                    {
                        // Masters 1 to 29 return Wait, so success on an earlier slot never ends
                        // the task on its own.
                        return AnalyzeFeedback.Wait;
                    }
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else
            {
                return base.AnalyzeCommandData(executedCommand);
            }
        }

        #endregion
    }
}
