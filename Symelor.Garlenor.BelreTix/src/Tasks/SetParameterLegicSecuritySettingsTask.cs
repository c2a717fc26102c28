/*
 * Writes a set of user keys through one SetParameterUserKeyTask per key and reports the state of
 * the last one. Given security settings, it queues one task per entry in Keys, in their
 * enumeration order. Given null, it queues 16 tasks for indices 1 to 16 that mark each key as
 * KeyNotDefined with a single zero byte. _LastIndex holds the index of the final queued task, and
 * that task's success finishes the run.
 */
using System;
using System.Linq;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Enums;


namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class SetParameterLegicSecuritySettingsTask : MultiTask<SetParameterState>
    {
        ushort _LastIndex;

        public SetParameterLegicSecuritySettingsTask(LegicSecuritySettings legicSecuritySettings)
        {
            if (legicSecuritySettings != null)
            {
                // Last() and the foreach walk Keys in the same order, so _LastIndex matches the
                // final queued task; for keys 1, 3 and 7, _LastIndex is 7.
                _LastIndex = legicSecuritySettings.Keys.Last().Key;
                foreach (var item in legicSecuritySettings.Keys)
                {
                    AddTask(new SetParameterUserKeyTask((int)item.Key, item.Value.KeyOption, item.Value.UserKey));
                }
            }
            else
            {
                // Matches the loop below, which runs i from 1 through 16.
                _LastIndex = 16;
                for (int i = 1; i < 17; i++)
                {
                    AddTask(new SetParameterUserKeyTask(i, KeyOption.KeyNotDefined, new byte[] { 0x00 }));
                }
            }
        }

        /// <summary>
        /// Each child's state is copied into the result, so after a failure the result shows the
        /// failing state. A success on any index other than _LastIndex goes to the base handling.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is SetParameterUserKeyTask)
            {
                var setParameterTask = executedTask as SetParameterUserKeyTask;
                TaskResultValue = setParameterTask.TaskResultValue;
                if (setParameterTask.TaskResultValue != SetParameterState.Successfully)
                {
                    return AnalyzeFeedback.Failed;
                }
                else if (setParameterTask.Index == _LastIndex)
                {
                    return AnalyzeFeedback.Finished;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }
    }
}
