/*
 * Fetches the reader's status with a single GetStatusCommand and returns its Result.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetStatusTask : Task<Status>
    {
        public GetStatusTask()
        {
            AddCommand(new GetStatusCommand());
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetStatusCommand)
            {
                // The reply's Result is taken as it is, and any GetStatusCommand reply is reported
                // as success.
                TaskResultValue = (executedCommand as GetStatusCommand).Result;

                return AnalyzeFeedback.TaskCompletedSuccessfully;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
