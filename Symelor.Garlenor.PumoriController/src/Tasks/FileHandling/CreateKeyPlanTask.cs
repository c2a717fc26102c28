/*
 * Creates a new key plan on the programmer's file system and, once its info file is written, adds
 * it to the in-memory key-plan list. The constructor checks the request against
 * VirtualProgrammer.Instance, builds a temporary plan and queues one GetCurrentDirectoryCommand.
 * CommandExecuted uses that result to queue the move into the key-plan directory, the creation of
 * the plan's own directory and its statistics subdirectory, and the write of the serialized
 * KeyPlanFile. Step separates that first callback from the later ones.
 */
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class CreateKeyPlanTask : Task
    {
        private enum CommandStep
        {
            GetKeyPlanList, GetCurrentPath, DoTheRest
        }

        private ProgrammerKeyPlanInternal TemporaryKeyPlan { get; set; }
        private CommandStep Step { get; set; }
        private int NumberOfStepsForKeyPlanList { get; set; }
        public string KeyPlanName { get; private set; }
        public uint Spc { get; private set; }
        public Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan KeyPlan { get; private set; }

        public CreateKeyPlanTask(string keyPlanName, uint? spc)
        {
            KeyPlanName = keyPlanName;
            // A missing SPC is stored as 0, and that value is what gets serialized into the info
            // file.
            Spc = spc == null ? 0 : spc.Value;

            if (VirtualProgrammer.Instance.KeyPlansInternal == null)
            {
                // Aborting returns before any command is queued, so the task has nothing to run
                // and TemporaryKeyPlan stays null.
                Abort(CommandResult.TaskCreateKeyPlanNotLoaded);
                return;
            }
            if (VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlanName) != null)
            {
                Abort(CommandResult.TaskCreateKeyPlanExists);
                return;
            }

            TemporaryKeyPlan = ProgrammerKeyPlanInternal.GetNewKeyPlan(KeyPlanName, VirtualProgrammer.Instance.KeyPlansInternal);
            TemporaryKeyPlan.ActuatorHeaderFilesInternal = new List<DTO.Programmer.Content.ProgrammerFileHeader>();
            TemporaryKeyPlan.TraceBackHeaderFilesInternal = new List<DTO.Programmer.Content.ProgrammerFileHeader>();

            Step = CommandStep.GetCurrentPath;
            AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
                return false;

            if (Step == CommandStep.GetCurrentPath)
            {
                var currentDirectoryName = (executedCommand as GetCurrentDirectoryCommand).FullDirectoryName;
                var commandsForChangeDirectory = TaskHelper.GetCommandsForChangeDirectory(currentDirectoryName, TaskHelper.KeyPlanDirectoryName);
                AddCommands(commandsForChangeDirectory);
                AddCommand(new CreateDirectoryCommand(TemporaryKeyPlan.DirectoryName));
                AddCommand(new ChangeDirectoryCommand(TemporaryKeyPlan.DirectoryName));
                AddCommand(new CreateDirectoryCommand(TaskHelper.StatisticDirectoryName));
                AddCommand(new WriteFileCommand(TaskHelper.KeyPlanInfoFileName, SymelorFileHandler.Serialize(
                    new KeyPlanFile(KeyPlanName, Spc))));
                Step = CommandStep.DoTheRest;
                // The 4 counts the two CreateDirectoryCommands, the ChangeDirectoryCommand and the
                // WriteFileCommand queued above. With three navigation commands, the total is 7
                // plus NumberOfStepsForKeyPlanList.
                TotalSteps = NumberOfStepsForKeyPlanList + 4 + commandsForChangeDirectory.Count;
            }
            else if(executedCommand is WriteFileCommand)
            {
                // The plan is published only after the write succeeds, so a failure in any earlier
                // command leaves the in-memory list unchanged.
                this.KeyPlan = this.TemporaryKeyPlan.KeyPlan;
                VirtualProgrammer.Instance.KeyPlansInternal.Add(this.TemporaryKeyPlan);
            }
            return true;
        }
    }
}
