/*
 * Reads the RfidOptions parameter at object index 1 and decodes its five bytes into an RfidOptions
 * value. The constructor queues one GetParameterCommand. AnalyzeCommandData builds the result only
 * when exactly five data bytes arrive with an Ok or ObjectReadonly state, and fails the task on
 * every other outcome. The byte order is the one SetParameterRfidOptionsTask writes.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetParameterRfidOptionsTask : Task<RfidOptions>
    {
        public GetParameterRfidOptionsTask()
        {
            AddCommand(new GetParameterCommand(Oid.RfidOptions, 1));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetParameterCommand)
            {
                GetParameterCommand getParameterCommand = executedCommand as GetParameterCommand;

                if (getParameterCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                Parameter getParameterResult = getParameterCommand.Result;

                // The length check guards the fixed indexes below; a reply of 4 or 6 bytes fails
                // the task even when its state is Ok.
                if (getParameterResult.Data != null && getParameterResult.Data.Count == 5)
                {
                    // ObjectReadonly is treated the same as Ok, since the value is only read here.
                    if (getParameterResult.GetParameterState == GetParameterState.Ok || getParameterResult.GetParameterState == GetParameterState.ObjectReadonly)
                    {
                        TaskResultValue = new RfidOptions();
                        TaskResultValue.Iso15693Configuration = (Iso15693Configuration)getParameterResult.Data[0];
                        TaskResultValue.Iso14443AConfiguration = (Iso14443AConfiguration)getParameterResult.Data[1];
                        // Only the exact value 128 means enabled; 0, or any other byte such as 1,
                        // reads as disabled. This matches the 128/0 encoding used when the option
                        // is set.
                        TaskResultValue.IsLegicRfEnabled = getParameterResult.Data[2] == 128;
                        TaskResultValue.IsReducedPower = getParameterResult.Data[3].ToBoolean();
                        TaskResultValue.OtherRfConfiguration = (OtherRfConfiguration)getParameterResult.Data[4];

                        return AnalyzeFeedback.StopWithResult;
                    }
                }

                return AnalyzeFeedback.StopWithFailure;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
