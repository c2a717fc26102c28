using Symelor.Garlenor.PumoriController.Services.SystemReset.Commands;
using Symelor.Garlenor.PumoriController.Services.Security.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.Security
{
    public class ResetPinTask : Task
    {
        public ResetPinTask()
        {
            AddCommand(new ResetPinCommand());
            // reset is required because a new pin mode cannot be received
            // without set parameter pin on the fly
            AddCommand(new ResetCommand(ResetType.SoftReset));
            TotalSteps = 2;
        }
    }
}
