using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class FormatDriveTask : Task
    {
        public FormatDriveTask()
        {
            AddCommand(new FormatDriveCommand());
            TotalSteps = 1;
        }

        protected override void TaskExecuted(CommandResult result)
        {
            // A format empties the device and a failed one leaves its content unknown, so either
            // way the cached key plans are dropped to force a reload.
            VirtualProgrammer.Instance.KeyPlansInternal = null;
        }
    }
}
