/*
 * Empties the programmer's key-plan directory and leaves one blank plan behind, both on disk and
 * in VirtualProgrammer.Instance.KeyPlansInternal. Each CommandExecuted callback inspects the
 * command that just finished and queues the next ones, and Status and NextBreak record where the
 * chain has got to. After moving to the root, the task lists it. If the key-plan directory exists,
 * its tree is emptied depth first; otherwise the directory is created. Either way the chain ends
 * by writing a '0000' directory with a statistics subdirectory and an info file, and TaskExecuted
 * then rebuilds the in-memory list.
 */
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public class DeleteAllKeyPlansTask : Task
    {
        private enum DeleteStatus
        {
            None, CheckKeyPlanDirectory, Delete, CheckForDirectory, Finishing
        }

        private DeleteStatus Status { get; set; }
        public List<ProgrammerKeyPlan> KeyPlans { get; private set; }
        /// <summary>
        /// Holds the value of NumberOfExecutedCommands at which the root listing's result arrives.
        /// </summary>
        private int NextBreak { get; set; }

        public DeleteAllKeyPlansTask()
        {
            AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override void TaskExecuted(CommandResult result)
        {
            if (result == CommandResult.Successful)
            {
                var keyPlansInternal = new List<ProgrammerKeyPlanInternal>();
                // On success the in-memory list is replaced wholesale by one blank plan with empty
                // header lists, and KeyPlans exposes that plan through the ProgrammerKeyPlan cast.
                var blankKeyPlan = new ProgrammerKeyPlanInternal(null, 0, 0, true) { ActuatorHeaderFilesInternal = new List<DTO.Programmer.Content.ProgrammerFileHeader>(), TraceBackHeaderFilesInternal = new List<DTO.Programmer.Content.ProgrammerFileHeader>() };
                keyPlansInternal.Add(blankKeyPlan);
                VirtualProgrammer.Instance.KeyPlansInternal = keyPlansInternal;
                KeyPlans = new List<ProgrammerKeyPlan>();
                KeyPlans.Add((ProgrammerKeyPlan)blankKeyPlan);
            }
            else
            {
                // Any failure clears both KeyPlans and the shared list.
                KeyPlans = null;
                VirtualProgrammer.Instance.KeyPlansInternal = null;
            }
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
                return false;

            if (NumberOfExecutedCommands == 1)
            {
                var currentDirectoryName = (executedCommand as GetCurrentDirectoryCommand).FullDirectoryName;
                var commandsForChangeDirectory = TaskHelper.GetCommandsForChangeDirectory(currentDirectoryName, "");
                if (commandsForChangeDirectory.Count > 0)
                {
                    AddCommands(commandsForChangeDirectory);
                    AddCommand(new GetDirectoryInfoCommand());
                    // The root listing comes after the initial GetCurrentDirectoryCommand and the
                    // navigation commands. With three navigation commands, its result arrives as
                    // executed command 2 + 3 = 5.
                    NextBreak = 2 + commandsForChangeDirectory.Count;
                    Status = DeleteStatus.CheckKeyPlanDirectory;
                }
                else
                {
                    AddCommand(new GetDirectoryInfoCommand());
                    NextBreak = 2;
                    Status = DeleteStatus.CheckKeyPlanDirectory;
                }
            }
            else if (Status == DeleteStatus.CheckKeyPlanDirectory && (NumberOfExecutedCommands == NextBreak))
            {
                bool found = false;
                foreach (var item in (executedCommand as GetDirectoryInfoCommand).FilesAndDirectories)
                    if (item.Name.Equals(TaskHelper.KeyPlanDirectoryName))
                    {
                        found = true;
                        break;
                    }
                if (found)
                {
                    AddCommand(new ChangeDirectoryCommand(TaskHelper.KeyPlanDirectoryName));
                    // Files in the key-plan directory itself are deleted first, and the listing
                    // that follows starts the depth-first walk over its subdirectories.
                    AddCommand(new DeleteFileCommand("*.*"));
                    AddCommand(new GetDirectoryInfoCommand());
                    Status = DeleteStatus.CheckForDirectory;
                }
                else
                {
                    // If no key-plan directory exists, nothing needs deleting, so the whole
                    // structure is built directly and the chain ends.
                    AddCommand(new CreateDirectoryCommand(TaskHelper.KeyPlanDirectoryName));
                    AddCommand(new ChangeDirectoryCommand(TaskHelper.KeyPlanDirectoryName));
                    AddCommand(new CreateDirectoryCommand("0000"));
                    AddCommand(new ChangeDirectoryCommand("0000"));
                    AddCommand(new CreateDirectoryCommand(TaskHelper.StatisticDirectoryName));
                    AddCommand(new WriteFileCommand(TaskHelper.KeyPlanInfoFileName, SymelorFileHandler.Serialize(
                        new KeyPlanFile("", 0))));
                    Status = DeleteStatus.Finishing;
                }
            }
            else if (Status == DeleteStatus.CheckForDirectory)
            {
                var getDirCommand = executedCommand as GetDirectoryInfoCommand;
                // ChangeDirectory, DeleteFile and DeleteDirectory results also arrive in this
                // state. They are not listings, so they fall through, and only the listing queued
                // after them drives the next decision.
                if (getDirCommand != null)
                {
                    // A listing includes '.' and '..', so more than two entries means something
                    // remains after the *.* deletion. The first other entry is then entered as a
                    // subdirectory.
                    if (getDirCommand.FilesAndDirectories.Count > 2)
                    {
                        string nextDir = null;
                        foreach (var item in getDirCommand.FilesAndDirectories)
                            if (item.Name != "." && item.Name != "..")
                            {
                                nextDir = item.Name;
                                break;
                            }
                        AddCommand(new ChangeDirectoryCommand(nextDir));
                        Status = DeleteStatus.Delete;
                    }
                    else if (getDirCommand.CurrentDirectoryName == TaskHelper.KeyPlanDirectoryName)
                    {
                        AddCommand(new CreateDirectoryCommand("0000"));
                        AddCommand(new ChangeDirectoryCommand("0000"));
                        AddCommand(new CreateDirectoryCommand(TaskHelper.StatisticDirectoryName));
                        AddCommand(new WriteFileCommand(TaskHelper.KeyPlanInfoFileName, SymelorFileHandler.Serialize(
                            new KeyPlanFile("", 0))));
                        Status = DeleteStatus.Finishing;
                    }
                    else
                    {
                        // An emptied subdirectory is deleted from its parent, and listing the
                        // parent again lets the walk continue with the next subdirectory or climb
                        // further.
                        AddCommand(new ChangeDirectoryCommand(".."));
                        AddCommand(new DeleteDirectoryCommand(getDirCommand.CurrentDirectoryName));
                        AddCommand(new GetDirectoryInfoCommand());
                        Status = DeleteStatus.CheckForDirectory;
                    }
                }
            }
            // Delete is set only just above, so this runs in the same callback that queued the
            // ChangeDirectoryCommand. Once the directory is entered, its files are deleted and it
            // is listed.
            if (Status == DeleteStatus.Delete)
            {
                AddCommand(new DeleteFileCommand("*.*"));
                AddCommand(new GetDirectoryInfoCommand());
                Status = DeleteStatus.CheckForDirectory;
            }
            return true;
        }
    }
}
