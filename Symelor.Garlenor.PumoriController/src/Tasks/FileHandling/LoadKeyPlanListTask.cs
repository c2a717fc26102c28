/*
 * Discovers the key plans stored on the programmer by walking its file system step by step, then
 * publishes them to the programmer's cache. It asks for the current directory, moves into the key
 * plan directory and lists it. For each four-character subdirectory it queues a change into it, a
 * read of the key plan info file and a change back. The Step field records which phase the
 * incoming command results belong to, and a counter indexes the folder names in the order their
 * reads were queued. Public key plans collect in KeyPlans, while the internal list reaches the
 * cache only when the task succeeds.
 */
using System.Collections.Generic;

using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using Symelor.Shared.Diagnostics;
using System.Reflection;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class LoadKeyPlanListTask : Task
    {
        #region private properties

        /// <summary>
        /// Phase that the next command result belongs to; it is advanced only in CommandExecuted.
        /// </summary>
        private Step ActualStep { get; set; }
        /// <summary>
        /// Folder names in the order their read commands were queued, so the read counter can index
        /// this list.
        /// </summary>
        private List<string> LoadingKeyPlanIds { get; set; }
        /// <summary>
        /// Starts at -1 and is increased before use, so the first read result points at index 0.
        /// </summary>
        private int NumberOfLoadingKeyPlan { get; set; }
        /// <summary>
        /// Built up during the run and handed to the programmer cache in TaskExecuted.
        /// </summary>
        private List<ProgrammerKeyPlanInternal> KeyPlansInternal { get; set; }

        #endregion


        #region public properties

        /// <summary>
        /// Gets the loaded key plans.
        /// </summary>
        public List<ProgrammerKeyPlan> KeyPlans { get; private set; }

        #endregion


        public LoadKeyPlanListTask()
        {
            KeyPlans = new List<ProgrammerKeyPlan>();
            KeyPlansInternal = new List<ProgrammerKeyPlanInternal>();
            LoadingKeyPlanIds = new List<string>();
            NumberOfLoadingKeyPlan = -1;

            this.ActualStep = Step.RequestCurrentDirectory;
            this.AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override bool CommandExecuted(CommandExecutedEventArgs args)
        {
            return true;
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            switch (ActualStep)
            {
                case Step.RequestCurrentDirectory:
                    // A failure in either of the first two phases clears both the cached and the
                    // public key plan lists before stopping.
                    if (result != CommandResult.Successful)
                    {
                        VirtualProgrammer.Instance.KeyPlansInternal = null;
                        KeyPlans = null;
                        return false;
                    }
                    // The change-directory commands run before the listing, and their results also
                    // arrive in the next phase.
                    List<ICommand> createDirCommands =
                        TaskHelper.GetCommandsForChangeDirectory((executedCommand as GetCurrentDirectoryCommand).FullDirectoryName, TaskHelper.KeyPlanDirectoryName);
                    this.AddCommands(createDirCommands);
                    this.AddCommand(new GetDirectoryInfoCommand());
                    this.ActualStep = Step.RequestKeyPlanDirectoryInfo;
                    return true;

                case Step.RequestKeyPlanDirectoryInfo:
                    if (result != CommandResult.Successful)
                    {
                        VirtualProgrammer.Instance.KeyPlansInternal = null;
                        KeyPlans = null;
                        return false;
                    }
                    // Results of the change-directory commands pass through here too; only the
                    // last command of the phase, the listing, is inspected.
                    if (NumberOfRemainingCommands == 0)
                    {
                        GetDirectoryInfoCommand getDirectoryInfo = executedCommand as GetDirectoryInfoCommand;
                        if (getDirectoryInfo != null && getDirectoryInfo.FilesAndDirectories != null)
                        {
                            foreach (FileOrDirectoryInfo keyPlanDir in getDirectoryInfo.FilesAndDirectories)
                            {
                                // Only real directories with four-character names count as key
                                // plan folders. Each gets its own change, read and change-back
                                // triple, so the working directory returns to the key plan
                                // directory after every read.
                                if (keyPlanDir.IsRealDirectory &&
                                    !string.IsNullOrEmpty(keyPlanDir.Name) &&
                                    keyPlanDir.Name.Length == 4)
                                {
                                    this.AddCommand(new ChangeDirectoryCommand(keyPlanDir.Name));
                                    this.AddCommand(new ReadFileCommand(TaskHelper.KeyPlanInfoFileName));
                                    this.AddCommand(new ChangeDirectoryCommand(".."));
                                    LoadingKeyPlanIds.Add(keyPlanDir.Name);
                                }
                            }
                            // When no folder qualifies, no command is queued and the task ends
                            // with empty lists.
                            this.ActualStep = Step.RequestEachKeyPlanFile;
                        }
                        else
                        {
                            // A listing without entries leaves the phase unchanged and queues
                            // nothing, so the task ends with empty lists in the cache.
                            VirtualProgrammer.Instance.KeyPlansInternal = new List<ProgrammerKeyPlanInternal>();
                            KeyPlans = new List<ProgrammerKeyPlan>();
                        }
                    }
                    return true;

                case Step.RequestEachKeyPlanFile:
                    // Change-directory results also arrive in this phase; only read results
                    // advance the counter.
                    ReadFileCommand readFile = executedCommand as ReadFileCommand;
                    if (readFile != null)
                    {
                        this.NumberOfLoadingKeyPlan++;
                        // A folder without a readable info file is still recorded as an internal
                        // key plan, with no name and an Spc of 0, when its name parses as a
                        // hexadecimal number. It is not added to the public list, and the task
                        // continues.
                        if (result != CommandResult.Successful)
                        {
                            if (Logger.IsOn)
                            {
                                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, string.Format("The key plan folder does not contain an INFO.KPI file. Folder name: {0}.", LoadingKeyPlanIds[this.NumberOfLoadingKeyPlan]));
                            }
                            ushort foundKeyPlanId;
                            // Folder names are read as hexadecimal; for example, "00A1" gives 161.
                            if (ushort.TryParse(LoadingKeyPlanIds[NumberOfLoadingKeyPlan], System.Globalization.NumberStyles.HexNumber, null, out foundKeyPlanId))
                            {
                                KeyPlansInternal.Add(new ProgrammerKeyPlanInternal(null, foundKeyPlanId, 0u, false));
                            }
                            return true;
                        }
                        KeyPlanFile loadedKeyPlan;
                        var deserializeResult = FileHandler.SymelorFileHandler.TryDeserialize(readFile.FileData, out loadedKeyPlan);
                        // An info file that fails to deserialize is logged, and its folder is left
                        // out of both lists.
                        if (deserializeResult.HasErrors)
                        {
                            if (Logger.IsOn)
                            {
                                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, string.Format("INFO.KPI in folder '{0}' could not be deserialized. Validation errors: {1}", LoadingKeyPlanIds[this.NumberOfLoadingKeyPlan], deserializeResult));
                            }
                        }
                        else
                        {
                            ushort keyPlanIdFromFolderName;
                            if (ushort.TryParse(LoadingKeyPlanIds[this.NumberOfLoadingKeyPlan], System.Globalization.NumberStyles.HexNumber, null, out keyPlanIdFromFolderName))
                            {
                                // A folder named "0000" gives id 0, which marks the default key
                                // plan.
                                ProgrammerKeyPlan loadedProgrammerKeyPlan = new ProgrammerKeyPlan()
                                {
                                    Name = loadedKeyPlan.KeyPlanNumber,
                                    SourceProgrammer = ProgrammerModel.Pumori,
                                    Status = ProgrammerKeyPlanStatus.Normal,
                                    KeyPlanId = keyPlanIdFromFolderName,
                                    IsDefaultKeyPlan = keyPlanIdFromFolderName == 0,
                                    Spc = loadedKeyPlan.Spc
                                };
                                KeyPlans.Add(loadedProgrammerKeyPlan);
                                KeyPlansInternal.Add(new ProgrammerKeyPlanInternal(loadedKeyPlan.KeyPlanNumber, keyPlanIdFromFolderName, loadedKeyPlan.Spc, true));
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, string.Format("Key plan loaded => Id: {0}; Name: {1}", loadedProgrammerKeyPlan.KeyPlanId, loadedProgrammerKeyPlan.Name));
                                }
                            }
                            else
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, string.Format("The key plan id is not a number. Folder name: {0}.", LoadingKeyPlanIds[NumberOfLoadingKeyPlan]));
                                }
                            }
                        }
                    }
                    // A failed result reaches this point only for non-read commands, since a
                    // failed read returned above; such a failure clears both lists and stops the
                    // task.
                    if (result != CommandResult.Successful)
                    {
                        VirtualProgrammer.Instance.KeyPlansInternal = null;
                        KeyPlans = null;
                        return false;
                    }
                    return true;

                default:
                    return true;
            }
        }

        protected override void TaskExecuted(CommandResult result)
        {
            base.TaskExecuted(result);

            if (result == CommandResult.Successful)
            {
                // The internal list replaces the cache only on success; for other results the
                // cache is not replaced here.
                VirtualProgrammer.Instance.KeyPlansInternal = this.KeyPlansInternal;
            }
        }

        #region helper class and types

        /// <summary>
        /// Phases in the order CommandExecuted moves through them.
        /// </summary>
        private enum Step
        {
            RequestCurrentDirectory,
            RequestKeyPlanDirectoryInfo,
            RequestEachKeyPlanFile
        }

        #endregion
    }
}
