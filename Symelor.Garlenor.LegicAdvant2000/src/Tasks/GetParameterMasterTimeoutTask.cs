/*
 * Reads the master timeout parameter with one command and converts its first four data bytes into
 * a MasterTimeout holding the configured timeout and the remaining time. A non-null status or a
 * state other than Ok or ObjectReadonly yields Error. Otherwise the task finishes with both values
 * set.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task to Get MasterTimeout Object
    /// </summary>
    public class GetParameterMasterTimeoutTask : Task<MasterTimeout>
    {
        #region Constructor

        /// <summary>
        /// Create a new instance of GetParameterMasterTimeoutTask
        /// </summary>
        public GetParameterMasterTimeoutTask()
        {
            AddCommand(new GetParameterCommand(Oid.MasterTimeout, 0x01));
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// Analyze Command Data
        /// </summary>
        /// <param name="executedCommand">executedCommand</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetParameterCommand)
            {
                // Status is checked first, and Result is read only when Status is null.
                if ((executedCommand as GetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                Parameter result = (executedCommand as GetParameterCommand).Result;
                if (result.GetParameterState == GetParameterState.Ok || result.GetParameterState == GetParameterState.ObjectReadonly)
                {
                    TaskResultValue = new MasterTimeout();

                    // Timeout
                    var timeoutMinutes = result.Data.GetRange(0, 2).ToArray().ToUInt16BigEndian();
                    // Both fields are big-endian minute counts: bytes 0x02 0xD0 give 720 minutes,
                    // a 12-hour span.
                    TaskResultValue.Timeout = new TimeSpan(0, timeoutMinutes, 0);

                    // RemainingTime
                    var remainingMinutes = result.Data.GetRange(2, 2).ToArray().ToUInt16BigEndian();
                    // Remaining time comes from bytes 2 and 3 in the same format, so Data needs at
                    // least four bytes.
                    TaskResultValue.RemainingTime = new TimeSpan(0, remainingMinutes, 0);

                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }

            // Any other command type is left to the base class analysis.
            return base.AnalyzeCommandData(executedCommand);
        }
        #endregion
    }
}
