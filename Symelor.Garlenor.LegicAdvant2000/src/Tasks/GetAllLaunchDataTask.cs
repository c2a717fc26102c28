using Symelor.Garlenor.DTO;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task to Get All LaunchDataIdentifier stored in WebPCD LaunchData reserved area
    /// </summary>
    public class GetAllLaunchDataTask : MultiTask<List<LaunchDataAnswer>>
    {
        /// <summary>
        /// Create a new instance of GetAllLaunchDataTask
        /// </summary>
        public GetAllLaunchDataTask()
        {
            // All 16 launch data slots, numbered from 1, are queued at once.
            for (int i = 1; i <= 16; i++)
            {
                AddTask(new GetParameterLaunchDataTask(i));
            }
        }

        /// <summary>
        /// Analyze Task Data
        /// </summary>
        /// <param name="executedTask">executedTask</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is GetParameterLaunchDataTask)
            {
                LaunchDataAnswer answer = (executedTask as GetParameterLaunchDataTask).TaskResultValue;

                // The list is created lazily on the first answer, so it stays null if no slot task
                // ever reports back.
                if (TaskResultValue == null)
                {
                    TaskResultValue = new List<LaunchDataAnswer>();
                }

                // Slots whose task produced no answer are skipped, so the list may hold fewer than
                // 16 entries and its index need not equal Position.
                if (answer != null)
                {
                    TaskResultValue.Add(answer);
                }

                if (IsProcessFinished())
                {
                    return AnalyzeFeedback.Finished;
                }
            }

            return base.AnalyzeTaskData(executedTask);
        }
    }
}
