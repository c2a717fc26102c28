/*
 * Deletes one key plan's directory tree from the programmer and then removes the plan from
 * VirtualProgrammer.Instance.KeyPlansInternal. After GetCurrentDirectoryCommand reports the
 * current location, the task moves into the plan's directory, deletes its files and walks its
 * subdirectories depth first, removing each one once it is empty. When the plan directory itself
 * is empty, the task steps up and deletes it. Status and NextBreak track progress between
 * callbacks.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public class DeleteKeyPlanTask : Task
    {
        private enum DeleteStatus
        {
            Starting, Delete, CheckForDirectory, Finishing
        }

        private DeleteStatus Status { get; set; }
        public ProgrammerKeyPlan KeyPlan { get; private set; }
        private ProgrammerKeyPlanInternal KeyPlanInternal { get; set; }
        private int NextBreak { get; set; }
        private int NumberOfStepsForKeyPlanList { get; set; }

        public DeleteKeyPlanTask(ProgrammerKeyPlan keyPlan)
        {
            Status = DeleteStatus.Starting;
            this.KeyPlan = keyPlan;
            // The internal plan is looked up by name because the deletion uses its directory names
            // and the in-memory list holds ProgrammerKeyPlanInternal objects.
            this.KeyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlan.Name);

            AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override void TaskExecuted(CommandResult result)
        {
            if (result == CommandResult.Successful)
            {
                // The plan is removed from memory only after the whole chain has succeeded. On
                // failure the whole list is set to null.
                VirtualProgrammer.Instance.KeyPlansInternal.Remove(KeyPlanInternal);
            }
            else
            {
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
                var commandsForChangeDirectory = TaskHelper.GetCommandsForChangeDirectory(currentDirectoryName, KeyPlanInternal.FullDirectoryName);
                if (commandsForChangeDirectory.Count > 0)
                {
                    AddCommands(commandsForChangeDirectory);
                    // NextBreak is the executed-command count at which the last navigation command
                    // completes; the first command plus two navigation commands gives 3.
                    NextBreak = 1 + commandsForChangeDirectory.Count;
                }
                else
                {
                    // An empty navigation list means the programmer is already in the plan's
                    // directory, so deletion starts at once.
                    AddCommand(new DeleteFileCommand("*.*"));
                    AddCommand(new GetDirectoryInfoCommand());
                    Status = DeleteStatus.CheckForDirectory;
                }
            }
            else if (NumberOfExecutedCommands == NextBreak)
            {
                AddCommand(new DeleteFileCommand("*.*"));
                AddCommand(new GetDirectoryInfoCommand());
                Status = DeleteStatus.CheckForDirectory;
            }
            // This is a separate if, so it also runs in the callback that just set
            // CheckForDirectory. That command is not a listing, so nothing happens until the
            // queued GetDirectoryInfoCommand reports.
            if (Status == DeleteStatus.CheckForDirectory)
            {
                var getDirCommand = executedCommand as GetDirectoryInfoCommand;
                if (getDirCommand != null)
                {
                    // More entries than '.' and '..' after the file deletion means a subdirectory
                    // remains, and the first one is entered.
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
                    else if (getDirCommand.CurrentFullDirectoryName == KeyPlanInternal.FullDirectoryName)
                    {
                        AddCommand(new ChangeDirectoryCommand(".."));
                        AddCommand(new DeleteDirectoryCommand(KeyPlanInternal.DirectoryName));
                        Status = DeleteStatus.Finishing;
                    }
                    else
                    {
                        // An emptied subdirectory is deleted from its parent, which is then listed
                        // again to continue with its next subdirectory.
                        AddCommand(new ChangeDirectoryCommand(".."));
                        AddCommand(new DeleteDirectoryCommand(getDirCommand.CurrentDirectoryName));
                        AddCommand(new GetDirectoryInfoCommand());
                        Status = DeleteStatus.CheckForDirectory;
                    }
                }
            }
            // Delete is set only just above, so the entered subdirectory's files are deleted and
            // it is listed in the same callback.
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
