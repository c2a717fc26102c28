using Symelor.Garlenor.DTO;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task to Check if a LaunchData Identifier is already in WebPCD LaunchData reserved area
    /// </summary>
    public class HasLaunchDataTask : MultiTask<bool>
    {
        /// <summary>
        /// LaunchDataIdentifier that the Task should check
        /// </summary>
        public List<byte> LaunchData { get; set; }

        /// <summary>
        /// Counter for the Task GetParameterLaunchDataId
        /// </summary>
        int counter = 1;

        /// <summary>
        /// Create a new instance of HasLaunchDataTask
        /// </summary>
        /// <param name="launchData">launch data</param>
        public HasLaunchDataTask(List<byte> launchData)
        {
            LaunchData = launchData;

            // Slot 1 is read first; further slots are added one at a time from AnalyzeTaskData.
            AddTask(new GetParameterLaunchDataTask(counter));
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
                // Comparison is done on the hex text of both byte lists, so it matches on equal
                // content and length, not on list identity. Slots not marked valid never match.
                if (answer != null && answer.IsLaunchDataValid && answer.LaunchData.ToArray().ToHexStringBigEndian().Equals(LaunchData.ToArray().ToHexStringBigEndian()))
                {
                    TaskResultValue = true;
                    return AnalyzeFeedback.Finished;
                }

                // Reading stops after slot 12; if no slot matched by then, TaskResultValue keeps
                // its default value.
                if (counter < 12)
                {
                    counter++;
                    AddTask(new GetParameterLaunchDataTask(counter));
                }
            }

            return base.AnalyzeTaskData(executedTask);
        }
    }
}
