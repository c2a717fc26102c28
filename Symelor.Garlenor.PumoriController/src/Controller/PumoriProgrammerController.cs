/*
 * Exposes the Pumori programmer and its remote actuator as one event-driven API. Each operation
 * other than Cancel builds a Job of one or more tasks and gives it to a JobExecuter, along with
 * the caller's completion handler and an OnExecuted delegate. That delegate turns the job's
 * CommandResult into the operation's event args through a per-operation result converter. Usually
 * only on success, it then copies data out of the first executed task of the expected type. The
 * controller is a lazily created singleton that also re-raises PIN status changes from
 * SecurityService as its own PinStateChanged event. Several operations take a context they never
 * read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.Service.Programmer;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks;
using Symelor.Garlenor.PumoriController.Tasks.FileHandling;
using Symelor.Garlenor.PumoriController.Services.Security;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.PumoriController.Services.FileOverview.Commands;
using Converter = Symelor.Garlenor.PumoriController.ResultCodes.Converter;
using Parameter = Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.PumoriController.Controller
{
    /// <summary>
    /// Operations in this class follow one shape, which a new operation can copy: log the start,
    /// build the Job, set the handlers, convert the result, extract task data on success, log the
    /// result, and return the event args.
    /// </summary>
    public class PumoriProgrammerController : ICommonProgrammerFunctions, ICancel, ILoadProgrammerClock, ISaveProgrammerClock, ILoadProgrammerSettings,
        ISaveProgrammerSettings, ILoadProgrammerInfo, IFormatMemory, ILoadKeyPlans, ICreateKeyPlan, IDeleteKeyPlan,IDeleteAllKeyPlans,
        ILoadKeyPlanContent, IDownloadFiles, IUploadFiles, IDeleteFiles, IExportFile, IImportFile, IPumoriProgrammerFunctions,
        IPinProtection, ILoadActuatorInfo, ISaveActuatorClock, ILoadZigBeeInfo, IJoinZigBeeNetwork, ILeaveZigBeeNetwork, IUpdateActuatorFirmware
    {
        /// <summary>
        /// Backing field for the singleton; it stays null until Instance is read for the first
        /// time.
        /// </summary>
        private static PumoriProgrammerController _Instance;
        /// <summary>
        /// Returns the single controller, creating it on the first read and returning that same
        /// object on every later read. Each read is logged when logging is on.
        /// </summary>
        public static PumoriProgrammerController Instance
        {
            get
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod());
                }

                // The first read creates the instance, and with it the constructor's subscription
                // to SecurityService; later reads skip this branch.
                if (_Instance == null)
                {
                    _Instance = new PumoriProgrammerController();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so the only way to obtain a controller is through Instance. The subscription
        /// made here lets PIN status changes reported by SecurityService reach callers of this
        /// controller through PinStateChanged.
        /// </summary>
        private PumoriProgrammerController()
        {
            SecurityService.Instance.PinStateChanged += OnPinStateChanged;
        }
        /// <summary>
        /// Translates the security service's PinStatus into the DTO PinState and raises
        /// PinStateChanged with the original sender passed through unchanged. Example:
        /// PinStatus.PinEnterCanceled becomes PinState.PinEnterCanceled, while a status that is
        /// neither PinEnterOk nor PinEnterCanceled becomes PinUndefined.
        /// </summary>
        private void OnPinStateChanged(object sender, EventArguments.PinStatusEventArgs args)
        {
            // When nobody has subscribed, no event args are built and nothing is raised, so an
            // unobserved change costs only this check.
            if (PinStateChanged != null)
            {
                PinStateChangedEventArgs eventArgs = new PinStateChangedEventArgs();
                // The two enums live in different namespaces, so the mapping is done value by
                // value instead of by casting.
                switch (args.PinStatus)
                {
                    case EventArguments.PinStatus.PinEnterOk:
                        eventArgs.PinState = Symelor.Garlenor.DTO.Programmer.Parameter.PinState.PinEnterOk;
                        break;
                    case EventArguments.PinStatus.PinEnterCanceled:
                        eventArgs.PinState = Symelor.Garlenor.DTO.Programmer.Parameter.PinState.PinEnterCanceled;
                        break;
                    // Any PinStatus other than the two handled above maps to PinUndefined, so
                    // listeners never receive a value the DTO enum cannot express.
                    default:
                        eventArgs.PinState = Symelor.Garlenor.DTO.Programmer.Parameter.PinState.PinUndefined;
                        break;
                }
                // The handlers run synchronously on the thread that invoked OnPinStateChanged,
                // before this method returns.
                PinStateChanged(sender, eventArgs);
            }
        }


        /// <summary>
        /// Forwards the cancel request to the shared CommunicationManager. The context argument is
        /// not read, so the request is not tied to a particular call made through this controller.
        /// A canceled job can finish with CommandResult.CommunicationCanceledByUser, which
        /// LoadKeyPlanContent handles separately.
        /// </summary>
        public void Cancel(DTO.ContextBase context)
        {
            CommunicationManager.Instance.Cancel();
        }


        /// <summary>
        /// Reads the programmer's clock with a single GetProgrammerClockTask. CurrentUtcDateTime is
        /// filled only when the job reports Successful and the task is found among the executed
        /// tasks. Otherwise the event args carry only what the converter set.
        /// </summary>
        public void LoadProgrammerClock(DTO.ContextBase context, EventHandler<ProgrammerClockLoadedEventArgs> executedHandler)
        {
            // The IsOn check keeps the log message from being built when logging is off; every
            // operation below repeats this guard.
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerClock => Start");
            }
            // The object initializer sets the handlers, the job and the conversion delegate before
            // Start is called on the finished object, so Start sees all of them.
            new JobExecuter<ProgrammerClockLoadedEventArgs>()
            {
                // This operation sets only the completion handler; no progress handler is given to
                // the executer.
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.GetProgrammerClockTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    // The converter runs before the result is checked, so a failed or canceled job
                    // still produces event args that carry that result.
                    ProgrammerClockLoadedEventArgs eventArgs = Converter.LoadProgrammerClockResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        // The task is looked up in the executed job, because the instance created
                        // for the Job was not kept in a variable. A null here leaves the clock
                        // unset.
                        Tasks.Programmer.GetProgrammerClockTask getProgrammerClockTask = Task.GetFirstExecutedTask<Tasks.Programmer.GetProgrammerClockTask>(args.ExecutedJob);
                        if (getProgrammerClockTask != null)
                        {
                            // The explicit cast turns the task's UtcClock into the DateTime that
                            // the event args expect.
                            eventArgs.CurrentUtcDateTime = (DateTime)getProgrammerClockTask.UtcClock;
                        }
                    }

                    // This is logged after the event args are complete, with the raw CommandResult
                    // rather than the converted result.
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerClock => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Writes the caller's UTC time to the programmer. The second task argument is passed as
        /// false; its meaning lies in SetProgrammerClockTask. The delegate only converts the
        /// result, so the handler learns whether the save worked but receives no data. Unlike the
        /// load operations, this one logs only its start.
        /// </summary>
        public void SaveProgrammerClock(Symelor.Garlenor.DTO.Programmer.Parameter.SaveClockContext context, EventHandler<ProgrammerClockSavedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API SaveProgrammerClock => Start");
            }
            new JobExecuter<ProgrammerClockSavedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.SetProgrammerClockTask(context.UtcDateTime, false)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.SaveProgrammerClockResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Same flow as LoadProgrammerClock: on Successful, Settings is taken from the first
        /// executed GetProgrammerSettingsTask. In any other case only the converted result is
        /// returned.
        /// </summary>
        public void LoadProgrammerSettings(DTO.ContextBase context, EventHandler<ProgrammerSettingsLoadedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerSettings => Start");
            }
            new JobExecuter<ProgrammerSettingsLoadedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.GetProgrammerSettingsTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ProgrammerSettingsLoadedEventArgs eventArgs = Converter.LoadProgrammerSettingsResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        // A null task leaves Settings as the converter set it, even though the
                        // result was Successful.
                        Tasks.Programmer.GetProgrammerSettingsTask getProgrammerSettingsTask = Task.GetFirstExecutedTask<Tasks.Programmer.GetProgrammerSettingsTask>(args.ExecutedJob);
                        if (getProgrammerSettingsTask != null)
                        {
                            eventArgs.Settings = getProgrammerSettingsTask.ProgrammerSettings;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerSettings => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Sends context.Settings in one SetProgrammerSettingsTask. Nothing comes back beyond the
        /// converted result.
        /// </summary>
        public void SaveProgrammerSettings(Symelor.Garlenor.DTO.Programmer.Parameter.SaveProgrammerSettingsContext context, EventHandler<ProgrammerSettingsSavedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API SaveProgrammerSettings => Start");
            }
            new JobExecuter<ProgrammerSettingsSavedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.SetProgrammerSettingsTask(context.Settings)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.SaveProgrammerSettingsResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Loads the programmer's info. Info is filled only when the job succeeds and a
        /// GetProgrammerInfoTask is found among the executed tasks.
        /// </summary>
        public void LoadProgrammerInfo(DTO.ContextBase context, EventHandler<ProgrammerInfoLoadedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerInfo => Start");
            }
            new JobExecuter<ProgrammerInfoLoadedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.GetProgrammerInfoTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ProgrammerInfoLoadedEventArgs eventArgs = Converter.LoadProgrammerInfoResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.Programmer.GetProgrammerInfoTask getProgrammerInfoTask = Task.GetFirstExecutedTask<Tasks.Programmer.GetProgrammerInfoTask>(args.ExecutedJob);
                        if (getProgrammerInfoTask != null)
                        {
                            eventArgs.Info = getProgrammerInfoTask.ProgrammerInfo;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadProgrammerInfo => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Formats the programmer's memory through FormatDriveTask and reports only the converted
        /// result. The context is not read.
        /// </summary>
        public void FormatMemory(DTO.ContextBase context, EventHandler<MemoryFormattedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API FormatMemory => Start");
            }
            new JobExecuter<MemoryFormattedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.FileHandling.FormatDriveTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.FormatMemoryResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler. It forwards null, so the executer gets no
        /// ExecutingEventHandler.
        /// </summary>
        public void LoadKeyPlans(DTO.ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler)
        {
            LoadKeyPlans(context, executedHandler, null);
        }

        /// <summary>
        /// Lists the key plans stored on the programmer. On success, each entry of the task's list
        /// is copied field by field into a new ProgrammerKeyPlan, and SourceProgrammer is set to
        /// PumoriProgrammer. The optional executingHandler is passed to the executer as its
        /// ExecutingEventHandler.
        /// </summary>
        public void LoadKeyPlans(DTO.ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadKeyPlans => Start");
            }
            new JobExecuter<KeyPlansLoadedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new LoadKeyPlanListTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    KeyPlansLoadedEventArgs eventArgs = Converter.LoadKeyPlansResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        // GeneralResult is set to Successful explicitly, on top of whatever the
                        // converter produced, so callers that check GeneralResult see success
                        // whenever the CommandResult was Successful.
                        eventArgs.GeneralResult = ExecutionResult.Successful;
                        Tasks.FileHandling.LoadKeyPlanListTask loadKeyPlanListTask =
                            Tasks.Task.GetFirstExecutedTask<Tasks.FileHandling.LoadKeyPlanListTask>(args.ExecutedJob);
                        if (loadKeyPlanListTask != null) {
                            // If the task produced no list, KeyPlans stays as the converter set
                            // it. An empty task list gives an empty new list. Example: a task list
                            // of three plans gives three ProgrammerKeyPlan objects in the same
                            // order.
                            if (loadKeyPlanListTask.KeyPlans != null)
                            {
                                // A fresh list is built on each successful call, so callers never
                                // receive the task's own list object.
                                eventArgs.KeyPlans = new List<ProgrammerKeyPlan>();
                                foreach (var keyPlanItem in loadKeyPlanListTask.KeyPlans)
                                {
                                    eventArgs.KeyPlans.Add(new ProgrammerKeyPlan()
                                    {
                                        IsDefaultKeyPlan = keyPlanItem.IsDefaultKeyPlan,
                                        Name = keyPlanItem.Name,
                                        KeyPlanId = keyPlanItem.KeyPlanId,
                                        SourceProgrammer = ProgrammerModel.PumoriProgrammer,
                                        Spc = keyPlanItem.Spc,
                                        Status = keyPlanItem.Status
                                    });
                                }
                            }
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadKeyPlans => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void LoadKeyPlanContent(Symelor.Garlenor.DTO.Programmer.Parameter.LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler)
        {
            LoadKeyPlanContent(context, executedHandler, null);
        }

        /// <summary>
        /// Loads the file headers of one key plan. The requested ProgrammerFileKind flags are
        /// translated into FileListType flags, and a single LoadActuatorListTask is queued. On
        /// success, its headers are gathered and the plan is marked LoadedComplete. On user cancel,
        /// the plan from the context comes back with status Undefined.
        /// </summary>
        public void LoadKeyPlanContent(Symelor.Garlenor.DTO.Programmer.Parameter.LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadKeyPlanContent => Start");
            }
            Job job = new Job();

            // Starts empty and gains one FileListType flag for each requested kind. Example:
            // FileKind = Configuration | Feedback gives Configurations | Feedbacks. A FileKind
            // with none of the three flags leaves None, which is still passed to the task.
            FileListType fileType = FileListType.None;
            if (context.FileKind.HasFlag(ProgrammerFileKind.Configuration))
            {
                // Plain assignment is enough here because fileType is still None at this point;
                // the later kinds are OR-ed in so they add to it.
                fileType = FileListType.Configurations;
            }
            if (context.FileKind.HasFlag(ProgrammerFileKind.TraceBack))
            {
                fileType = fileType | FileListType.TraceBacks;
            }
            if (context.FileKind.HasFlag(ProgrammerFileKind.Feedback))
            {
                fileType = fileType | FileListType.Feedbacks;
            }
            // The list task receives the key plan taken from the context together with the
            // combined flags.
            job.AddTask(new LoadActuatorListTask(context.KeyPlan, fileType));

            new JobExecuter<KeyPlanContentLoadedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = job,
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    KeyPlanContentLoadedEventArgs eventArgs = Converter.LoadKeyPlanContentResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        // The header list is created as soon as the result is Successful, before
                        // any task is read, so a successful result carries a non-null list, even
                        // if it is empty.
                        eventArgs.LoadedFileHeaders = new List<ProgrammerFileHeader>();
                        IList<LoadActuatorListTask> loadActuatorListTasks =
                            Tasks.Task.GetExecutedTasks<LoadActuatorListTask>(args.ExecutedJob);
                        if (loadActuatorListTasks != null)
                        {
                            foreach (var task in loadActuatorListTasks)
                            {
                                // ParentKeyPlan is reassigned for every task, so with several
                                // tasks the last one would win. This job queues one task, so there
                                // is one assignment. Headers from all tasks are appended in order.
                                eventArgs.ParentKeyPlan = Misc.ProgrammerKeyPlanInternal.GetProgrammerKeyPlan(task.ParentKeyPlan);
                                eventArgs.LoadedFileHeaders.AddRange(task.HeaderFiles);
                            }

                            // The status is set on the plan converted from the task, not on
                            // context.KeyPlan, so a caller holding the context's plan sees no
                            // change from this line.
                            eventArgs.ParentKeyPlan.Status = ProgrammerKeyPlanStatus.LoadedComplete;
                        }
                    }
                    else if (args.Result == CommandResult.CommunicationCanceledByUser)
                    {
                        // On CommunicationCanceledByUser, the caller still receives the requested
                        // key plan, with its status set to Undefined rather than LoadedComplete.
                        // For any other unsuccessful result, neither ParentKeyPlan nor the header
                        // list is set here.
                        eventArgs.ParentKeyPlan = Misc.ProgrammerKeyPlanInternal.GetProgrammerKeyPlan(context.KeyPlan);
                        eventArgs.ParentKeyPlan.Status = ProgrammerKeyPlanStatus.Undefined;
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadKeyPlanContent => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Creates a key plan with the given name on the programmer. A null Spc is sent as 0: Spc =
        /// 1234 passes 1234, Spc = null passes 0. On success, CreatedKeyPlan is the KeyPlan
        /// reported by the task.
        /// </summary>
        public void CreateKeyPlan(Parameter.CreateKeyPlanContext context, EventHandler<KeyPlanCreatedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API CreateKeyPlan => Start");
            }
            Job job = new Job(new CreateKeyPlanTask(context.KeyPlanName, (context.Spc == null ? 0 : context.Spc.Value)));

            new JobExecuter<KeyPlanCreatedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = job,
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    KeyPlanCreatedEventArgs eventArgs = Converter.CreateKeyPlanResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        CreateKeyPlanTask createKeyPlanTask =
                            Tasks.Task.GetFirstExecutedTask<CreateKeyPlanTask>(args.ExecutedJob);
                        if (createKeyPlanTask != null)
                        {
                            eventArgs.CreatedKeyPlan = createKeyPlanTask.KeyPlan;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API CreateKeyPlan => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Deletes the key plan given in the context and reports only the converted result. No
        /// updated plan list is returned.
        /// </summary>
        public void DeleteKeyPlan(Parameter.DeleteKeyPlanContext context, EventHandler<KeyPlanDeletedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DeleteKeyPlan => Start");
            }
            new JobExecuter<KeyPlanDeletedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new DeleteKeyPlanTask(context.KeyPlan)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.DeleteKeyPlanResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Deletes every key plan. The task reports the plans that remain afterwards.
        /// </summary>
        public void DeleteAllKeyPlans(ContextBase context, EventHandler<AllKeyPlansDeletedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DeleteAllKeyPlans => Start");
            }
            new JobExecuter<AllKeyPlansDeletedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new DeleteAllKeyPlansTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    AllKeyPlansDeletedEventArgs eventArgs = Converter.DeleteAllKeyPlansResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        DeleteAllKeyPlansTask deleteAllKeyPlansTask =
                            Tasks.Task.GetFirstExecutedTask<DeleteAllKeyPlansTask>(args.ExecutedJob);
                        if (deleteAllKeyPlansTask != null)
                        {
                            if (deleteAllKeyPlansTask.KeyPlans != null)
                            {
                                // Exactly one remaining plan is treated as the default and
                                // returned through ProgrammerKeyPlanInternal. With zero or several
                                // remaining, DefaultKeyPlan stays as the converter set it.
                                if (deleteAllKeyPlansTask.KeyPlans.Count == 1) // Only default KeyPlan left
                                {
                                    eventArgs.DefaultKeyPlan = ProgrammerKeyPlanInternal.GetProgrammerKeyPlan(deleteAllKeyPlansTask.KeyPlans[0]);
                                }
                            }
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DeleteAllKeyPlans => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void DeleteFiles(Parameter.DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler)
        {
            DeleteFiles(context, executedHandler, null);
        }

        /// <summary>
        /// Deletes the given files from their parent key plan. On success, the event args carry the
        /// parent plan converted from the task and the DeletedActuatorFiles the task reports, not
        /// the list passed in through the context.
        /// </summary>
        public void DeleteFiles(Parameter.DeleteFilesContext context, EventHandler<FilesDeletedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DeleteFiles => Start");
            }
            new JobExecuter<FilesDeletedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.DeleteFileTask(context.ProgrammerFiles, context.ParentProgrammerKeyPlan)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    FilesDeletedEventArgs eventArgs = Converter.DeleteFilesResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.Programmer.DeleteFileTask deleteFileTask = Tasks.Task.GetFirstExecutedTask<Tasks.Programmer.DeleteFileTask>(args.ExecutedJob);
                        if (deleteFileTask != null)
                        {
                            eventArgs.ParentProgrammerKeyPlan = Misc.ProgrammerKeyPlanInternal.GetProgrammerKeyPlan(deleteFileTask.ParentKeyPlan);
                            eventArgs.DeletedProgrammerFiles = deleteFileTask.DeletedActuatorFiles;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DeleteFiles => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null, so no FileTransferingEventHandler
        /// is set.
        /// </summary>
        public void DownloadFiles(Parameter.DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler)
        {
            DownloadFiles(context, executedHandler, null);
        }
        /// <summary>
        /// Downloads files to the programmer into the key plan named by the first file's header. If
        /// VirtualProgrammer already knows that plan, an UpdateKeyPlanTask is queued. Otherwise a
        /// new internal plan is made and a CreateKeyPlanTask is queued. The DownloadFileTask is
        /// added after either one, so within the job the key plan step comes first.
        /// </summary>
        public void DownloadFiles(Parameter.DownloadFilesContext context, EventHandler<FilesDownloadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DownloadFiles => Start");
            }

            // Get existing or new Keyplan
            Misc.ProgrammerKeyPlanInternal existingKeyPlan = null;
            string keyPlanName = null;
            // Only the first file's header picks the key plan, and every file in the list is
            // passed to the same plan. With an empty file list, keyPlanName stays null and no
            // lookup is made, so the create branch runs with a null name.
            if (context.ProgrammerFiles.Count > 0)
            {
                keyPlanName = context.ProgrammerFiles[0].Header.KeyPlanName;
                existingKeyPlan = VirtualProgrammer.Instance.GetExistingKeyPlan(keyPlanName);
            }
            Job job = new Job();
            if (existingKeyPlan == null)
            {
                // GetNewKeyPlan receives the programmer's current plan list. The new plan's header
                // list is initialized here because it starts with no headers.
                existingKeyPlan = ProgrammerKeyPlanInternal.GetNewKeyPlan(keyPlanName, VirtualProgrammer.Instance.KeyPlansInternal);
                existingKeyPlan.ActuatorHeaderFilesInternal = new List<ProgrammerFileHeader>();
                // Both key plan tasks receive the same name and context.Spc; only the task type
                // differs between a new plan and an existing one.
                job.AddTask(new Tasks.FileHandling.CreateKeyPlanTask(keyPlanName, context.Spc));
            }
            else
            {
                job.AddTask(new Tasks.FileHandling.UpdateKeyPlanTask(keyPlanName, context.Spc));
            }

            // The download task gets the plan object chosen above, whether it existed already or
            // was just created.
            job.AddTask(new Tasks.FileHandling.DownloadFileTask(context.ProgrammerFiles, existingKeyPlan));
            new JobExecuter<FilesDownloadedEventArgs>()
            {
                // Progress is reported through FileTransferingEventHandler rather than
                // ExecutingEventHandler, so a caller's handler receives FileTransferingEventArgs.
                FileTransferingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = job,
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    FilesDownloadedEventArgs eventArgs = Converter.DownloadFilesResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.FileHandling.DownloadFileTask downloadFileTask = Tasks.Task.GetFirstExecutedTask<Tasks.FileHandling.DownloadFileTask>(args.ExecutedJob);
                        if (downloadFileTask != null)
                        {
                            // Reports the files the task actually downloaded, as listed by the
                            // task rather than the context.
                            eventArgs.DownloadedProgrammerFiles = downloadFileTask.DownloadedActuatorFiles;
                            eventArgs.ParentProgrammerKeyPlan = Misc.ProgrammerKeyPlanInternal.GetProgrammerKeyPlan(downloadFileTask.ParentKeyPlan);
                            // Only a plan that the conversion actually produced is marked
                            // LoadedComplete; a null result is passed on as null.
                            if (eventArgs.ParentProgrammerKeyPlan != null)
                            {
                                eventArgs.ParentProgrammerKeyPlan.Status = ProgrammerKeyPlanStatus.LoadedComplete;
                            }
                        }
                    }
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API DownloadFiles => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void UploadFiles(Parameter.UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler)
        {
            UploadFiles(context, executedHandler, null);
        }

        /// <summary>
        /// Transfers context.ProgrammerFiles with a single UploadFileTask, with optional progress
        /// through FileTransferingEventHandler. On success, UploadedFiles is the list the task
        /// reports.
        /// </summary>
        public void UploadFiles(Parameter.UploadFilesContext context, EventHandler<FilesUploadedEventArgs> executedHandler, EventHandler<FileTransferingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API UploadFiles => Start");
            }
            new JobExecuter<FilesUploadedEventArgs>()
            {
                FileTransferingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Programmer.UploadFileTask(context.ProgrammerFiles)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    FilesUploadedEventArgs eventArgs = Converter.UploadFilesResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.Programmer.UploadFileTask uploadFileTask = Tasks.Task.GetFirstExecutedTask<Tasks.Programmer.UploadFileTask>(args.ExecutedJob);
                        if (uploadFileTask != null)
                        {
                            eventArgs.UploadedFiles = uploadFileTask.UploadedFiles;
                        }
                    }
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API UploadFiles => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void ExportFile(Parameter.ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler)
        {
            ExportFile(context, executedHandler, null);
        }

        /// <summary>
        /// Runs a RemoteExportTask with one file and its key plan. On success, the returned header
        /// is the task's FileToExport object.
        /// </summary>
        public void ExportFile(Parameter.ExportFileContext context, EventHandler<FileExportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API ExportFile => Start");
            }
            new JobExecuter<FileExportedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.RemoteExportTask(context.ProgrammerFile, context.KeyPlan)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    FileExportedEventArgs eventArgs = Converter.ExportFileResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.RemoteActuator.RemoteExportTask remoteExportTask = Tasks.Task.GetFirstExecutedTask<Tasks.RemoteActuator.RemoteExportTask>(args.ExecutedJob);
                        if (remoteExportTask != null)
                        {
                            eventArgs.FileHeader = remoteExportTask.FileToExport;
                            // The status is written to the same header object the task holds, so
                            // anything else referring to that object sees FileStatus changed to
                            // Imported as well.
                            eventArgs.FileHeader.FileStatus = DTO.Actuator.FileStatus.Imported;
                        }
                    }
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API ExportFile => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void ImportFile(Parameter.ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler)
        {
            ImportFile(context, executedHandler, null);
        }
        /// <summary>
        /// Runs a RemoteImportTask for the requested file kind. On success, FileHeader is the
        /// header the task produced. The extra pair of braces around the null check only forms a
        /// block and changes nothing.
        /// </summary>
        public void ImportFile(Parameter.ImportFileContext context, EventHandler<FileImportedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API ImportFile => Start");
            }
            new JobExecuter<FileImportedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.RemoteImportTask(context.FileKind)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    FileImportedEventArgs eventArgs = Converter.ImportFileResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.RemoteActuator.RemoteImportTask remoteImportTask = Tasks.Task.GetFirstExecutedTask<Tasks.RemoteActuator.RemoteImportTask>(args.ExecutedJob);
                        {
                            if (remoteImportTask != null)
                            {
                                eventArgs.FileHeader = remoteImportTask.FileHeader;
                            }
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API ImportFile => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Reads the actuator's info through GetActuatorInfoTask. Info is copied only on success
        /// and only if the task is found.
        /// </summary>
        public void LoadActuatorInfo(ContextBase context, EventHandler<ActuatorInfoLoadedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadActuatorInfo => Start");
            }
            new JobExecuter<ActuatorInfoLoadedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.GetActuatorInfoTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ActuatorInfoLoadedEventArgs eventArgs = Converter.LoadActuatorInfoResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.RemoteActuator.GetActuatorInfoTask getActuatorInfoTask = Task.GetFirstExecutedTask<Tasks.RemoteActuator.GetActuatorInfoTask>(args.ExecutedJob);
                        if (getActuatorInfoTask != null)
                        {
                            eventArgs.Info = getActuatorInfoTask.ActuatorInfo;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadActuatorInfo => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Sets the actuator's clock. The task takes no time value from the caller, and the context
        /// is not read. On success, HasDaylightSavingTimeAdjusted passes on the task's flag.
        /// </summary>
        public void SaveActuatorClock(ContextBase context, EventHandler<ActuatorClockSavedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API SaveActuatorClock => Start");
            }
            new JobExecuter<ActuatorClockSavedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.SetActuatorClockTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ActuatorClockSavedEventArgs eventArgs = Converter.SaveActuatorClockResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.RemoteActuator.SetActuatorClockTask setActuatorClockTask = Task.GetFirstExecutedTask<Tasks.RemoteActuator.SetActuatorClockTask>(args.ExecutedJob);
                        if (setActuatorClockTask != null)
                        {
                            eventArgs.HasDaylightSavingTimeAdjusted = setActuatorClockTask.HasDaylightSavingTimeAdjusted;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API SaveActuatorClock => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Reads the ZigBee info through GetZigBeeInfoTask. Info is copied only on success and only
        /// if the task is found.
        /// </summary>
        public void LoadZigBeeInfo(ContextBase context, EventHandler<ZigBeeInfoLoadedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadZigBeeInfo => Start");
            }
            new JobExecuter<ZigBeeInfoLoadedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.GetZigBeeInfoTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ZigBeeInfoLoadedEventArgs eventArgs = Converter.LoadZigBeeInfoResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        Tasks.RemoteActuator.GetZigBeeInfoTask getZigBeeInfoTask = Task.GetFirstExecutedTask<Tasks.RemoteActuator.GetZigBeeInfoTask>(args.ExecutedJob);
                        if (getZigBeeInfoTask != null)
                        {
                            eventArgs.Info = getZigBeeInfoTask.ZigBeeInfo;
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LoadZigBeeInfo => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Joins a ZigBee network through JoinZigBeeNetworkTask and reports only the converted
        /// result. The context is not read.
        /// </summary>
        public void JoinZigBeeNetwork(ContextBase context, EventHandler<ZigBeeNetworkJoinedEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API JoinZigBeeNetwork => Start");
            }
            new JobExecuter<ZigBeeNetworkJoinedEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.JoinZigBeeNetworkTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.JoinZigBeeNetworkResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Leaves the ZigBee network through LeaveZigBeeNetworkTask and reports only the converted
        /// result. The context is not read.
        /// </summary>
        public void LeaveZigBeeNetwork(ContextBase context, EventHandler<ZigBeeNetworkLeftEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API LeaveZigBeeNetwork => Start");
            }
            new JobExecuter<ZigBeeNetworkLeftEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.LeaveZigBeeNetworkTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.LeaveZigBeeNetworkResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Raised only by OnPinStateChanged, and only while at least one handler is attached.
        /// </summary>
        public event EventHandler<PinStateChangedEventArgs> PinStateChanged;

        /// <summary>
        /// Queries the programmer's PIN protection status. context.ShowPinEnterDialogOnProgrammer
        /// is passed to CheckPinTask. On success, GeneralResult is set to Successful, and the
        /// task's PinProtectionStatus is mapped onto ProgrammerPinProtectionStatus.
        /// </summary>
        public void CheckPin(Parameter.CheckPinContext context, EventHandler<ShowPinEnterDialogEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API CheckPin => Start");
            }
            new JobExecuter<ShowPinEnterDialogEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Security.CheckPinTask(context.ShowPinEnterDialogOnProgrammer)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ShowPinEnterDialogEventArgs eventArgs = Converter.ShowPinEnterDialogResultConverter.Instance.GetEventArgs(args.Result);
                    if (args.Result == CommandResult.Successful)
                    {
                        eventArgs.GeneralResult = ExecutionResult.Successful;
                        Tasks.Security.CheckPinTask checkPinTask = Tasks.Task.GetFirstExecutedTask<Tasks.Security.CheckPinTask>(args.ExecutedJob);
                        if (checkPinTask != null)
                        {
                            // Three statuses map one to one. Because there is no default case, any
                            // other value leaves ProgrammerPinProtectionState as the converter set
                            // it.
                            switch (checkPinTask.ProgrammerPinModeStatus)
                            {
                                case PinProtectionStatus.NotPinProtected:
                                    eventArgs.ProgrammerPinProtectionState = ProgrammerPinProtectionStatus.NotProtected;
                                    break;
                                case PinProtectionStatus.PinProtectedLocked:
                                    eventArgs.ProgrammerPinProtectionState = ProgrammerPinProtectionStatus.ProtectedLocked;
                                    break;
                                case PinProtectionStatus.PinProtectedUnlocked:
                                    eventArgs.ProgrammerPinProtectionState = ProgrammerPinProtectionStatus.ProtectedUnlocked;
                                    break;
                            }
                        }
                    }

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API CheckPin => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }

        /// <summary>
        /// Clears the PIN with ResetPinTask and reports only the converted result. The context
        /// parameter, named contex, is not read.
        /// </summary>
        public void RemovePin(ContextBase contex, EventHandler<RemovePinEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API RemovePin => Start");
            }
            new JobExecuter<RemovePinEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Security.ResetPinTask()),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.ResetPinResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Sends context.Pin to the programmer in a SetPinTask and reports only the converted
        /// result.
        /// </summary>
        public void SetPin(Parameter.SetPinContext context, EventHandler<SetPinEventArgs> executedHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API SetPin => Start");
            }
            new JobExecuter<SetPinEventArgs>()
            {
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.Security.SetPinTask(context.Pin)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    return Converter.SetPinResultConverter.Instance.GetEventArgs(args.Result);
                }
            }.Start();
        }

        /// <summary>
        /// Overload without a progress handler; it passes null for executingHandler.
        /// </summary>
        public void UpdateActuatorFirmware(Parameter.UpdateActuatorFirmwareContext context, EventHandler<ActuatorFirmwareUpdatedEventArgs> executedHandler)
        {
            UpdateActuatorFirmware(context, executedHandler, null);
        }

        /// <summary>
        /// Updates the actuator firmware to context.FirmwareVersion on context.Line, with optional
        /// progress through ExecutingEventHandler. Only the converted result is returned; no task
        /// data is read back.
        /// </summary>
        public void UpdateActuatorFirmware(Parameter.UpdateActuatorFirmwareContext context, EventHandler<ActuatorFirmwareUpdatedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API UpdateActuatorFirmware => Start");
            }
            // The (byte) cast on context.Line keeps only the low eight bits in an unchecked
            // context. Values 0 to 255 pass unchanged, and a value of 300 would arrive as 44.
            new JobExecuter<ActuatorFirmwareUpdatedEventArgs>()
            {
                ExecutingEventHandler = executingHandler,
                ExecutedEventHandler = executedHandler,
                Job = new Job(new Tasks.RemoteActuator.RemoteFirmwareUpdateTask(context.FirmwareVersion, (byte)context.Line)),
                OnExecuted = delegate(object sender, EventArguments.JobExecutedEventArgs args)
                {
                    ActuatorFirmwareUpdatedEventArgs eventArgs = Converter.UpdateActuatorFirmwareResultConverter.Instance.GetEventArgs(args.Result);

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Information, "API UpdateActuatorFirmware => Executed, Result: '" + args.Result + "'");
                    }
                    return eventArgs;
                }
            }.Start();
        }
    }
}
