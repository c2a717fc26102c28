/*
 * Searches for transponders with a single SearchTxpCommand and returns the list of transponders
 * found. When more than one is found, the first ISO 14443A transponder is moved to the front. The
 * task succeeds unless the reply carries an error status.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class SearchTxpTask : Task<List<SearchedTransponder>>
    {
        public SearchTxpTask()
        {
            AddCommand(new SearchTxpCommand());
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SearchTxpCommand)
            {
                // Error requires all three conditions: a status is present, the state machine is
                // not Idle, and the status is not Ok; a missing status counts as success.
                if ((executedCommand as SearchTxpCommand).Status != null && (executedCommand as SearchTxpCommand).Status.SmState != SmState.Idle && (executedCommand as SearchTxpCommand).Status.StatusState != StatusState.Ok)
                {
                    return AnalyzeFeedback.Error;
                }
                
                TaskResultValue = (executedCommand as SearchTxpCommand).Result;
                // A null or single-entry result is returned as it is.
                if (TaskResultValue != null && TaskResultValue.Count > 1)
                {
                    var aCard = TaskResultValue.FirstOrDefault(txp => txp.TxpRfStandard == TxpRfStandard.Iso14443A);
                    if (aCard != null)
                    {
                        TaskResultValue.Remove(aCard);
                        TaskResultValue.Insert(0, aCard);
                    }
                }
                return AnalyzeFeedback.AllCommandExecutedSuccessful;
            }
            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
