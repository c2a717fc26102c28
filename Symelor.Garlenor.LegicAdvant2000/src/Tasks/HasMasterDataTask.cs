/*
 * Checks whether the reader holds a valid master-data entry equal to a given byte list. It runs
 * GetParameterMasterDataTask for indexes 1, 2, 3 and so on, one at a time, and stops with true at
 * the first match.
 */
using System.Collections.Generic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class HasMasterDataTask : MultiTask<bool>
    {
        public List<byte> MasterData { get; set; }

        /// <summary>
        /// Index of the entry being read; it starts at 1 and is raised before each follow-up task.
        /// </summary>
        private int counter = 1;
        public HasMasterDataTask(List<byte> masterData)
        {
            MasterData = masterData;

            AddTask(new GetParameterMasterDataTask(counter));
        }

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is GetParameterMasterDataTask)
            {
                MasterDataAnswer masterDataAnswer = (executedTask as GetParameterMasterDataTask).TaskResultValue;

                // Entries are compared through their big-endian hex strings, so length and byte
                // order must both match; null answers and entries flagged invalid never match.
                if (masterDataAnswer != null && masterDataAnswer.IsMasterDataValid && masterDataAnswer.MasterData.ToArray().ToHexStringBigEndian().Equals(MasterData.ToArray().ToHexStringBigEndian()))
                {
                    TaskResultValue = true;

                    return AnalyzeFeedback.TaskCompletedSuccessfully;

                }
                else
                {
                    // At most 30 entries are tried; after index 30 no further task is queued and
                    // the outcome is left to the base class.
                    if (counter < 30)
                    {
                        counter++;

                        AddTask(new GetParameterMasterDataTask(counter));
                    }
                }
            }

            return base.AnalyzeTaskData(executedTask);
        }
    }
}
