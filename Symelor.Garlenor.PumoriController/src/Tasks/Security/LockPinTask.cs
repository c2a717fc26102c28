/*
 * Queues one LockPinCommand as a single-step task; the base Task executes it and reports the
 * result.
 */
using Symelor.Garlenor.PumoriController.Services.Security.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.Security
{
    public class LockPinTask : Task
    {
        public LockPinTask()
        {
            AddCommand(new LockPinCommand());
            TotalSteps = 1;
        }
    }
}
