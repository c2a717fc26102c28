/*
 * Writes RFID options as one fixed-storage parameter at object index 1, with five bytes in the
 * order GetParameterRfidOptionsTask decodes. The constructor encodes the options and queues the
 * single command. AnalyzeCommandData fails only on a non-null Status and otherwise returns the
 * reported SetParameterState unchanged, so a rejected write still ends with a result that callers
 * must check.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class SetParameterRfidOptionsTask : Task<SetParameterState>
    {
        /// <summary>
        /// Writes the values of an RfidOptions built with no arguments.
        /// </summary>
        public SetParameterRfidOptionsTask() : this(new RfidOptions())
        {

        }

        public SetParameterRfidOptionsTask(RfidOptions rfidOptions)
        {
            // Preset
            AddCommand(new SetParameterCommand(Oid.RfidOptions, 1, StorageMode.Fixed, new byte[] { (byte)rfidOptions.Iso15693Configuration, (byte)rfidOptions.Iso14443AConfiguration, rfidOptions.IsLegicRfEnabled == true ? (byte)128 : (byte)0, rfidOptions.IsReducedPower.ToByte(), (byte)rfidOptions.OtherRfConfiguration }));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SetParameterCommand)
            {
                SetParameterCommand setParameterCommand = executedCommand as SetParameterCommand;

                if (setParameterCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                TaskResultValue = setParameterCommand.Result;

                return AnalyzeFeedback.StopWithResult;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
