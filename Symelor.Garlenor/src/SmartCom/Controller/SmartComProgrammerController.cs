using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.Service.Programmer;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Controller
{
    /// <summary>
    /// The programmer API of the PD1364. Each call queues a TaskExecution on the TaskRunner, which
    /// connects, runs the jobs TaskConverter builds from the context and reports through the
    /// executed handler, with this controller as sender. The runner uses the USB connection
    /// unless its Configuration is changed.
    /// </summary>
    public class SmartComProgrammerController : ICommonProgrammerFunctions, ICancel, ILoadProgrammerClock, ISaveProgrammerClock, ILoadProgrammerSettings, ISaveProgrammerSettings, ILoadProgrammerInfo, IFormatMemory, ILoadKeyPlans, ICreateKeyPlan, IDeleteKeyPlan, ILoadKeyPlanContent, IDownloadFiles, IUploadFiles, IDeleteFiles, IExportFile, IImportFile
    {
        /// <summary>
        /// Lazily created singleton. Every caller shares this instance, and with it one TaskRunner
        /// and its connection.
        /// </summary>
        private static SmartComProgrammerController _Instance = null;
        private static readonly object _InstanceLock = new object();

        private readonly TaskRunner _TaskRunner;

        private SmartComProgrammerController()
        {
            // Always starts on USB. Any other transport has to be set afterwards through
            // TaskRunner's Configuration.
            _TaskRunner = new TaskRunner(new ConfigUsb());
        }

        public static SmartComProgrammerController Instance
        {
            get
            {
                // Taking the lock on every read means two threads reaching the first read together
                // cannot build two controllers with two runners.
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new SmartComProgrammerController();
                    }
                    return _Instance;
                }
            }
        }

        /// <summary>
        /// The runner that connects to the PD and runs the tasks.
        /// </summary>
        public TaskRunner TaskRunner
        {
            // This is the shared runner, so a Configuration change made through it applies to
            // every later call from every caller.
            get { return _TaskRunner; }
        }

        /// <summary>
        /// Cancels the running task, whichever caller started it.
        /// </summary>
        public void Cancel(ContextBase context)
        {
            // The context is ignored. The runner cancels whatever task it is running, even one
            // another caller queued.
            _TaskRunner.Cancel();
        }

        public void LoadProgrammerClock(ContextBase context, EventHandler<ProgrammerClockLoadedEventArgs> executedHandler)
        {
            // Null is passed where the other calls pass the executing handler, so this call
            // reports completion only and never progress.
            TaskExecution<ContextBase, ProgrammerClockLoadedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => LoadProgrammerClock(c, executed), context, executedHandler, null, false);
        }

        public void SaveProgrammerClock(SaveClockContext context, EventHandler<ProgrammerClockSavedEventArgs> executedHandler)
        {
            TaskExecution<SaveClockContext, ProgrammerClockSavedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => SaveProgrammerClock(c, executed), context, executedHandler, null, false);
        }

        public void LoadProgrammerSettings(ContextBase context, EventHandler<ProgrammerSettingsLoadedEventArgs> executedHandler)
        {
            TaskExecution<ContextBase, ProgrammerSettingsLoadedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => LoadProgrammerSettings(c, executed), context, executedHandler, null, false);
        }

        public void SaveProgrammerSettings(SaveProgrammerSettingsContext context, EventHandler<ProgrammerSettingsSavedEventArgs> executedHandler)
        {
            TaskExecution<SaveProgrammerSettingsContext, ProgrammerSettingsSavedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => SaveProgrammerSettings(c, executed), context, executedHandler, null, false);
        }

        public void LoadProgrammerInfo(ContextBase context, EventHandler<ProgrammerInfoLoadedEventArgs> executedHandler)
        {
            TaskExecution<ContextBase, ProgrammerInfoLoadedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => LoadProgrammerInfo(c, executed), context, executedHandler, null, false);
        }

        public void FormatMemory(ContextBase context, EventHandler<MemoryFormattedEventArgs> executedHandler)
        {
            TaskExecution<ContextBase, MemoryFormattedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => FormatMemory(c, executed), context, executedHandler, null, false);
        }

        public void LoadKeyPlans(ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler)
        {
            // The two-argument overloads forward null as executingHandler, so they report
            // completion only.
            LoadKeyPlans(context, executedHandler, null);
        }

        public void LoadKeyPlans(ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            // executingHandler may be null here, as the two-argument overload passes it.
            TaskExecution<ContextBase, KeyPlansLoadedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, LoadKeyPlans, context, executedHandler, executingHandler, false);
        }

        public void CreateKeyPlan(CreateKeyPlanContext context, EventHandler<KeyPlanCreatedEventArgs> executedHandler)
        {
            TaskExecution<CreateKeyPlanContext, KeyPlanCreatedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => CreateKeyPlan(c, executed), context, executedHandler, null, false);
        }

        public void DeleteKeyPlan(DeleteKeyPlanContext context, EventHandler<KeyPlanDeletedEventArgs> executedHandler)
        {
            TaskExecution<DeleteKeyPlanContext, KeyPlanDeletedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, (c, executed, executing) => DeleteKeyPlan(c, executed), context, executedHandler, null, false);
        }

        public void LoadKeyPlanContent(LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler)
        {
            LoadKeyPlanContent(context, executedHandler, null);
        }

        public void LoadKeyPlanContent(LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            TaskExecution<LoadKeyPlanContentContext, KeyPlanContentLoadedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, LoadKeyPlanContent, context, executedHandler, executingHandler, false);
        }

        public void DownloadFiles(DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler)
        {
            DownloadFiles(context, executedHandler, null);
        }

        public void DownloadFiles(DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler)
        {
            // File transfers report progress as FileTransferingEventArgs, unlike the other tasks,
            // which use ExecutingEventArgs. A progress handler for one does not fit the other.
            TaskExecution<DownloadFilesContext, FilesDownloadedEventArgs, FileTransferingEventArgs>.RunAsync(_TaskRunner, DownloadFiles, context, executedHandler, executingHandler, false);
        }

        public void UploadFiles(UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler)
        {
            UploadFiles(context, executedHandler, null);
        }

        public void UploadFiles(UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler)
        {
            // Progress arrives as FileTransferingEventArgs, as for downloads.
            TaskExecution<UploadFilesContext, FilesUploadedEventArgs, FileTransferingEventArgs>.RunAsync(_TaskRunner, UploadFiles, context, executedHandler, executingHandler, false);
        }

        public void DeleteFiles(DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler)
        {
            DeleteFiles(context, executedHandler, null);
        }

        public void DeleteFiles(DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            // Deleting reports plain ExecutingEventArgs, not the transfer arguments that download
            // and upload use.
            TaskExecution<DeleteFilesContext, FilesDeletedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, DeleteFiles, context, executedHandler, executingHandler, false);
        }

        public void ExportFile(ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler)
        {
            ExportFile(context, executedHandler, null);
        }

        public void ExportFile(ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            TaskExecution<ExportFileContext, FileExportedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, ExportFile, context, executedHandler, executingHandler, false);
        }

        public void ImportFile(ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler)
        {
            ImportFile(context, executedHandler, null);
        }

        public void ImportFile(ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            TaskExecution<ImportFileContext, FileImportedEventArgs, ExecutingEventArgs>.RunAsync(_TaskRunner, ImportFile, context, executedHandler, executingHandler, false);
        }
    }
}
