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
            if (result != CommandResult.Successful)
            {
                // A failed format leaves the device content unknown, so the cached key plans are
                // dropped to force a reload.
                VirtualProgrammer.Instance.KeyPlansInternal = null;
            }
        }
    }
}
