/*
 * Reads the user-key parameter at a given index and returns its key option with a fingerprint. The
 * constructor queues one GetParameterCommand. AnalyzeCommandData accepts an Ok or ObjectReadonly
 * state, takes byte 0 as the key option, which is where SetParameterUserKeyTask writes it, and
 * takes bytes 1 to 4 as the fingerprint.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetParameterUserKeyTask : Task<UserKeyFingerprint>
    {
        public GetParameterUserKeyTask(int index)
        {
            AddCommand(new GetParameterCommand(Oid.User, index));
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

                // No length check comes before the success states, so a successful reply must
                // carry at least one data byte for the key option cast.
                if (getParameterResult.GetParameterState == GetParameterState.Ok ||
                    getParameterResult.GetParameterState == GetParameterState.ObjectReadonly)
                {
                    TaskResultValue = new UserKeyFingerprint();
                    TaskResultValue.KeyOption = (Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings.KeyOption)getParameterResult.Data[0];

                    // The fingerprint is set only when at least five bytes arrive, and it is
                    // always exactly bytes 1 to 4. A 3-byte reply leaves the fingerprint at its
                    // default, while a 17-byte reply still yields only four fingerprint bytes.
                    if (getParameterResult.Data.Count > 4)
                    {
                        TaskResultValue.Fingerprint = getParameterResult.Data.GetRange(1, 4);
                    }

                    return AnalyzeFeedback.StopWithResult;
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
