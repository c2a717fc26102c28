/*
 * Reads reader parameter 1 with a single GetParameterCommand and decodes three BCD version numbers
 * from the returned bytes into a SystemVersions result. A non-null Status, a null result or a
 * state other than readable or read-only ends the task as Finished.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetVersionsTask : Task<SystemVersions>
    {
        #region constructor

        public GetVersionsTask()
        {
            AddCommand(new GetParameterCommand(Oid.ParameterReader, 1));
        }

        #endregion

        #region methods

        protected override AnalyzeFeedback  AnalyzeCommandData(ICommand executedCommand)
        {
            if(executedCommand is GetParameterCommand)
            {
                if((executedCommand as GetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    var result = (executedCommand as GetParameterCommand).Result;
                    if(result != null)
                    {
                        if (result.GetParameterState == GetParameterState.OkReadable ||
                            result.GetParameterState == GetParameterState.ObjectReadonly)
                        {
                            TaskResultValue = new SystemVersions();
                            // Each version is four bytes: software at offsets 8 to 11, hardware at
                            // 12 to 15 and bootloader at 17 to 20, with byte 16 skipped. Data must
                            // hold at least 21 bytes, or GetRange throws.
                            TaskResultValue.SoftwareVersion = new BcdNumber(result.Data.GetRange(8, 4));
                            TaskResultValue.HardwareVersion = new BcdNumber(result.Data.GetRange(12, 4));
                            TaskResultValue.BootloaderVersion = new BcdNumber(result.Data.GetRange(17, 4));
                            return AnalyzeFeedback.FinishedSuccessful;
                        }
                    }
                    return AnalyzeFeedback.Finished;
                }
            }
    
           // Command types other than GetParameterCommand go to the base implementation.
           return base.AnalyzeCommandData(executedCommand);
        }
        #endregion
    }
}
