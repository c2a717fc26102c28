/*
 * Queues, for a batch of actuator files, the device commands that replace each file on the
 * programmer. While those commands run it reports progress per file, and on success it merges the
 * written headers into the cached key plan. The constructor asks a header helper which device
 * header each file maps to and whether an older file must go, serializes the file, and queues
 * delete and write commands. Serialization errors abort the task before any step count is set.
 * CommandExecuting and CommandExecuted share the current-file fields to drive progress events, and
 * TaskExecuted uses the downloaded and deleted lists gathered along the way.
 */
using System;
using System.Collections.Generic;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.KeyPlan;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using Symelor.Shared.Diagnostics;
using System.Reflection;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class DownloadFileTask : Task, IParentKeyPlan
    {
        #region private properties

        /// <summary>
        /// Header of the file whose write is running; it is used by progress events and compared
        /// against each starting write to detect a change of file.
        /// </summary>
        private ProgrammerFileHeader CurrentlyDownloadingFile { get; set; }
        /// <summary>
        /// One-based number of the file being written, shown in progress events next to
        /// NumberOfFilesToDownload.
        /// </summary>
        private int NumberOfDownloadingFile { get; set; }
        /// <summary>
        /// Counts only the files that passed validation and serialization and had commands queued.
        /// </summary>
        private int NumberOfFilesToDownload { get; set; }
        private ProgrammerKeyPlanInternal ParentKeyPlanInternal { get; set; }
        /// <summary>
        /// Older headers whose files are deleted during the download; TaskExecuted removes them
        /// from the cached key plan.
        /// </summary>
        private List<ProgrammerFileHeader> DeletedActuatorFiles { get; set; }

        #endregion


        #region internal properties

        internal override bool IsCurrentKeyPlanRequired { get { return true; } }

        #endregion


        #region IParentKeyPlan implementation

        /// <summary>
        /// Filled by CommandExecuted with the header of each write that succeeded, in execution
        /// order.
        /// </summary>
        public List<ProgrammerFileHeader> DownloadedActuatorFiles { get; private set; }
        /// <summary>
        /// Gets the parent key plan (test, key plan model or key plan supplier).
        /// </summary>
        public ProgrammerKeyPlan ParentKeyPlan { get; private set; }

        #endregion


        public DownloadFileTask(IList<ActuatorFile> actuatorFiles, ProgrammerKeyPlan parentKeyPlan)
        {
            // A key plan passed in its internal wrapper is unwrapped, so ParentKeyPlan holds the
            // public object either way.
            ProgrammerKeyPlanInternal keyPlanInternal = parentKeyPlan as ProgrammerKeyPlanInternal;
            ParentKeyPlan = keyPlanInternal == null ? parentKeyPlan : keyPlanInternal.KeyPlan;
            ParentKeyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(parentKeyPlan.Name);
            // When the programmer has no cached key plan of that name, a fresh internal one is
            // built here so the header helper has a list to compare against.
            if (ParentKeyPlanInternal == null)
            {
                ParentKeyPlanInternal = new ProgrammerKeyPlanInternal(parentKeyPlan.Name, parentKeyPlan.KeyPlanId, parentKeyPlan.Spc, true);
            }

            DownloadedActuatorFiles = new List<ProgrammerFileHeader>();
            DeletedActuatorFiles = new List<ProgrammerFileHeader>();
            ProgrammerHeaderFileHelper headerFileHelper = new ProgrammerHeaderFileHelper(ParentKeyPlanInternal.ActuatorHeaderFilesInternal, parentKeyPlan);
            ValidationResult serializationResult = null;

            foreach (ActuatorFile actuatorFile in actuatorFiles)
            {
                ProgrammerFileHeader deviceHeaderFile;
                ProgrammerFileHeader headerFileToBeDeleted;
                ActuatorFileDownloadResult checkResult = headerFileHelper.CalculateDownload(actuatorFile.Header, out deviceHeaderFile, out headerFileToBeDeleted);
                if (checkResult == ActuatorFileDownloadResult.Invalid)
                {
                    throw new ArgumentException("An actuator file already exists and can not be overwritten.", "actuatorFiles");
                }

                // The first file in the batch seeds the progress state even if it is skipped
                // below, so progress events raised before the first write already name a file.
                if (CurrentlyDownloadingFile == null)
                {
                    this.CurrentlyDownloadingFile = deviceHeaderFile;
                    this.NumberOfDownloadingFile = 1;
                }

                // Files that fail validation are skipped without aborting; only serialization
                // errors end the task.
                if (checkResult == ActuatorFileDownloadResult.ValidationFailed ||
                    checkResult == ActuatorFileDownloadResult.Invalid)
                {
                    continue;
                }

                // The same result variable is passed by ref to every call, so the check after the
                // loop sees the state it holds after the last file.
                byte[] configFileBytes = SymelorFileHandler.Serialize(actuatorFile, ref serializationResult);
                if (configFileBytes == null)
                {
                    continue;
                }

                // Each file queues two or three commands: an optional delete of the older file
                // named by the helper, a delete of the target name, and the write itself. The
                // target is deleted before the write so that a file already stored under that name
                // is replaced.
                if (headerFileToBeDeleted != null)
                {
                    AddCommand(new DeleteFileCommand(headerFileToBeDeleted.FileName));
                    DeletedActuatorFiles.Add(headerFileToBeDeleted);
                }
                AddCommand(new DeleteFileCommand(deviceHeaderFile.FileName));
                AddCommand(new WriteFileCommand(deviceHeaderFile, configFileBytes));
                this.NumberOfFilesToDownload++;
            }

            // The task ends here, before CalculateTotalSteps, so no steps are counted for an
            // aborted download.
            if (serializationResult != null && serializationResult.HasErrors)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "Validation errors were found in the actuator files to download.");
                    // Logging failures are caught so that the abort below still runs.
                    try
                    {
                        if (serializationResult.Issues != null)
                        {
                            foreach (ValidationIssue issue in serializationResult.Issues)
                            {
                                string propertyPath = string.Empty;
                                // Path parts are joined with " / ", for example ["Door", "Lock"]
                                // becomes "Door / Lock". Tags are joined the same way after
                                // conversion to strings.
                                if (issue.PropertyPaths != null && issue.PropertyPaths.Length > 0)
                                {
                                    propertyPath += issue.PropertyPaths[0];
                                    for (int i = 1; i < issue.PropertyPaths.Length; i++)
                                    {
                                        propertyPath += " / ";
                                        propertyPath += issue.PropertyPaths[i];
                                    }
                                }

                                string tags = string.Empty;
                                if (issue.Tags != null && issue.Tags.Length > 0)
                                {
                                    tags += Convert.ToString(issue.Tags[0]);
                                    for (int i = 1; i < issue.Tags.Length; i++)
                                    {
                                        tags += " / ";
                                        tags += Convert.ToString(issue.Tags[i]);
                                    }
                                }
                                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, string.Format(" Validation Error => {0}; PropertyPaths: {1}; Tags: {2}", issue.Message, propertyPath, tags));
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }
                }

                Abort(CommandResult.TaskDownloadValidationError);
                return;
            }
            // Reached only when serialization found no errors, after every command is queued, so
            // the count covers all of them.
            this.CalculateTotalSteps();
        }

        protected override void CommandExecuting(ICommand executingCommand, int totalSteps, int currentStep)
        {
            WriteFileCommand writeFile = executingCommand as WriteFileCommand;
            // A write for a different header marks the start of the next file, so the file number
            // advances once per file and not on the delete commands before it.
            if (writeFile != null && CurrentlyDownloadingFile != writeFile.HeaderFile)
            {
                this.CurrentlyDownloadingFile = writeFile.HeaderFile;
                NumberOfDownloadingFile++;
            }
            // Integer percentage from the task's own step counters; for example, step 3 of 9 gives
            // 33.
            int percentage = (100 * this.CurrentStep) / this.TotalSteps;
            FireFileTransferingEvent(percentage, CurrentlyDownloadingFile, NumberOfFilesToDownload, NumberOfDownloadingFile);
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            // An unsuccessful command returns false, and none of the bookkeeping below is done for
            // it.
            if (result != CommandResult.Successful)
            {
                return false;
            }

            // After the last command, the final event reports 100 percent with the file number set
            // equal to the file count.
            if (NumberOfRemainingCommands == 0)
            {
                FireFileTransferingEvent(100, CurrentlyDownloadingFile, NumberOfFilesToDownload, NumberOfFilesToDownload);
            }

            WriteFileCommand writeFile = executedCommand as WriteFileCommand;
            if (writeFile != null)
            {
                DownloadedActuatorFiles.Add(writeFile.HeaderFile);
            }
            return true;
        }

        protected override void TaskExecuted(CommandResult result)
        {
            if (result != CommandResult.Successful)
            {
                return;
            }
            // The headers go into the key plan the programmer currently holds under that name,
            // which is looked up again here.
            ProgrammerKeyPlanInternal keyPlan = VirtualProgrammer.Instance.GetExistingKeyPlan(ParentKeyPlanInternal.Name);
            bool add;
            
            foreach (ProgrammerFileHeader fileHeader in DownloadedActuatorFiles)
            {
                add = true;
                if (ParentKeyPlanInternal.ActuatorHeaderFilesInternal != null)
                {
                    // A downloaded header already present in the list given to the header helper
                    // is an overwritten file. It is not added again; instead its status is reset
                    // to Valid and its battery level is cleared.
                    foreach (ProgrammerFileHeader existingHeader in ParentKeyPlanInternal.ActuatorHeaderFilesInternal)
                    {
                        if (fileHeader == existingHeader)
                        {
                            add = false;
                            break;
                        }
                    }
                }

                if (add)
                {
                    keyPlan.ActuatorHeaderFilesInternal.Add(fileHeader);
                }
                else
                {
                    fileHeader.FileStatus = FileStatus.Valid;
                    fileHeader.BatteryLevel = null;
                }
            }

            // Older files replaced during the download are taken out of the cached key plan.
            foreach (ProgrammerFileHeader fileHeader in DeletedActuatorFiles)
            {
                keyPlan.RemoveProgrammerFileHeader(fileHeader);
            }
        }
    }
}
