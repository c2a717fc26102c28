/*
 * Gathers master data for parameter indices 1 to 30 by queuing one GetParameterMasterDataTask per
 * index. As each subtask finishes, its non-null answer is appended to a shared result list.
 */
using System.Collections.Generic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetAllMasterDataTask : MultiTask<List<MasterDataAnswer>>
    {
        #region constructors

        public GetAllMasterDataTask()
        {
            for (int i = 1; i <= 30; i++)
            {
                AddTask(new GetParameterMasterDataTask(i));
            }
        }

        #endregion

        #region methods

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is GetParameterMasterDataTask)
            {
                var dataAnswer = (executedTask as GetParameterMasterDataTask).TaskResultValue;
                // The list is created on the first subtask result, so it exists even if every
                // answer is null. Null answers are skipped, so the list can hold fewer than 30
                // entries.
                if (TaskResultValue == null)
                {
                    TaskResultValue = new List<MasterDataAnswer>();
                }
                if (dataAnswer != null)
                {
                    TaskResultValue.Add(dataAnswer);
                }

                // Success is reported once the base reports the process finished; earlier results
                // fall through to the base.
                if (IsProcessFinished())
                    return AnalyzeFeedback.FinishedSuccessful;
            }

            return base.AnalyzeTaskData(executedTask);
        }

        #endregion
    }
}
