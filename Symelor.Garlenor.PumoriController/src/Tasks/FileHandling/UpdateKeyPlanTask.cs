/*
 * Rewrites the info file of a cached key plan with a new name and Spc. The constructor checks that
 * key plans are loaded and that the named one exists, aborting otherwise, and then queues a
 * current-directory request. The result of that request lets CommandExecuted queue the change into
 * the key plan's directory, a delete of the old info file and a write of the new one. On success
 * the cached key plan takes the new Spc.
 */
using System.Collections.Generic;

using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class UpdateKeyPlanTask : Task
    {
        #region private properties

        private bool IsGetCurrentDirectoryCommandExecuted { get; set; }
        private ProgrammerKeyPlanInternal ExistingKeyPlan { get; set; }
        /// <summary>
        /// Gets or sets the name of the new updated key plan.
        /// </summary>
        private string KeyPlanName { get; set; }
        /// <summary>
        /// Gets or sets the SPC of the updated key plan.
        /// </summary>
        private uint Spc { get; set; }

        #endregion


        public UpdateKeyPlanTask(string keyPlanName, uint? spc)
	    {
            KeyPlanName = keyPlanName;
            // A missing Spc is written as 0.
            Spc = spc == null ? 0 : (uint)spc;

            // Both checks abort before any command is queued.
            if (VirtualProgrammer.Instance.KeyPlansInternal == null)
            {
                Abort(CommandResult.TaskUpdateKeyPlanNotLoaded);
                return;
            }

            ExistingKeyPlan = VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlanName);
            if (ExistingKeyPlan == null)
            {
                Abort(CommandResult.TaskUpdateKeyPlanNotExists);
                return;
            }
            
            IsGetCurrentDirectoryCommandExecuted = false;
            AddCommand(new GetCurrentDirectoryCommand());
	    }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
            {
                return false;
            }

            // Only the first result, the current directory, queues the remaining commands; later
            // results just return true.
            if (!IsGetCurrentDirectoryCommandExecuted)
            {
                IsGetCurrentDirectoryCommandExecuted = true;
                List<ICommand> changeDirCommands = TaskHelper.GetCommandsForChangeDirectory((executedCommand as GetCurrentDirectoryCommand).FullDirectoryName, ExistingKeyPlan.FullDirectoryName);
                this.AddCommands(changeDirCommands);
                this.AddCommand(new DeleteFileCommand(TaskHelper.KeyPlanInfoFileName));
                // The file content is serialized at queue time, from the values given to the
                // constructor.
                this.AddCommand(new WriteFileCommand(TaskHelper.KeyPlanInfoFileName,
                        SymelorFileHandler.Serialize(new KeyPlanFile(KeyPlanName, Spc))));
                // One step plus one per change-directory command; for example, two change commands
                // give 3.
                this.TotalSteps = 1 + changeDirCommands.Count;
            }
            return true;
        }

        protected override void TaskExecuted(CommandResult result)
        {
            base.TaskExecuted(result);

            if (result == CommandResult.Successful)
            {
                ExistingKeyPlan.Spc = Spc;
            }
        }
    }
}
