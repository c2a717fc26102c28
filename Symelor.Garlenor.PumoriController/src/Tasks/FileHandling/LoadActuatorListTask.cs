/*
 * Reads the header lists of one key plan's actuator files from the programmer in two rounds and
 * stores them, sorted by kind, in the cached key plan. The constructor queues only a count
 * request. When that returns, CommandExecuted sets the real step total, queues one list request
 * per requested kind, and then gathers each list into HeaderFiles. TaskExecuted replaces the
 * cached lists on success and clears them on failure.
 */
using System;
using System.Collections.Generic;

using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileOverview.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.FileHandling
{
    public sealed class LoadActuatorListTask : Task
    {
        /// <summary>
        /// Gets the <see cref="ProgrammerKeyPlan"/> for which the actuator file headers are loaded.
        /// </summary>
        public ProgrammerKeyPlan ParentKeyPlan { get; private set; }
        /// <summary>
        /// Gets the actuator file headers (configurations, trace backs or feedbacks) of the given key plan.
        /// </summary>
        public List<ProgrammerFileHeader> HeaderFiles { get; private set; }
        /// <summary>
        /// Gets the types of the actuator file headers which should be loaded.
        /// </summary>
        public FileListType HeaderFileTypes { get; private set; }

        public LoadActuatorListTask(ProgrammerKeyPlan parentKeyPlan, FileListType headerFileTypes)
        {
            // The default key plan is cached under an empty name, so the lookup uses that instead
            // of its own name. A key plan that is not loaded is rejected.
            String keyPlanName = parentKeyPlan.IsDefaultKeyPlan ? string.Empty : parentKeyPlan.Name;
            if (VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlanName) == null)
            {
                throw new ArgumentException("The requested key plan does not exist or is yet not loaded.", "parentKeyPlan");
            }
            // The step total is unknown until the element counts arrive with the first command.
            TotalSteps = -1;
            ParentKeyPlan = parentKeyPlan;
            // Feedback lists are dropped from the request when the firmware version does not
            // support feedback files.
            if (headerFileTypes.HasFlag(FileListType.Feedbacks) &&
                !SupportedFeatures.IsFeedbackFileSupported(ServiceManager.Instance.FirmwareVersion))
            {
                headerFileTypes &= ~FileListType.Feedbacks;
            }
            HeaderFileTypes = headerFileTypes;

            AddCommand(new GetNumberOfElementsCommand(ParentKeyPlan.KeyPlanId));
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            var keyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(ParentKeyPlan.Name);
            if (result != CommandResult.Successful)
            {
                return false;
            }

            GetNumberOfElementsCommand getNumberOfElementsCommand;
            // Only the first command, the count request, is handled here; it fixes the total and
            // queues the list requests.
            if (NumberOfExecutedCommands == 1)
            {
                getNumberOfElementsCommand = executedCommand as GetNumberOfElementsCommand;
                // One step for the count request, plus, per requested kind, one for its list
                // request and one per file. For example, configurations and trace-backs with 5 and
                // 2 files give 1 + 6 + 3 = 10.
                TotalSteps = 1;
                if (HeaderFileTypes.HasFlag(FileListType.Configurations))
                {
                    TotalSteps += 1;
                    TotalSteps += getNumberOfElementsCommand.NumberOfActuatorFiles;
                    AddCommand(new GetActuatorListCommand(ParentKeyPlan.KeyPlanId, FileListType.Configurations));
                }
                if (HeaderFileTypes.HasFlag(FileListType.TraceBacks))
                {
                    TotalSteps += 1;
                    TotalSteps += getNumberOfElementsCommand.NumberOfTraceBackFiles;
                    AddCommand(new GetActuatorListCommand(ParentKeyPlan.KeyPlanId, FileListType.TraceBacks));
                }
                if (HeaderFileTypes.HasFlag(FileListType.Feedbacks))
                {
                    TotalSteps += 1;
                    TotalSteps += getNumberOfElementsCommand.NumberOfFeedbackFiles;
                    AddCommand(new GetActuatorListCommand(ParentKeyPlan.KeyPlanId, FileListType.Feedbacks));
                }
                // Created here, after the count succeeds, so it exists before any list result is
                // added.
                HeaderFiles = new List<ProgrammerFileHeader>();
                return true;
            }

            GetActuatorListCommand getFilesCommand = executedCommand as GetActuatorListCommand;
            if (getFilesCommand != null)
            {
                HeaderFiles.AddRange(getFilesCommand.ActuatorSummaryFiles);
                // Every header gathered so far is stamped with the key plan name, including those
                // from earlier lists.
                foreach (ProgrammerFileHeader fileHeader in HeaderFiles)
                {
                    fileHeader.KeyPlanName = ParentKeyPlan.Name;
                }
                return true;
            }
            // Any other command type is reported as not handled.
            return false;
        }

        protected override void TaskExecuted(CommandResult result)
        {
            base.TaskExecuted(result);

            // Uses the same empty-name lookup for the default key plan as the constructor; if the
            // key plan has left the cache, nothing is stored.
            ProgrammerKeyPlanInternal keyPlanInternal = VirtualProgrammer.Instance.GetExistingKeyPlan(ParentKeyPlan.IsDefaultKeyPlan ? string.Empty : ParentKeyPlan.Name);
            if (keyPlanInternal == null)
            {
                return;
            }

            // On failure the configuration and trace-back lists are set to null, and the feedback
            // list is not touched here.
            if (result != CommandResult.Successful)
            {
                keyPlanInternal.ActuatorHeaderFilesInternal = null;
                keyPlanInternal.TraceBackHeaderFilesInternal = null;
                return;
            }
            // All three lists are rebuilt from scratch, so a kind that was not requested ends up
            // empty. Headers of any other kind are dropped.
            keyPlanInternal.ActuatorHeaderFilesInternal = new List<ProgrammerFileHeader>();
            keyPlanInternal.TraceBackHeaderFilesInternal = new List<ProgrammerFileHeader>();
            keyPlanInternal.FeedbackHeaderFilesInternal = new List<ProgrammerFileHeader>();
            foreach (ProgrammerFileHeader header in HeaderFiles)
            {
                switch (header.FileKind)
                {
                    case ProgrammerFileKind.ActuatorConfiguration:
                        keyPlanInternal.ActuatorHeaderFilesInternal.Add(header);
                        break;
                    case ProgrammerFileKind.ActuatorTraceBack:
                        keyPlanInternal.TraceBackHeaderFilesInternal.Add(header);
                        break;
                    case ProgrammerFileKind.ActuatorFeedback:
                        keyPlanInternal.FeedbackHeaderFilesInternal.Add(header);
                        break;
                }
            }
        }
    }
}
