/*
 * Reads the reader's serial number through one GetParameterCommand for Oid.SerialNumber. The
 * number is returned as an unsigned 32-bit value when the reply state is Okay or ObjectReadonly.
 */
using System.Linq;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetSerialNumberTask : Task<uint>
    {
        public GetSerialNumberTask()
        {
            AddCommand(new GetParameterCommand(Oid.SerialNumber, 1));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetParameterCommand)
            {
                if ((executedCommand as GetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                Parameter parameter = (executedCommand as GetParameterCommand).Result;

                if (parameter != null && (parameter.GetParameterState is GetParameterState.Okay or GetParameterState.ObjectReadonly))
                {
                    // The serial number sits in bytes 2 to 5 of the reply data, most significant
                    // byte first; for example, the bytes 00 00 01 02 give 258.
                    TaskResultValue = parameter.Data.GetRange(2, 4).ToArray().ToUInt32BigEndian();

                    return AnalyzeFeedback.TaskCompletedSuccessfully;
                }

                return AnalyzeFeedback.TaskCompleted;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
