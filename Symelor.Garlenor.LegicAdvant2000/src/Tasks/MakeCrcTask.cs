/*
 * Wraps a single MakeCrcCommand built from the constructor arguments and returns its CrcState as
 * the task result.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class MakeCrcTask : Task<CrcState>
    {
        #region constructors

        public MakeCrcTask(CrcType crcType, CrcFlagsPrime crcFlagsPrime, ushort crcAdrHighLow, ushort adrHighLow, int dataLength)
        {
            AddCommand(new MakeCrcCommand(crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, dataLength));
        }
        #endregion


        #region methods

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            // Command types other than MakeCrcCommand go to the base implementation.
            if(executedCommand is MakeCrcCommand)
            {
                if ((executedCommand as MakeCrcCommand).Status != null)
                {
                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    // When the command reports no Status, the task ends FinishedSuccessful
                    // whatever CrcState value it carries, so the CRC outcome is only visible in
                    // TaskResultValue.
                    TaskResultValue = (executedCommand as MakeCrcCommand).Result;
                    return AnalyzeFeedback.FinishedSuccessful;
                }
            }
            return base.AnalyzeCommandData(executedCommand);
        }

        #endregion
    }
}
