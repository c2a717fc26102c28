using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task to Set MasterTimeout Object
    /// </summary>
    public class SetParameterMasterTimeoutTask : Task<SetParameterState>
    {
        #region Constructor

        /// <summary>
        /// Create a new instance of SetParameterMasterTimeoutTask
        /// </summary>
        public SetParameterMasterTimeoutTask()
            : this(new MasterTimeout() { Timeout = new TimeSpan(12, 0, 0) })
        {
        }

        /// <summary>
        /// Create a new instance of SetParameterMasterTimeoutTask
        /// </summary>
        public SetParameterMasterTimeoutTask(TimeSpan timeout)
            : this(new MasterTimeout() { Timeout = timeout })
        {
        }

        /// <summary>
        /// Create a new instance of SetParameterMasterTimeoutTask
        /// </summary>
        public SetParameterMasterTimeoutTask(MasterTimeout masterTimeout)
        {
            // The timeout is sent as whole minutes in 16 bits; for example 12 hours gives 720,
            // which is 0x02D0. Fractions of a minute are dropped, and values above 65535 minutes
            // do not fit in 16 bits.
            byte[] timeout = ((ushort)(masterTimeout.Timeout.TotalMinutes)).ToByteArrayBigEndian();

            // Only the first two bytes carry the timeout; the remaining-time bytes are sent as
            // zero. Eeprom storage makes the value persistent.
            AddCommand(new SetParameterCommand(Oid.MasterTimeout, 0x01, StorageMode.Eeprom, new byte[] { timeout[0], timeout[1], 0, 0 }));
        }

        #endregion

        /// <summary>
        /// Analyze Command Data
        /// </summary>
        /// <param name="executedCommand">executedCommand</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SetParameterCommand)
            {
                if ((executedCommand as SetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                // The reader's state is returned as the result even when it is not Ok, and the
                // task still finishes, so callers must check it.
                TaskResultValue = (executedCommand as SetParameterCommand).Result;
                return AnalyzeFeedback.Finished;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
