/*
 * Removes one transponder segment, either at a given segment number or at the number a search
 * string finds, by running subtasks one after another. A number-based instance queues only a
 * RemoveSegmentTask. A search-based instance queues a SearchSegmentTask, and AnalyzeTaskData then
 * queues the removal with the number the search returned. The removal's result becomes this task's
 * result.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class FindAndRemoveSegmentTask : MultiTask<SegmentState>
    {
        #region Properties

        public Transponder Transponder { get; private set; }

        #endregion // Properties

        #region Constructors

        public FindAndRemoveSegmentTask(Transponder transponder, ushort segmentNumber)
        {
            // Kept so the search path can build its follow-up RemoveSegmentTask for the same
            // transponder.
            Transponder = transponder;

            AddTask(new RemoveSegmentTask(transponder, segmentNumber));
        }

        public FindAndRemoveSegmentTask(Transponder transponder, List<byte> searchString)
        {
            Transponder = transponder;

            AddTask(new SearchSegmentTask(transponder, searchString));
        }

        #endregion // Constructors

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is RemoveSegmentTask)
            {
                TaskResultValue = (executedTask as RemoveSegmentTask).TaskResultValue;

                return AnalyzeFeedback.StopWithResult;
            }
            else if (executedTask is SearchSegmentTask)
            {
                int segmentNumber = (executedTask as SearchSegmentTask).TaskResultValue;

                // A search result of zero or below counts as not found: 0 stops with failure,
                // while 3 queues removal of segment 3.
                if (segmentNumber > 0)
                {
                    AddTask(new RemoveSegmentTask(Transponder, (ushort)segmentNumber));
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }

            return base.AnalyzeTaskData(executedTask);
        }
    }
}
