using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;
using Symelor.Garlenor.DTO.Programmer.Results;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Shared.Diagnostics;
using FileStatus = Symelor.Garlenor.DTO.Actuator.FileStatus;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;
using DaylightSavingTimeRule = Symelor.Garlenor.DTO.Timing.DaylightSavingTimeRule;
using TimeZoneData = Symelor.Garlenor.DTO.Timing.TimeZoneData;

namespace Symelor.Garlenor.SmartCom.Controller
{
    /// <summary>
    /// This class converts a SmartCom task object to an exexecuted Programmer event arguments transportation object and vice versa.
    /// </summary>
    internal class TaskConverter
    {
        #region Fields

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Controller.TaskConverter"/> class.
        /// </summary>
        TaskConverter() { }

        #endregion

        #region Public Methods (Task)

        /// <summary>
        /// Delegate for function that creates a task from a context and an executed event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        /// <returns></returns>
        delegate Task CreateTaskFromExecutedEventArgsDelegate(ContextBase context, out ProgrammerClockLoadedEventArgs executedEventArgs);

        /// <summary>
        /// Delegate for function that creates a task from a context.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        delegate Task CreateTaskFromContextDelegate(SaveClockContext context);

        /// <summary>
        /// Creates the specific task.
        /// </summary>
        /// <typeparam name="TContext">The type of the context.</typeparam>
        /// <typeparam name="TExecutedEventArgs">The type of the executed event arguments.</typeparam>
        /// <typeparam name="TExecutingEventArgs">The type of the executing event arguments.</typeparam>
        /// <param name="function">The function.</param>
        /// <param name="context">The context.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        /// <returns></returns>
        public static Task CreateTask<TContext, TExecutedEventArgs, TExecutingEventArgs>(
                                    FunctionDelegate<TContext, TExecutedEventArgs, TExecutingEventArgs> function,
                                    TContext context,
                                    out TExecutedEventArgs executedEventArgs)
            where TContext : ContextBase
            where TExecutedEventArgs : ExecutedEventArgs, new()
            where TExecutingEventArgs : ExecutingEventArgs, new()
        {
            var contextType = context.GetType();
            Task task = null;
            executedEventArgs = null;
            // The delegate cast only serves to obtain the method name "CreateTask" at compile
            // time, so that renaming the overloads keeps the reflective lookup below in step.
            // Which overload the cast binds to does not matter, because only the name is used.
            var methodName = ((CreateTaskFromExecutedEventArgsDelegate)CreateTask).Method.Name;
            // Searches the private static CreateTask overloads that take two parameters: a context
            // that accepts the runtime context type, and an out parameter whose type is
            // TExecutedEventArgs or a base of it. GetMethods returns methods in no guaranteed
            // order and FirstOrDefault takes the first match, so two overloads must never both
            // match the same context and event-args pair. A second overload taking ContextBase for
            // the same event-args type would make the choice arbitrary.
            var pMethodInfo = typeof(TaskConverter).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).FirstOrDefault(
                iMethodInfo =>
                {
                    // The parameter is checked against context.GetType() rather than TContext, so
                    // a subclass context reaches its most specific overload even when the caller
                    // passes it typed as a base class.
                    var vSignatureCorrect = iMethodInfo.Name.Equals(methodName) && (iMethodInfo.GetParameters().Length == 2) &&
                                            iMethodInfo.GetParameters()[0].ParameterType.IsAssignableFrom(context.GetType()) &&
                                            iMethodInfo.GetParameters()[1].ParameterType.IsByRef &&
                                            (iMethodInfo.GetParameters()[1].ParameterType.GetElementType().IsAssignableFrom(typeof(TExecutedEventArgs))) &&
                                            typeof(Task).IsAssignableFrom(iMethodInfo.ReturnType);
                    return vSignatureCorrect;
                });
            // Two-parameter overloads are tried first. An overload that can report an early
            // failure through its out argument therefore wins over a one-parameter overload for
            // the same context.
            if (pMethodInfo != null)
            {
                // Reflection returns out arguments by writing them back into the parameters array.
                // The second slot must stay null here and be read back after Invoke.
                var parameters = new object[] { context, null };
                task = (Task)pMethodInfo.Invoke(null, parameters);
                // The cast cannot fail for a matching method, because the out parameter type was
                // required to be assignable from TExecutedEventArgs. The value may still be null
                // when the overload leaves it unset.
                executedEventArgs = (TExecutedEventArgs)parameters[1];
            }
            else
            {
                // Fallback for contexts whose task needs no event args in advance, such as saving
                // the clock or uploading files. The lookup requires exactly one parameter that
                // accepts the runtime context type.
                methodName = ((CreateTaskFromContextDelegate)CreateTask).Method.Name;
                pMethodInfo = typeof(TaskConverter).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).FirstOrDefault(
                    iMethodInfo =>
                    {
                        var vSignatureCorrect = iMethodInfo.Name.Equals(methodName) && (iMethodInfo.GetParameters().Length == 1) &&
                                                iMethodInfo.GetParameters()[0].ParameterType.IsAssignableFrom(contextType) &&
                                                typeof(Task).IsAssignableFrom(iMethodInfo.ReturnType);
                        return vSignatureCorrect;
                    });
                if (pMethodInfo != null)
                {
                    // One-parameter overloads never produce event args, so executedEventArgs stays
                    // null on this path.
                    task = (Task)pMethodInfo.Invoke(null, new object[] { context });
                }
            }
            // Covers three cases: no overload matched, or the matched overload returned no task
            // and reported nothing. For example, an upload with an empty file list returns a null
            // task and so ends up as ExecutionNotPossible. When an overload returns null but sets
            // its own event args, as the download validation does, those args are kept.
            if ((task == null) && (executedEventArgs == null))
            {
                executedEventArgs = new TExecutedEventArgs()
                {
                    GeneralResult = ExecutionResult.ExecutionNotPossible,
                    Message = "Can not create a task for the function " + function + " from the context " + context.GetType() + " with " + typeof(TExecutedEventArgs) + ". Specify a valid context.",
                };
            }

            // May be null. Callers must then use executedEventArgs instead of running a task.
            return task;
        }

        /// <summary>
        /// Creates the task to load the programmer clock and set the executed programmer settings event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">executed programmer settings event args.</param>
        /// <returns></returns>
        static Task CreateTask(ContextBase context, out ProgrammerClockLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // Reading the clock needs no input, so any ContextBase is accepted. The result is
            // picked up later from task.JobWithResult.
            return new Task(context, new JobParamGetDateTime(), "LoadClock");
        }

        /// <summary>
        /// Creates the task to set the programmer clock.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        static Task CreateTask(SaveClockContext context)
        {
            // Input is UTC now if connected through file transfer. Nevertheless, the programmer has to show local time.
            var vLocalDateTime = context.UtcDateTime.ToLocalTime();
            // ToLocalTime treats a DateTime of kind Unspecified as UTC and leaves one of kind
            // Local unchanged. The UtcDateTime value is expected to carry kind Utc or Unspecified.
            return new Task(context, new JobParamSetDateTime(JobParam.SourceType.DateTime, JobParam.DateTimeParam.DateTimePdClock, vLocalDateTime), "SaveClock");
        }

        /// <summary>
        /// Creates the task to load programmer settings and set the executed event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">executed programmer settings event args.</param>
        /// <returns></returns>
        static Task CreateTask(ContextBase context, out ProgrammerSettingsLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // The order of the jobs added here is a contract. The settings reader pulls results
            // back by position (0 = name, 1 = contrast, 2 = backlight, 3 = power off, 4 = zone
            // name, 5 = zone index, 6 = offset, 7 = DST settings, 8–11 = start, 12–15 = end).
            // Inserting or reordering a job here shifts every later value read back.
            var jobList = new List<Job>();
            // General parameter of all programmers
            AddJobParamGet(jobList, JobParam.StringParam.PoolPdName);
            // Each getter reads from the general parameter pool; see AddJobParamGet.
            AddJobParamGet(jobList, JobParam.ByteParam.PoolDisplayContrastLevel);
            AddJobParamGet(jobList, JobParam.UintParam.PoolBacklightTimeNormal);
            AddJobParamGet(jobList, JobParam.UintParam.PoolAutoPdtBattery);
            // Time zone and daylight saving time
            AddJobParamGet(jobList, JobParam.StringParam.CustomTimezoneName);
            // Index 5 in the read-back order.
            AddJobParamGet(jobList, JobParam.UintParam.TimeZoneIndex);
            AddJobParamGet(jobList, JobParam.UintParam.CustomTimeZoneOffset);
            // Read back only to keep the positions aligned. Its value is ignored when the settings
            // are loaded.
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstSettings);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstStartMonth);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstStartWeek);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstStartHour);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstStartDayOfWeek);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstEndMonth);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstEndWeek);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstEndHour);
            AddJobParamGet(jobList, JobParam.ByteParam.CustomDstEndDayOfWeek);

            // The jobs run as one task. A failure in any job aborts the whole settings load, and
            // the abort reason of the job with the result decides the specific result.
            return new Task(context, jobList.ToArray(), "LoadProgrammerSettings");
        }

        /// <summary>
        /// Creates the task to save programmer settings.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        static Task CreateTask(SaveProgrammerSettingsContext context)
        {
            // Only the settings that are not null are written. Each one becomes its own job, so a
            // partial settings object changes only those parameters on the device.
            var jobList = new List<Job>();
            // General parameter of all programmers
            if (context.Settings.ProgrammerName != null)  // empty is allowed
            {
                // A null name means "leave unchanged"; an empty string clears the name on the
                // device.
                jobList.Add(new JobParamSetString(JobParam.SourceType.GeneralParameterPool, JobParam.StringParam.PoolPdName, context.Settings.ProgrammerName));
            }
            if (context.Settings.DisplayContrast != null)
            {
                // Convert.ToByte throws OverflowException for contrast values outside 0–255. That
                // exception escapes while the task is being built, not while it runs.
                jobList.Add(new JobParamSetByte(JobParam.SourceType.GeneralParameterPool, JobParam.ByteParam.PoolDisplayContrastLevel, Convert.ToByte(context.Settings.DisplayContrast)));
            }
            if (context.Settings.BacklightOffTimeout != null)
            {
                // The device stores this timeout in milliseconds, while the settings object holds
                // seconds.
                uint timeout = 0;
                // UInt32.MaxValue is the marker for "never switch the backlight off". It is
                // written as 240001 ms, and the loader turns exactly 240001 back into
                // UInt32.MaxValue. Other values are scaled, for example 30 s becomes 30000 ms.
                if (context.Settings.BacklightOffTimeout == UInt32.MaxValue)
                {
                    timeout = 240001; // Nearly infinte, 4 minutes and one second. See defines.h STANDBY_TIME 0x0003A981 for more information.
                }
                else
                {
                    // A genuine 240 s setting is written as 240000 ms and so stays distinct from
                    // the 240001 marker.
                    timeout = (uint)context.Settings.BacklightOffTimeout * 1000;
                }
                jobList.Add(new JobParamSetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.PoolBacklightTimeNormal, timeout));
            }
            // The power-off timeout uses a different "never" encoding from the backlight: the
            // device value 0.
            if (context.Settings.PowerOffTimeout != null)
            {
                uint timeout = 0;
                // UInt32.MaxValue is written as 0, and the loader maps 0 back to UInt32.MaxValue.
                // Because of this, a requested timeout of 0 seconds also reads back as "never".
                if (context.Settings.PowerOffTimeout == UInt32.MaxValue)
                {
                    timeout = 0;
                }
                else
                {
                    // Seconds to milliseconds, for example 600 s becomes 600000 ms.
                    timeout = (uint)context.Settings.PowerOffTimeout * 1000;
                }
                jobList.Add(new JobParamSetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.PoolAutoPdtBattery, timeout));
            }
            // Time zone and daylight saving time (send even if the time zone is deactivated)
            if (context.Settings.TimeZone != null)
            {
                // Set name and index always for Mode None - if unknown use empty name and zero index for dfault UTC
                switch (context.Settings.TimeZone.DaylightSavingTimeType)
                {
                    // Only None and Custom send time zone jobs. Any other DaylightSavingTimeType
                    // sends no zone or DST parameters at all, and the device keeps its current
                    // values.
                    case DaylightSavingTimeType.None:
                    case DaylightSavingTimeType.Custom:
                        // The device needs a string for the name, so a missing name is sent as
                        // empty. The loader turns empty back into null.
                        var vCustomTimeZoneName = (context.Settings.TimeZone.Name != null) ? context.Settings.TimeZone.Name : string.Empty;
                        jobList.Add(new JobParamSetString(JobParam.SourceType.GeneralParameterPool, JobParam.StringParam.CustomTimezoneName, vCustomTimeZoneName));
                        // With mode None the index is still sent, so the zone selection on the
                        // device is overwritten even when DST is off.
                        jobList.Add(new JobParamSetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.TimeZoneIndex, context.Settings.TimeZone.Id));
                        // The cast to uint keeps the bit pattern of a negative offset, for example
                        // -60 becomes 4294967236. The loader casts it back to short, which
                        // restores -60.
                        jobList.Add(new JobParamSetUint(JobParam.SourceType.GeneralParameterPool, JobParam.UintParam.CustomTimeZoneOffset, (uint)context.Settings.TimeZone.BaseUtcOffset));
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstSettings, 0x0A);  // Version 10 for CF

                        // With mode None, or with a missing rule, a default rule is sent instead.
                        // The loader treats a start month of 0 as "no DST", so the default rule is
                        // expected to carry month 0.
                        DaylightSavingTimeRule vDstRule;
                        // Set start
                        vDstRule = ((context.Settings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.None) || (context.Settings.TimeZone.DaylightSavingTimeRuleStart == null)) ?
                            new DaylightSavingTimeRule() : context.Settings.TimeZone.DaylightSavingTimeRuleStart;
                        // Each rule field goes through Convert.ToByte, which throws
                        // OverflowException for values outside 0–255.
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstStartMonth, vDstRule.Month);
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstStartWeek, vDstRule.Week);
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstStartHour, vDstRule.Hour);
                        // DayOfWeek is sent as its numeric value, 0 = Sunday through 6 = Saturday.
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstStartDayOfWeek, vDstRule.DayOfWeek);
                        // Set end
                        vDstRule = ((context.Settings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.None) || (context.Settings.TimeZone.DaylightSavingTimeRuleEnd == null)) ?
                            new DaylightSavingTimeRule() : context.Settings.TimeZone.DaylightSavingTimeRuleEnd;
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstEndMonth, vDstRule.Month);
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstEndWeek, vDstRule.Week);
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstEndHour, vDstRule.Hour);
                        AddJobParamSet(jobList, JobParam.ByteParam.CustomDstEndDayOfWeek, vDstRule.DayOfWeek);
                        break;
                }
            }

            return new Task(context, jobList.ToArray(), "SaveProgrammerSettings");
        }

        /// <summary>
        /// Creates the task to load programmer settings and set the executed event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">executed programmer settings event args.</param>
        /// <returns></returns>
        static Task CreateTask(ContextBase context, out ProgrammerInfoLoadedEventArgs executedEventArgs)
        {
            // Reading the info needs no input. The results are read back from Jobs[0] and Jobs[1],
            // in that order.
            executedEventArgs = null;

            // Retrieve Programmer information and file space
            var vJobList = new List<Job>();
            // Must stay at position 0. The result reader casts Jobs[0] to JobPdGetInfos.
            vJobList.Add(new JobPdGetInfos());
            // Must stay at position 1. The result reader casts Jobs[1] to JobFileGetInfo to obtain
            // the memory sizes.
            vJobList.Add(new JobFileGetInfo());

            return new Task(context, vJobList.ToArray(), "LoadProgrammerInfo");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        /// <returns></returns>
        private static Task CreateTask(ContextBase context, out MemoryFormattedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // Formats the device memory. The abort reasons for a missing or invalid card are
            // mapped in the matching result reader.
            return new Task(context, new JobFileFormat(), "FormatMemory");
        }

        /// <summary>
        /// Creates the task to load key plans and set the executed event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed key plans event args.</param>
        /// <returns></returns>
        static Task CreateTask(ContextBase context, out KeyPlansLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // The key plan list is read from task.JobWithResult, so this must remain a single-job
            // task.
            return new Task(context, new JobFileGetKeyplanList(), "LoadKeyPlans");
        }

        /// <summary>
        /// Creates the task to create key plan on the PD.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        static Task CreateTask(CreateKeyPlanContext context)
        {
            // The key plan name is passed as given. A default or already existing plan comes back
            // as RemoteAccessDenied and is mapped to KeyplanIsDefaultOrAlreadyCreated.
            return new Task(context, new JobFileCreateKeyplan()
            {
                Keyplan = context.KeyPlanName
            }, "CreateKeyPlan");
        }

        /// <summary>
        /// Creates the task to delete key plan on the PD.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        static Task CreateTask(DeleteKeyPlanContext context)
        {
            // Only the name of the context key plan is used. Deleting the default plan or a busy
            // plan aborts with RemoteAccessDenied.
            return new Task(context, new JobFileDeleteKeyplan()
            {
                Keyplan = context.KeyPlan.Name
            }, "DeleteKeyPlan");
        }

        /// <summary>
        /// Creates the task to load the key plan content and set the executed event args.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed key plan content event args.</param>
        /// <returns></returns>
        static Task CreateTask(LoadKeyPlanContentContext context, out KeyPlanContentLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // Find file info
            var vRelevantFileTypes = new List<enumFILETYPE>();
            // Both technologies are queried in one job, so the listing covers Elostar and Elolegic
            // files of the requested kind. ToFileTypes returns exactly one type per call, so the
            // array here always holds two entries.
            vRelevantFileTypes.AddRange(ToFileTypes(context.FileKind, Compatibility.Elostar));
            vRelevantFileTypes.AddRange(ToFileTypes(context.FileKind, Compatibility.Elolegic));
            // UseExtendedInformation is false, so the headers built from this listing leave
            // Modified, hash, operator, protection and virtual master unset.
            var vJobFileInfo = new JobGetKeyplanFileInfo(vRelevantFileTypes.ToArray())
            {
                UseExtendedInformation = false,
                Keyplan = context.KeyPlan.Name
            };

            return new Task(context, vJobFileInfo, "LoadKeyPlanContent");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        /// <returns></returns>
        private static Task CreateTask(LoadActuatorInfosContext context, out ActuatorInfosLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // A null context gives a null file list. ToPdFileInfoCollection turns that into an
            // empty collection, and the method returns no task.
            var vRequestedFiles = context?.ProgrammerFiles;

            // Passing true rewrites every requested type to an INFO type, so only header
            // information is uploaded instead of whole files.
            var vRequestedFileInfos = ToPdFileInfoCollection(vRequestedFiles, true);

            if (vRequestedFileInfos.Count == 0)
            {
                // A null task with null event args makes CreateTask report ExecutionNotPossible.
                return null;
            }

            // The job takes a single key plan, taken from the first file. All requested files are
            // expected to belong to that plan.
            var vJob = new JobFileUploadSeveral
            {
                Files = vRequestedFileInfos,
                Keyplan = vRequestedFiles[0].KeyPlanName
            };

            return new Task(context, vJob, "UploadInfo");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        /// <returns></returns>
        private static Task CreateTask(DownloadFilesContext context, out FilesDownloadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // Unlike the other file operations, an empty request returns a specific error here, so
            // the caller sees FilesToDownloadNotFound rather than ExecutionNotPossible.
            var vFilesToDownload = context?.ProgrammerFiles;

            if (vFilesToDownload == null || vFilesToDownload.Count == 0)
            {
                executedEventArgs = new FilesDownloadedEventArgs
                {
                    GeneralResult = ExecutionResult.SpecificError,
                    SpecificResult = DownloadFilesResult.FilesToDownloadNotFound,
                    Message = "Must specify files to download."
                };
                return null;
            }

            // Files are validated one by one. The first invalid file stops the whole download, and
            // nothing is sent.
            var vFilesToDownloadConverted = new List<FileBase>(vFilesToDownload.Count);

            // One ValidationResult is shared across all files through ref. Errors are checked
            // after each file, so a set error stops the loop before the next file.
            ValidationResult vCheckResult = null;

            foreach (var vActuatorFile in vFilesToDownload)
            {
                // Validation and conversion target the PD1364 compatibility.
                var vFileBase = SymelorFileHandler.TryConvertFromDto<ActuatorFile, FileBase>(vActuatorFile, Compatibility.PD1364, ref vCheckResult);

                // The returned ValidationResult carries the details to the caller, and the message
                // names the file by name and Guid.
                if (vCheckResult.HasErrors)
                {
                    var vMessage = new System.Text.StringBuilder();
                    vMessage.Append("Validating actuator file failed. Name: ").Append(vActuatorFile.Header.Name);
                    vMessage.Append(", Guid: ").Append(vActuatorFile.Header.Guid);

                    executedEventArgs = new FilesDownloadedEventArgs
                    {
                        GeneralResult = ExecutionResult.SpecificError,
                        SpecificResult = DownloadFilesResult.FileIsNotValid,
                        Message = vMessage.ToString(),
                        ValidationResult = vCheckResult
                    };
                    return null;
                }

                // Only Elo config files are adjusted. When DST is of type None, the start and end
                // dates are zeroed and HandleDST is set, so the device receives a fully defined
                // zeroed rule rather than whatever dates the file held.
                if (vFileBase is FileActuatorEloConfig castedFile &&
                    castedFile.DaylightSavingTime != null &&
                    castedFile.DaylightSavingTime.DaylightSavingTimeType == Symelor.Garlenor.DTO.Actuator.DaylightSavingTime.None)
                {
                    castedFile.DaylightSavingTime.Start = new DaylightSavingTimeDate(
                        0, 0, DayOfWeek.Sunday, 0);
                    castedFile.DaylightSavingTime.End = new DaylightSavingTimeDate(
                        0, 0, DayOfWeek.Sunday, 0);
                    castedFile.DaylightSavingTime.HandleDST = true;
                }

                // The order of the request is kept, so the device receives the files in the order
                // the caller listed them.
                vFilesToDownloadConverted.Add(vFileBase);
            }

            return new Task(context, new JobFileDownloadSeveral
            {
                Files = vFilesToDownloadConverted
            }, "Download");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        private static Task CreateTask(UploadFilesContext context)
        {
            // Like the info load, but passing false keeps the real file types, so whole files are
            // uploaded.
            var vProgrammerFiles = context?.ProgrammerFiles;
            var vFilesToUpload = ToPdFileInfoCollection(vProgrammerFiles, false);

            if (vFilesToUpload.Count == 0)
            {
                return null;
            }

            // As with the info upload, only the key plan of the first file is sent.
            return new Task(context, new JobFileUploadSeveral
            {
                Files = vFilesToUpload,
                Keyplan = vProgrammerFiles[0].KeyPlanName
            }, "Upload");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        private static Task CreateTask(DeleteFilesContext context)
        {
            // Types stay unchanged (false). With no files, no task is created and the request ends
            // as ExecutionNotPossible.
            var vFileInfos = ToPdFileInfoCollection(context?.ProgrammerFiles, false);

            if (vFileInfos.Count == 0)
            {
                return null;
            }

            // The key plan comes from ParentProgrammerKeyPlan, not from the file headers, so the
            // files are expected to belong to that plan.
            return new Task(context, new JobFileDelete(vFileInfos)
            {
                Keyplan = context.ParentProgrammerKeyPlan.Name
            }, "DeleteFiles");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns></returns>
        private static Task CreateTask(ExportFileContext context)
        {
            // A null context returns no task without event args, which CreateTask reports as
            // ExecutionNotPossible.
            if (context == null)
            {
                return null;
            }

            var vProgrammerFile = context.ProgrammerFile;

            // The job addresses the actuator by key plan, file name and the programming master
            // (type, UID and file type) that has to log in. The UID is passed through its string
            // form.
            return new Task(context, new JobRemoteExport(vProgrammerFile.KeyPlanName, new ActuatorName(vProgrammerFile.Name), new Kabafile.Domain.Media(vProgrammerFile.ProgrammingMasterType, new Uid(vProgrammerFile.ProgrammingMasterUid.ValueAsString), (enumFILETYPE)vProgrammerFile.FileType)), "Export");
        }

        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        /// <returns></returns>
        private static Task CreateTask(ImportFileContext context, out FileImportedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            // Always uses the Elolegic file type for the requested kind. OverwriteExistingFile
            // replaces a file of the same name already on the device.
            return new Task(context, new JobRemoteImport(context.KeyPlan.Name, ToFileTypes(context.FileKind, Compatibility.Elolegic)[0])
            {
                OverwriteExistingFile = true
            }, "Import");
        }

        #endregion

        #region Public Methods (TaskExecutedEventArgs)

        /// <summary>
        /// Recreates the executed event arguments that have been set by the task.
        /// </summary>
        /// <typeparam name="TExecutedEventArgs">The type of the executed event arguments.</typeparam>
        /// <param name="task">The task.</param>
        /// <returns></returns>
        public static TExecutedEventArgs CreateExecutedEventArgs<TExecutedEventArgs>(Task task)
            where TExecutedEventArgs : ExecutedEventArgs, new()
        {
            // A null task comes from contexts that needed no device work. It is reported as
            // Connected with default values rather than as a failure.
            if (task == null)
            {
                return new TExecutedEventArgs
                {
                    GeneralResult = ExecutionResult.Connected
                };
            }
            try
            {
                // Reading results from an unfinished task would give partial values, so a pending
                // task is rejected before any job is examined.
                if (task.State == Job.JobState.Pending)
                {
                    return new TExecutedEventArgs
                    {
                        GeneralResult = ExecutionResult.ExecutionFailed,
                        Message = "Task is still pending. This should not happen. The task should be finished or aborted before setting the response from the execution result."
                    };
                }

                // Get the method by which to convert from task to executed event arguments
                var pFromMethodName = ((CreateExecutedEventArgsDelegate)CreateExecutedEventArgs).Method.Name;
                // Picks the private overload whose out parameter type is TExecutedEventArgs or one
                // of its subclasses. The base overload with ExecutedEventArgs serves only when
                // TExecutedEventArgs is ExecutedEventArgs itself. The order of GetMethods is not
                // fixed, so overloads must not overlap for the same type.
                var pFromMethodInfo = typeof(TaskConverter)
                    .GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
                    .FirstOrDefault(iMethodInfo =>
                    {
                        var vSignatureCorrect = iMethodInfo.Name.Equals(pFromMethodName) && (iMethodInfo.GetParameters().Length == 2) &&
                                                iMethodInfo.GetParameters()[0].ParameterType.IsAssignableFrom(task.GetType()) &&
                                                iMethodInfo.GetParameters()[1].ParameterType.IsByRef &&
                                                typeof(TExecutedEventArgs).IsAssignableFrom(iMethodInfo.GetParameters()[1].ParameterType.GetElementType());
                        return vSignatureCorrect;
                    });

                if (pFromMethodInfo != null)
                {
                    // The second slot receives the out argument after Invoke.
                    var parameters = new object[] { task, null };
                    // An exception thrown inside the overload arrives as
                    // TargetInvocationException, and the catch below reports its InnerException.
                    pFromMethodInfo.Invoke(null, parameters);
                    return (TExecutedEventArgs)parameters[1];
                }
            }
            catch (Exception e)
            {
                // Failures inside a result reader (for example a missing job or a failed cast)
                // become ExecutionFailed with the inner exception and stack trace as the message,
                // instead of propagating to the caller.
                return new TExecutedEventArgs
                {
                    GeneralResult = ExecutionResult.ExecutionFailed,
                    Message = "Creating executed event arguments of type " + typeof(TExecutedEventArgs) + " failed." + (e.InnerException != null ? Environment.NewLine + e.InnerException : "") + Environment.NewLine + e.StackTrace
                };
            }
            // Reached only when no overload matches TExecutedEventArgs.
            return new TExecutedEventArgs
            {
                GeneralResult = ExecutionResult.ExecutionNotPossible,
                Message = "Creating executed event arguments of type " + typeof(TExecutedEventArgs) + " is not implemented."
            };
        }

        /// <summary>
        /// Delegate for function that creates an executed event args from a task.
        /// </summary>
        /// <param name="task">Task.</param>
        /// <param name="executedEventArgs">Executed event args.</param>
        private delegate void CreateExecutedEventArgsDelegate(Task task, out ExecutedEventArgs executedEventArgs);

        #endregion

        #region Public Methods (Executing)

        /// <summary>
        /// Converts the specified executing event args to its subtype.
        /// </summary>
        /// <typeparam name="TExecutingEventArgs">The type of the executing event arguments.</typeparam>
        /// <param name="eventArgs">The executing event arguments.</param>
        /// <returns></returns>
        public static TExecutingEventArgs CreateExecutingEventArgs<TExecutingEventArgs>(ExecutingEventArgs eventArgs)
            where TExecutingEventArgs : ExecutingEventArgs, new()
        {
            // When the runtime type already matches, the same instance is returned, and the caller
            // shares it with whoever raised it.
            var vCastedEventArgs = eventArgs as TExecutingEventArgs;
            if (vCastedEventArgs != null)
            {
                return vCastedEventArgs;
            }
            
            // Otherwise a new instance is made that copies only Progress and
            // MasterPresentationRequired. Any other field of the source is not carried over.
            vCastedEventArgs = new TExecutingEventArgs()
            {
                Progress = eventArgs.Progress,
                MasterPresentationRequired = eventArgs.MasterPresentationRequired
            };
            return vCastedEventArgs;
        }

        #endregion

        #region Create Executed Event Args

        /// <summary>
        /// Creates executed response from task states.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ExecutedEventArgs executedEventArgs)
        {
            // Generic fallback: only the general result is set, with Connected and ExecutionFailed
            // as the specific-result bounds, and no abort reason mapped.
            executedEventArgs = null;
            MapResultAndSetGeneralResult<ExecutedEventArgs, ExecutionResult>(task, ref executedEventArgs, ExecutionResult.Connected, ExecutionResult.ExecutionFailed);
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ProgrammerClockLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            LoadProgrammerClockResult vResult;
            // Only an executed task has a read value. In every other state the args are created
            // empty by MapResultAndSetGeneralResult, and CurrentUtcDateTime keeps its default.
            if (task.State == Job.JobState.Executed)
            {
                // Get the job with specific progress
                JobParamGetDateTime vJobUtcDateTime = task.JobWithResult as JobParamGetDateTime;

                // The cast above yields null if JobWithResult is not the date job, and reading
                // ReadUtcDateTime then throws. The generic caller turns that into ExecutionFailed.
                executedEventArgs = new ProgrammerClockLoadedEventArgs
                {
                    CurrentUtcDateTime = vJobUtcDateTime.ReadUtcDateTime
                };
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            vResult = MapResultAndSetGeneralResult<ProgrammerClockLoadedEventArgs, LoadProgrammerClockResult>(
                        task,
                        ref executedEventArgs,
                        LoadProgrammerClockResult.Completed,
                        LoadProgrammerClockResult.ExecutionFailed,
                        Map(Job.JobAbortReason.RemoteDataNotFound, LoadProgrammerClockResult.ProgrammerClockNotDefined));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ProgrammerClockSavedEventArgs executedEventArgs)
        {
            // Saving returns no data, so only the result mapping applies. RemoteDataNotFound means
            // the device has no clock to set.
            executedEventArgs = null;

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            var vResult = MapResultAndSetGeneralResult<ProgrammerClockSavedEventArgs, SaveProgrammerClockResult>(
                            task,
                            ref executedEventArgs,
                            SaveProgrammerClockResult.Completed,
                            SaveProgrammerClockResult.ExecutionFailed,
                            Map(Job.JobAbortReason.RemoteDataNotFound, SaveProgrammerClockResult.ProgrammerClockNotDefined));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ProgrammerSettingsLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            LoadProgrammerSettingsResult vResult;
            // The values are read by job position and must follow the job order of the settings
            // loader exactly. A missing or mismatched job reads as null or 0 rather than throwing.
            if (task.State == Job.JobState.Executed)
            {
                // Get the job with specific progress from the correct session even the task was canceled
                executedEventArgs = new ProgrammerSettingsLoadedEventArgs
                {
                    Settings = new ProgrammerSettings()
                };

                // Programmer settings
                var vJobNumber = 0;
                executedEventArgs.Settings.ProgrammerName = GetStringOutOfTask(task, vJobNumber++);
                // The byte is cast to the enum without a range check, so an undefined device value
                // becomes an undefined enum value.
                executedEventArgs.Settings.DisplayContrast = (DisplayContrast)GetByteOutOfTask(task, vJobNumber++);
                var vTimeout = GetUInt32OutOfTask(task, vJobNumber++);
                // The exact value 240001 ms is the marker for "never" written by the saver; any
                // other value is converted from ms to whole seconds, for example 30500 becomes 30.
                if (vTimeout == 240001)   // small endian
                {
                    vTimeout = UInt32.MaxValue;
                }
                else
                {
                    vTimeout = vTimeout / 1000;
                }
                executedEventArgs.Settings.BacklightOffTimeout = vTimeout;
                // Power off uses 0 as its "never" marker, matching the saver, so a stored 0 never
                // appears as 0 seconds.
                vTimeout = GetUInt32OutOfTask(task, vJobNumber++);
                if (vTimeout == 0)   // small endian
                {
                    vTimeout = UInt32.MaxValue;
                }
                else
                {
                    vTimeout = vTimeout / 1000;
                }
                executedEventArgs.Settings.PowerOffTimeout = vTimeout;

                // Time zone and daylight saving time
                var vTimeZoneName = GetStringOutOfTask(task, vJobNumber++);
                var vCurrentTimeZoneIndex = GetUInt32OutOfTask(task, vJobNumber++);
                // This is the zone base offset written by the saver as uint. The cast to short
                // below restores negative offsets.
                var vBaseUtcOffset = GetUInt32OutOfTask(task, vJobNumber++);
                // Read only to advance the position. Skipping this call would shift every DST
                // field that follows by one.
                GetByteOutOfTask(task, vJobNumber++);  // Do not use DST settings: they specify daylight saving time validity and motivation to use DST
                var vDstStartMonth = GetByteOutOfTask(task, vJobNumber++);
                var vDstStartWeek = GetByteOutOfTask(task, vJobNumber++);
                var vDstStartHour = GetByteOutOfTask(task, vJobNumber++);
                var vDstStartDayOfWeek = GetByteOutOfTask(task, vJobNumber++);
                var vDstEndMonth = GetByteOutOfTask(task, vJobNumber++);
                var vDstEndWeek = GetByteOutOfTask(task, vJobNumber++);
                var vDstEndHour = GetByteOutOfTask(task, vJobNumber++);
                var vDstEndDayOfWeek = GetByteOutOfTask(task, vJobNumber++);

                // Create time zone data

                var vDstType = (vDstStartMonth == 0) ? DaylightSavingTimeType.None : DaylightSavingTimeType.Custom;
                // An empty name from the device maps back to null, matching the saver, which sends
                // null as empty.
                executedEventArgs.Settings.TimeZone = new TimeZoneData
                {
                    Name = vTimeZoneName == "" ? null : vTimeZoneName,
                    Id = vCurrentTimeZoneIndex,
                    BaseUtcOffset = (short)vBaseUtcOffset,
                    DaylightSavingTimeType = vDstType,
                    DaylightSavingTimeRuleStart = vDstType == DaylightSavingTimeType.None ? null :
                        new DaylightSavingTimeRule
                        {
                            Month = vDstStartMonth,
                            Week = vDstStartWeek,
                            DayOfWeek = (DayOfWeek)vDstStartDayOfWeek,
                            Hour = vDstStartHour
                        },
                    DaylightSavingTimeRuleEnd = vDstType == DaylightSavingTimeType.None ? null :
                        new DaylightSavingTimeRule
                        {
                            Month = vDstEndMonth,
                            Week = vDstEndWeek,
                            DayOfWeek = (DayOfWeek)vDstEndDayOfWeek,
                            Hour = vDstEndHour
                        }
                };
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            vResult = MapResultAndSetGeneralResult<ProgrammerSettingsLoadedEventArgs, LoadProgrammerSettingsResult>(
                        task,
                        ref executedEventArgs,
                        LoadProgrammerSettingsResult.Completed,
                        LoadProgrammerSettingsResult.ExecutionFailed,
                        Map(Job.JobAbortReason.RemoteDataNotFound, LoadProgrammerSettingsResult.ProgrammerSettingsNotDefined));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ProgrammerSettingsSavedEventArgs executedEventArgs)
            {
            executedEventArgs = null;

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            var vResult = MapResultAndSetGeneralResult<ProgrammerSettingsSavedEventArgs, SaveProgrammerSettingsResult>(
                            task,
                            ref executedEventArgs,
                            SaveProgrammerSettingsResult.Completed,
                            SaveProgrammerSettingsResult.ExecutionFailed,
                            Map(Job.JobAbortReason.RemoteDataNotFound, SaveProgrammerSettingsResult.ProgrammerSettingsNotDefined));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ProgrammerInfoLoadedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            LoadProgrammerInfoResult vResult;
            if (task.State == Job.JobState.Executed)
            {
                // The fixed positions 0 and 1 follow the job order in the info task. Reordering
                // the jobs there breaks these casts.
                var vPdInfoJob = task.Jobs[0] as JobPdGetInfos;

                var vFileInfoJob = task.Jobs[1] as JobFileGetInfo;


                var vEnabledTechnologies = new List<CompatibilityAttribute>();

                // The technologies are listed in a fixed order, Elostar before Elolegic, and only
                // the activated ones appear.
                if (vPdInfoJob.PdActivationElostar)
                {
                    vEnabledTechnologies.Add(Compatibility.Elostar);
                }
                if (vPdInfoJob.PdActivationElolegic)
                {
                    vEnabledTechnologies.Add(Compatibility.Elolegic);
                }

                // Success result is set by the MapResultAndSetGeneralResult call
                executedEventArgs = new ProgrammerInfoLoadedEventArgs
                {
                    Info = new ProgrammerInfo
                    {
                        FirmwareVersion = vPdInfoJob.PdFirmwareVersion,
                        FirmwareChecksum = vPdInfoJob.PdFirmwareChecksum,
                        TotalMemorySize = (ulong)vFileInfoJob.SpaceTotal,
                        UsedMemorySize = (ulong)vFileInfoJob.SpaceUsed,
                        SerialNumber = vPdInfoJob.PdSerialNumber,
                        ActivatedTechnologies = vEnabledTechnologies
                    }
                };
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            vResult = MapResultAndSetGeneralResult<ProgrammerInfoLoadedEventArgs, LoadProgrammerInfoResult>(
                        task,
                        ref executedEventArgs,
                        LoadProgrammerInfoResult.Completed,
                        LoadProgrammerInfoResult.ExecutionFailed,
                        Map(Job.JobAbortReason.RemoteDataNotFound, LoadProgrammerInfoResult.ProgrammerInfoNotDefined));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out MemoryFormattedEventArgs executedEventArgs)
        {
            // A missing card and a denied access both map to ProgrammerNotAvailable, so callers
            // cannot tell them apart.
            executedEventArgs = null;

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            var vResult = MapResultAndSetGeneralResult<MemoryFormattedEventArgs, FormatMemoryResult>(
                            task,
                            ref executedEventArgs,
                            FormatMemoryResult.Completed,
                            FormatMemoryResult.ExecutionFailed,
                            Map(Job.JobAbortReason.NoCfCardInserted, FormatMemoryResult.ProgrammerNotAvailable),
                            Map(Job.JobAbortReason.InvalidCfCardInserted, FormatMemoryResult.MemoryNotFormatable),
                            Map(Job.JobAbortReason.RemoteAccessDenied, FormatMemoryResult.ProgrammerNotAvailable));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out KeyPlansLoadedEventArgs executedEventArgs)
        {
            // A failed load still yields an empty list rather than null, so callers can iterate
            // without a null check.
            if (task.State == Job.JobState.Executed)
            {
                // Get the key plans read from the correct job
                JobFileGetKeyplanList vKeyPlanJob = task.JobWithResult as JobFileGetKeyplanList;
                List<Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan> vKeyPlanList = new List<Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan>(vKeyPlanJob.KeyplanList.Count);

                // Every plan is marked with an unknown source programmer, because the list carries
                // no model information.
                foreach (PDKeyplanInfo vPDKeyplan in vKeyPlanJob.KeyplanList)
                {
                    vKeyPlanList.Add(new Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan
                    {
                        Name = vPDKeyplan.Keyplan,
                        IsDefaultKeyPlan = vPDKeyplan.Keyplan == PDKeyplanInfo.DefaultKeyplanName,
                        SourceProgrammer = ProgrammerModel.Unkown
                    });
                }
                executedEventArgs = new KeyPlansLoadedEventArgs
                {
                    KeyPlans = vKeyPlanList
                };
            }
            else
            {
                executedEventArgs = new KeyPlansLoadedEventArgs()
                {
                    KeyPlans = new List<ProgrammerKeyPlan>()
                };
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<KeyPlansLoadedEventArgs, LoadKeyPlansResult>(
                                                 task,
                                                 ref executedEventArgs,
                                                 LoadKeyPlansResult.Completed,
                                                 LoadKeyPlansResult.ExecutionFailed,
                                                 Map(Job.JobAbortReason.NoCfCardInserted, LoadKeyPlansResult.ProgrammerNotAvailable),
                                                 Map(Job.JobAbortReason.InvalidCfCardInserted, LoadKeyPlansResult.InvalidMemoryCardInserted),
                                                 Map(Job.JobAbortReason.RemoteDataNotFound, LoadKeyPlansResult.DatabaseNotFound));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out KeyPlanCreatedEventArgs executedEventArgs)
        {
            // Creating returns no data. RemoteAccessDenied is read as "default or already
            // existing" because the device gives no finer reason.
            executedEventArgs = null;

            var vResult = MapResultAndSetGeneralResult<KeyPlanCreatedEventArgs, CreateKeyPlanResult>(
                            task,
                            ref executedEventArgs,
                            CreateKeyPlanResult.Completed,
                            CreateKeyPlanResult.ExecutionFailed,
                            Map(Job.JobAbortReason.NoCfCardInserted, CreateKeyPlanResult.ProgrammerNotAvailable),
                            Map(Job.JobAbortReason.InvalidCfCardInserted, CreateKeyPlanResult.InvalidMemoryCardInserted),
                            Map(Job.JobAbortReason.RemoteAccessDenied, CreateKeyPlanResult.KeyplanIsDefaultOrAlreadyCreated));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out KeyPlanDeletedEventArgs executedEventArgs)
        {
            executedEventArgs = null;

            var vResult = MapResultAndSetGeneralResult<KeyPlanDeletedEventArgs, DeleteKeyPlanResult>(
                            task,
                            ref executedEventArgs,
                            DeleteKeyPlanResult.Completed,
                            DeleteKeyPlanResult.ExecutionFailed,
                            Map(Job.JobAbortReason.NoCfCardInserted, DeleteKeyPlanResult.ProgrammerNotAvailable),
                            Map(Job.JobAbortReason.InvalidCfCardInserted, DeleteKeyPlanResult.InvalidMemoryCardInserted),
                            Map(Job.JobAbortReason.RemoteAccessDenied, DeleteKeyPlanResult.KeyplanIsDefaultOrBusy));

            // Add method specific result code
            executedEventArgs.SpecificResult = vResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out KeyPlanContentLoadedEventArgs executedEventArgs)
        {
            // Get the file info from the correct job
            var vFileInfoJob = task.JobWithResult as JobGetKeyplanFileInfo;
            // The listing is converted whatever the task state. A failed or partial task with
            // files set still returns those headers, and a null job or null file list gives an
            // empty list.
            List<ProgrammerFileHeader> vProgrammerFileHeaderList;
            if (vFileInfoJob?.Files != null)
            {
                vProgrammerFileHeaderList = new List<ProgrammerFileHeader>(vFileInfoJob.Files.Count);
                foreach (PDFileInfo vPdFileInfo in vFileInfoJob.Files)
                {
                    // Passes on the flag the task was built with (false for content loads), so the
                    // extended fields stay unset.
                    vProgrammerFileHeaderList.Add(ToProgrammerFileHeader(vPdFileInfo, vFileInfoJob.UseExtendedInformation));
                }
            }
            else
            {
                vProgrammerFileHeaderList = new List<ProgrammerFileHeader>(0);
            }

            // The key plan object from the request context is reused and changed in place, so the
            // caller's context also sees SourceProgrammer set to unknown.
            var vKeyPlan = ((LoadKeyPlanContentContext)task.Context).KeyPlan;
            vKeyPlan.SourceProgrammer = ProgrammerModel.Unkown;
            executedEventArgs = new KeyPlanContentLoadedEventArgs
            {
                LoadedFileHeaders = vProgrammerFileHeaderList,
                ParentKeyPlan = vKeyPlan
            };

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<KeyPlanContentLoadedEventArgs, LoadKeyPlanContentResult>(
                                                 task,
                                                 ref executedEventArgs,
                                                 LoadKeyPlanContentResult.Completed,
                                                 LoadKeyPlanContentResult.ExecutionFailed,
                                                 Map(Job.JobAbortReason.NoCfCardInserted, LoadKeyPlanContentResult.ProgrammerNotAvailable),
                                                 Map(Job.JobAbortReason.InvalidCfCardInserted, LoadKeyPlanContentResult.InvalidMemoryCardInserted),
                                                 Map(Job.JobAbortReason.RemoteDataNotFound, LoadKeyPlanContentResult.KeyplanNotFound));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out ActuatorInfosLoadedEventArgs executedEventArgs)
        {
            // The list exists even on failure, so callers always get a non-null list, empty if the
            // upload failed.
            executedEventArgs = new ActuatorInfosLoadedEventArgs
            {
                // Empty if uploading has failed
                LoadedFileHeaders = new List<ProgrammerFileHeader>()
            };

            // Get the result files from the correct job
            var vUploadSeveralJob = task.JobWithResult as JobFileUploadSeveral;
            if (vUploadSeveralJob != null)
            {
                var vLoadedFiles = vUploadSeveralJob.FilesUploaded;

                // ParentKeyPlan is set only when the upload job exists. Otherwise it stays null.
                executedEventArgs.ParentKeyPlan = new ProgrammerKeyPlan
                {
                    Name = vUploadSeveralJob.Keyplan,
                    SourceProgrammer = ProgrammerModel.Unkown
                };

                if (vLoadedFiles != null && vLoadedFiles.Length > 0)
                {
                    foreach (var vLoadedFile in vLoadedFiles)
                    {
                        // Info uploads are expected to return only FileActuatorInfo objects,
                        // because the request rewrote every type to an INFO type. Any other type
                        // would fail this cast, and the generic caller reports that as
                        // ExecutionFailed.
                        executedEventArgs.LoadedFileHeaders.Add(ToDetailedProgrammerFileHeader((FileActuatorInfo)vLoadedFile));
                    }
                }
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<ActuatorInfosLoadedEventArgs, LoadActuatorInfosResult>(
                                    task,
                                    ref executedEventArgs,
                                    LoadActuatorInfosResult.Completed,
                                    LoadActuatorInfosResult.ExecutionFailed,
                                    Map(Job.JobAbortReason.NoCfCardInserted, LoadActuatorInfosResult.ProgrammerNotAvailable),
                                    Map(Job.JobAbortReason.InvalidCfCardInserted, LoadActuatorInfosResult.InvalidMemoryCardInserted),
                                    Map(Job.JobAbortReason.RemoteDataNotFound, LoadActuatorInfosResult.ActuatorInfoNotAvailable),
                                    Map(Job.JobAbortReason.RemoteAccessDenied, LoadActuatorInfosResult.ActuatorInfoNotAvailable),
                                    Map(Job.JobAbortReason.FileError, LoadActuatorInfosResult.ActuatorInfoNotAvailable));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out FilesDownloadedEventArgs executedEventArgs)
        {
            var vJobWithResult = task.JobWithResult as JobFileDownloadSeveral;

            // Starts empty so that a task without a download job still gives a non-null list.
            var vDownloadedProgrammerFiles = new List<ProgrammerFileHeader>();

            if (vJobWithResult != null)
            {
                var vDownloadedFiles = vJobWithResult.DownloadedFiles;
                vDownloadedProgrammerFiles = new List<ProgrammerFileHeader>(vDownloadedFiles.Count);

                foreach (FileActuatorConfig vFile in vDownloadedFiles)
                {
                    vDownloadedProgrammerFiles.Add(new ProgrammerFileHeader
                    {
                        Name = vFile.FullFileName.Name,
                        DeviceId = Convert.ToUInt16(vFile.DeviceId),
                        FileKind = ToProgrammerFileKind(vFile.FileType),
                        FileType = (FileType)(byte)vFile.FileType,
                        KeyPlanName = vFile.Keyplan,
                        FileStatus = FileStatus.New,
                        Modified = vFile.Changed,
                        ConfigurationHash = vFile.ConfigurationHashAsInt,
                        ProgrammingMasterUid = new UID(vFile.LoginMaster.UidString),
                        ProgrammingMasterType = vFile.LoginMasterType,
                        Operator = vFile.Operator,
                        FileProtection = (FileProtection)(byte)vFile.FileProtection,
                        VirtualMaster = (VirtualMaster)(byte)vFile.VirtualMaster,
                        ActuatorVersion = vFile.Version == 3 ? 3 : 2
                    });
                }
            }

            // The parent key plan is taken from the first requested file, matching the single plan
            // the download was built with.
            var vRequestedFiles = (task.Context as DownloadFilesContext).ProgrammerFiles;

            var vRequestedKeyPlanName = vRequestedFiles == null || vRequestedFiles.Count == 0 ? null : vRequestedFiles[0].Header.KeyPlanName;

            executedEventArgs = new FilesDownloadedEventArgs
            {
                DownloadedProgrammerFiles = vDownloadedProgrammerFiles,
                ParentProgrammerKeyPlan = vRequestedKeyPlanName == null ? null : new ProgrammerKeyPlan
                {
                    Name = vRequestedKeyPlanName,
                    IsDefaultKeyPlan = vRequestedKeyPlanName == PDKeyplanInfo.DefaultKeyplanName,
                    SourceProgrammer = ProgrammerModel.Unkown
                }
            };

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<FilesDownloadedEventArgs, DownloadFilesResult>(
                                                task,
                                                ref executedEventArgs,
                                                DownloadFilesResult.Completed,
                                                DownloadFilesResult.ExecutionFailed,
                                                Map(Job.JobAbortReason.ProgrammingMasterNotPresent, DownloadFilesResult.ProgrammerNotAvailable),
                                                Map(Job.JobAbortReason.NoCfCardInserted, DownloadFilesResult.MemoryCardNotFound),
                                                Map(Job.JobAbortReason.InvalidCfCardInserted, DownloadFilesResult.InvalidMemoryCardInserted),
                                                Map(Job.JobAbortReason.RemoteDataNotFound, DownloadFilesResult.FilesToDownloadNotFound),
                                                Map(Job.JobAbortReason.NoData, DownloadFilesResult.FilesToDownloadNotFound));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out FilesUploadedEventArgs executedEventArgs)
        {
            var vRequestedFiles = (task.Context as UploadFilesContext).ProgrammerFiles;

            // Requested files are indexed by kind, key plan and file name, so that each uploaded
            // file can be paired with its request. If two requests share a key, the later one
            // overwrites the earlier.
            var vRequestedFilesDictionary = new Dictionary<FileKey, ProgrammerFileHeader>(vRequestedFiles == null ? 0 : vRequestedFiles.Count);

            if (vRequestedFiles != null)
            {
                foreach (var vRequestedFile in vRequestedFiles)
                {
                    vRequestedFilesDictionary[new FileKey(vRequestedFile)] = vRequestedFile;
                }
            }

            executedEventArgs = new FilesUploadedEventArgs
            {
                UploadedFiles = new List<UploadInfo>()
            };

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<FilesUploadedEventArgs, UploadFilesResult>(
                                                task,
                                                ref executedEventArgs,
                                                UploadFilesResult.Completed,
                                                UploadFilesResult.ExecutionFailed,
                                                Map(Job.JobAbortReason.ProgrammingMasterNotPresent, UploadFilesResult.ProgrammerNotAvailable),
                                                Map(Job.JobAbortReason.NoCfCardInserted, UploadFilesResult.MemoryCardNotFound),
                                                Map(Job.JobAbortReason.InvalidCfCardInserted, UploadFilesResult.InvalidMemoryCardInserted),
                                                Map(Job.JobAbortReason.RemoteDataNotFound, UploadFilesResult.FilesToUploadNotFound),
                                                Map(Job.JobAbortReason.RemoteAccessDenied, UploadFilesResult.FilesToUploadNotFound),
                                                Map(Job.JobAbortReason.FileError, UploadFilesResult.FilesToUploadNotFound));

            // Get the result files from the correct job
            var vUploadSeveralJob = task.JobWithResult as JobFileUploadSeveral;
            var vLoadedFiles = vUploadSeveralJob?.FilesUploaded;
            // An upload job without files leaves UploadedFiles empty but keeps the mapped result.
            if ((vLoadedFiles == null) || vLoadedFiles.Length == 0)
            {
                return;
            }

            // One ValidationResult collects the conversions of all files, and it is attached to
            // the args only at the end.
            ValidationResult vValidationResult = null;

            foreach (FileBase vLoadedFile in vLoadedFiles)
            {
                // Each file is converted on its own. A failing file is logged and skipped, and the
                // others still reach the caller.
                try
                {
                    ProgrammerFileHeader vRequestedProgrammerFile;
                    // It is possible that no requested file can be found, suppress compiler warning
                    vRequestedFilesDictionary.TryGetValue(new FileKey(vLoadedFile), out vRequestedProgrammerFile);

                    if (vLoadedFile is FileActuatorConfig)
                    {
                        var vActuatorConfigurationFile = SymelorFileHandler.TryConvertToDto<FileBase, ActuatorFile>(vLoadedFile, Compatibility.PD1364, ref vValidationResult);

                        // Only the last transfer info decides the status, serial number and
                        // firmware version. Earlier entries are history.
                        if (vActuatorConfigurationFile.TransferInfos != null && vActuatorConfigurationFile.TransferInfos.Count > 0)
                        {
                            var vLastTransferInfo = vActuatorConfigurationFile.TransferInfos[vActuatorConfigurationFile.TransferInfos.Count - 1];

                            switch (vLastTransferInfo.Status)
                            {
                                case TransferStatus.EloTransferStatusNew:
                                    vActuatorConfigurationFile.Header.FileStatus = FileStatus.New;
                                    break;
                                case TransferStatus.EloTransferStatusOk:
                                    vActuatorConfigurationFile.Header.FileStatus = FileStatus.ConfigOk;
                                    break;
                                case TransferStatus.EloTransferStatusUploadOk:
                                    vActuatorConfigurationFile.Header.FileStatus = FileStatus.UploadOk;
                                    break;
                                // Any other transfer status becomes Unknown rather than one of the
                                // known states.
                                default:
                                    vActuatorConfigurationFile.Header.FileStatus = FileStatus.Unknown;
                                    break;
                            }

                            vActuatorConfigurationFile.Header.SerialNumber = vLastTransferInfo.SerialNumber;
                            vActuatorConfigurationFile.Header.FirmwareVersion = vLastTransferInfo.FirmwareVersion;
                        }

                        // Convert user medias
                        if ((vActuatorConfigurationFile.Header != null) && (vActuatorConfigurationFile.Header.FileType == FileType.User))
                        {
                            foreach (var vMedia in vActuatorConfigurationFile.UserMedias)
                            {
                                // UIDs longer than three bytes are cut to their last three bytes.
                                // For example, the bytes 01 02 03 04 05 become 03 04 05. UIDs of
                                // three bytes or fewer are left as they are.
                                if ((vMedia.Uid != null) && (vMedia.Uid.Value != null) && (vMedia.Uid.Value.Length > 3))
                                {
                                    var vValue = vMedia.Uid.Value;
                                    var vLength = vValue.Length;
                                    vMedia.Uid = new UID(new byte[] { vValue[vLength - 3], vValue[vLength - 2], vValue[vLength - 1] });
                                }
                                // The UID type is set for every media, including those whose UID
                                // was not cut.
                                vMedia.UidType = vMedia.IsSymelorMedia ? UidType.UidProgrammingmedium : UidType.UidUsermedium;
                            }   // foreach User

                            // Convert master caring media
                            if (vActuatorConfigurationFile.Header.ProgrammingMasterType == ProgrammingMasterType.MasterMediaCaring)
                            {
                                foreach (var vMedia in vActuatorConfigurationFile.MasterMediaBs)
                                {
                                    if ((vMedia.Uid != null) && (vMedia.Uid.Value != null) && (vMedia.Uid.Value.Length > 3))
                                    {
                                        var vValue = vMedia.Uid.Value;
                                        var vLength = vValue.Length;
                                        vMedia.Uid = new UID(new byte[] { vValue[vLength - 3], vValue[vLength - 2], vValue[vLength - 1] });
                                    }
                                }   // foreach master media
                            }   // caring master
                        }   // user or master file

                        // Map Config or Summary File Type to SeparateLoginOfProgrammingMaster
                        if (vLoadedFile is FileActuatorExosVNetConfig)
                        {
                            vActuatorConfigurationFile.AccessMode = AccessMode.SeparateLoginOfProgrammingMaster;
                        }

                        // For actuator time profile the version is not defined in the actuator config file on the PD.
                        // Set it accordingly to the version of the header
                        if ((vActuatorConfigurationFile.TimeProfiles != null) && (vActuatorConfigurationFile.TimeProfiles.Count > 0))
                        {
                            // A TargetVersion of 3 means B4 and anything else means Current.
                            // Profiles that already have a known version keep it.
                            SystemVersion vSystemVersion = vActuatorConfigurationFile.Header.TargetVersion == 3 ? SystemVersion.B4 : SystemVersion.Current;
                            foreach (var vTimeProfile in vActuatorConfigurationFile.TimeProfiles)
                            {
                                if (vTimeProfile.Version == SystemVersion.Unknown)
                                {
                                    vTimeProfile.Version = vSystemVersion;
                                }
                            }
                        }

                        // A time mode that the enum does not define would be passed on as an
                        // undefined value, so it is replaced with AlwaysActive.
                        if (vActuatorConfigurationFile.LockerLock != null && !Enum.IsDefined(typeof(LockerlockTimeMode), vActuatorConfigurationFile.LockerLock.TimeMode))
                        {
                            vActuatorConfigurationFile.LockerLock.TimeMode = LockerlockTimeMode.AlwaysActive;
                        }

                        executedEventArgs.UploadedFiles.Add(new UploadInfo
                        {
                            UploadedActuatorConfigurationFile = vActuatorConfigurationFile,
                            RequestedProgrammerFile = vRequestedProgrammerFile
                        });
                    }
                    else if (vLoadedFile is FileActuatorTraceback)
                    {
                        var vTraceback = SymelorFileHandler.TryConvertToDto<FileBase, ActuatorTraceback>(vLoadedFile, Compatibility.PD1364, ref vValidationResult);
                        // Only headers of type Traceback are adjusted. Other tracebacks are added
                        // as converted.
                        if ((vTraceback != null) && (vTraceback.Header != null) && (vTraceback.Header.FileType == FileType.Traceback))
                        {
                            foreach (var vEntry in vTraceback.Entries)
                            {
                                // UIDs are cut to the last three bytes in the same way as for the
                                // user media above.
                                if ((vEntry.Uid != null) && (vEntry.Uid.Value != null) && (vEntry.Uid.Value.Length > 3))
                                {
                                    var vValue = vEntry.Uid.Value;
                                    var vLength = vValue.Length;
                                    vEntry.Uid = new UID(new byte[] { vValue[vLength - 3], vValue[vLength - 2], vValue[vLength - 1] });
                                }
                            }

                            // Elostar files use another detection mechanism for the media type "User Without Symelor Code"
                            var vTracebackElostar = vLoadedFile as FileActuatorElostarTraceback;
                            // The entry index follows the device traceback order. This assumes
                            // that Entries and Traceback have the same length and order.
                            var vIndex = 0;
                            foreach (PdTracebackEntry vItem in vTracebackElostar.Traceback)
                            {
                                if (vItem.CausingMedia.MediaType == Kabafile.Domain.Media.MediaTypes.UserWhithoutSymelorCode)
                                {
                                    vTraceback.Entries[vIndex].Source = ActuatorTracebackSource.UserMediaClassicWithoutEncryption;
                                }
                                ++vIndex;
                            }
                        }
                        executedEventArgs.UploadedFiles.Add(new UploadInfo
                        {
                            UploadedTraceBackFile = vTraceback,
                            RequestedProgrammerFile = vRequestedProgrammerFile
                        });
                    }
                }
                catch (Exception vEx1)
                {
                    // Errors are logged and the file is dropped from UploadedFiles. The overall
                    // result stays as mapped above.
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), LogLevel.ERROR, vEx1);
                }
            }   // foreach LoadedFile

            // Map validation result
            executedEventArgs.ValidationResult = vValidationResult;
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out FilesDeletedEventArgs executedEventArgs)
        {
            // The parent key plan from the request is changed in place and returned, so the
            // caller's context also sees SourceProgrammer set to unknown.
            var vParentProgrammerKeyPlan = (task.Context as DeleteFilesContext).ParentProgrammerKeyPlan;

            vParentProgrammerKeyPlan.SourceProgrammer = ProgrammerModel.Unkown;

            executedEventArgs = new FilesDeletedEventArgs
            {
                ParentProgrammerKeyPlan = vParentProgrammerKeyPlan
            };

            // Get the result files from the correct job
            var vJobWithResult = task.JobWithResult as JobFileDelete;
            if (vJobWithResult != null)
            {
                // Only the files the job reports as deleted are listed, and they carry no extended
                // fields.
                executedEventArgs.DeletedProgrammerFiles = ToProgrammerFileHeaders(vJobWithResult.DeletedFiles);
            }
            else
            {
                executedEventArgs.DeletedProgrammerFiles = new List<ProgrammerFileHeader>();
            }

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<FilesDeletedEventArgs, DeleteFilesResult>(
                                                task,
                                                ref executedEventArgs,
                                                DeleteFilesResult.Completed,
                                                DeleteFilesResult.ExecutionFailed,
                                                Map(Job.JobAbortReason.NoCfCardInserted, DeleteFilesResult.ProgrammerNotAvailable),
                                                Map(Job.JobAbortReason.InvalidCfCardInserted, DeleteFilesResult.InvalidMemoryCardInserted),
                                                Map(Job.JobAbortReason.RemoteDataNotFound, DeleteFilesResult.FilesToDeleteNotFound));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out FileExportedEventArgs executedEventArgs)
        {
            // The header object from the request is returned and its FileStatus is changed in
            // place.
            executedEventArgs = new FileExportedEventArgs
            {
                FileHeader = (task.Context as ExportFileContext).ProgrammerFile
            };

            // Success marks the header ConfigOk. Any other state clears the status to null, so a
            // stale status from the request is not kept.
            executedEventArgs.FileHeader.FileStatus = task.State == Job.JobState.Executed ? FileStatus.ConfigOk : (FileStatus?)null;

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<FileExportedEventArgs, ExportFileResult>(
                                                task,
                                                ref executedEventArgs,
                                                ExportFileResult.Completed,
                                                ExportFileResult.ExecutionFailed,
                                                Map(Job.JobAbortReason.ProgrammingMasterNotPresent, ExportFileResult.ProgrammerNotAvailable),
                                                Map(Job.JobAbortReason.Busy, ExportFileResult.ActuatorNotAvailable),
                                                Map(Job.JobAbortReason.RemoteDataNotFound, ExportFileResult.ActuatorNotAvailable),
                                                Map(Job.JobAbortReason.RemoteLoginFailed, ExportFileResult.ActuatorNotAccessable),
                                                Map(Job.JobAbortReason.IncompatibleHardware, ExportFileResult.ActuatorNotSupported),
                                                Map(Job.JobAbortReason.RemoteCommunicationError, ExportFileResult.ActuatorCommunicationError),
                                                Map(Job.JobAbortReason.FileError, ExportFileResult.ExportFileFailed),
                                                Map(Job.JobAbortReason.ActuatorConfigurationError, ExportFileResult.ExportFileFailed),
                                                Map(Job.JobAbortReason.ElostarNotAvailable, ExportFileResult.ExportToActuatorFailedElostarNotAvailable),
                                                Map(Job.JobAbortReason.ElolegicNotAvailable, ExportFileResult.ExportToActuatorFailedElolegicNotAvailable),
                                                Map(Job.JobAbortReason.IncompatibleFirmware, ExportFileResult.ExportFileFailed),
                                                Map(Job.JobAbortReason.MasterMismatch, ExportFileResult.ExportToActuatorFailedMastersDoesNotFit),
                                                Map(Job.JobAbortReason.VirtualMasterNameConflict, ExportFileResult.ExportToActuatorFailedMastersDoesNotFit),
                                                Map(Job.JobAbortReason.PartialStructuresNotSuppported, ExportFileResult.ExportToActuatorFailedPartialStructuresNotSupported));
        }

        /// <summary>
        /// Creates the executed event argument from the task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        static void CreateExecutedEventArgs(Task task, out FileImportedEventArgs executedEventArgs)
        {
            // The context is cast directly, so this reader applies only to tasks built from
            // ImportFileContext.
            var vOriginContext = (ImportFileContext)task.Context;

            ProgrammerFileHeader vImportedFile;
            if (task.State == Job.JobState.Executed)
            {
                // The header is built without extended information. UploadOk marks it as freshly
                // read from the actuator.
                vImportedFile = ToProgrammerFileHeader(((JobRemoteImport)task.JobWithResult).FileInfo, false);
                vImportedFile.FileStatus = FileStatus.UploadOk;
            }
            else
            {
                // On failure an empty header still reports the requested kind, so the caller knows
                // what was attempted.
                vImportedFile = new ProgrammerFileHeader
                {
                    FileKind = vOriginContext.FileKind
                };
            }

            // The key plan always comes from the request, not from the device file info.
            vImportedFile.KeyPlanName = vOriginContext.KeyPlan.Name;
            // The size is always cleared, even when the device reported one.
            vImportedFile.FileSize = null;

            executedEventArgs = new FileImportedEventArgs
            {
                FileHeader = vImportedFile
            };

            // Map all abort reasons to the specific result code - do not specify job abort reasons of another specific result
            executedEventArgs.SpecificResult = MapResultAndSetGeneralResult<FileImportedEventArgs, ImportFileResult>(
                                                task,
                                                ref executedEventArgs,
                                                ImportFileResult.Completed,
                                                ImportFileResult.ExecutionFailed,
                                                Map(Job.JobAbortReason.ProgrammingMasterNotPresent, ImportFileResult.ProgrammerNotAvailable),
                                                Map(Job.JobAbortReason.NoCfCardInserted, ImportFileResult.MemoryCardNotFound),
                                                Map(Job.JobAbortReason.InvalidCfCardInserted, ImportFileResult.MemoryCardNotSupported),
                                                Map(Job.JobAbortReason.Busy, ImportFileResult.ActuatorConfigurationFileNotFound),
                                                Map(Job.JobAbortReason.RemoteDataNotFound, vOriginContext.FileKind == ProgrammerFileKind.ActuatorTraceback ? ImportFileResult.ActuatorTracebackNotFound : ImportFileResult.ActuatorConfigurationFileNotFound),
                                                Map(Job.JobAbortReason.RemoteLoginFailed, ImportFileResult.ActuatorConfigurationFileNotFound),
                                                Map(Job.JobAbortReason.IncompatibleHardware, ImportFileResult.ActuatorConfigurationFileNotFound),
                                                Map(Job.JobAbortReason.RemoteCommunicationError, ImportFileResult.ActuatorCommunicationError),
                                                Map(Job.JobAbortReason.FileError, ImportFileResult.ActuatorConfigurationFileNotFound),
                                                Map(Job.JobAbortReason.ElostarNotAvailable, ImportFileResult.ImportFromActuatorFailedElostarNotAvailable),
                                                Map(Job.JobAbortReason.ElolegicNotAvailable, ImportFileResult.ImportFromActuatorFailedElolegicNotAvailable),
                                                Map(Job.JobAbortReason.PartialStructuresNotSuppported, ImportFileResult.ImportFromActuatorFailedPartialStructuresNotSupported));
        }

        /// <summary>
        /// Maps the job abort reason to a given specific result.
        /// </summary>
        /// <typeparam name="TSpecificResult">The type of the specific result.</typeparam>
        /// <param name="jobAbortReason">The job abort reason.</param>
        /// <param name="specificResult">The specific result.</param>
        /// <returns></returns>
        private static ResultMapping<TSpecificResult> Map<TSpecificResult>(
            Job.JobAbortReason jobAbortReason,
            TSpecificResult specificResult)
        {
            // Pairs are looked up in order of the params array, and the first pair whose abort
            // reason matches wins.
            var pResultMapping = new ResultMapping<TSpecificResult>
            {
                JobAbortReason = jobAbortReason,
                SpecificResult = specificResult
            };
            return pResultMapping;
        }

        /// <summary>
        /// Maps the job abort reason to a given specific result.
        /// </summary>
        /// <typeparam name="TExecutedEventArgs">The type of the executed event arguments.</typeparam>
        /// <typeparam name="TSpecificResult">The type of the specific result.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        /// <param name="successful">The successful.</param>
        /// <param name="generalError">The general error.</param>
        /// <param name="abortReason_SpecificResult_Pairs">The abort reason specific result pairs.</param>
        /// <returns></returns>
        static TSpecificResult MapResultAndSetGeneralResult<TExecutedEventArgs, TSpecificResult>(
            Task task,
            ref TExecutedEventArgs executedEventArgs,
            TSpecificResult successful,
            TSpecificResult generalError,
            params ResultMapping<TSpecificResult>[] abortReason_SpecificResult_Pairs)
            where TExecutedEventArgs : ExecutedEventArgs, new()
        {
            // Readers that found nothing to return pass null. A default instance is created here
            // so the caller can always set SpecificResult.
            if (executedEventArgs == null)
            {
                executedEventArgs = new TExecutedEventArgs();
            }

            TSpecificResult vSpecificResult;
            var vSpecificErrorOccured = false;
            string vMessage = null;
            // When there is no exception, JobWithResult must be non-null. Its AbortReason is read
            // below without a check.
            Job vJob = task.JobWithResult;

            var vTaskException = task.ExecutionException;

            // Special handling of any kind of exception - there can be an abort reason available
            if ((vTaskException != null) && !(vTaskException is MasterInsertionException))
            {
                if (vTaskException is ConnectException)
                {
                    executedEventArgs.GeneralResult = ExecutionResult.Unconnected;
                    // The connect reason enum becomes the message text.
                    executedEventArgs.Message = ((ConnectException)vTaskException).Reason.ToString();
                }
                else if (vTaskException is ConnectionLostException)
                {
                    executedEventArgs.GeneralResult = ExecutionResult.ConnectionLost;
                    executedEventArgs.Message = ((ConnectionLostException)vTaskException).Reason.ToString();
                }
                else if (vTaskException is JobException)
                {
                    // Internal SmartCom error - not by user
                    executedEventArgs.GeneralResult = ExecutionResult.ExecutionFailed;
                    var vJobException = (JobException)vTaskException;
                    // The message names the job type and its abort reason, to help locate the job
                    // that could not be prepared.
                    executedEventArgs.Message = "Could not prepare SmartCom job of type " + vJobException.Job.GetType() + ", Abort Reason: " + vJobException.Job.AbortReason;
                }
                else
                {
                    // Internal SmartCom error - not by user
                    executedEventArgs.GeneralResult = ExecutionResult.ExecutionFailed;
                    // Other exceptions report only the stack trace as the message.
                    executedEventArgs.Message = vTaskException.StackTrace;
                }
                return generalError;
            }

            var vJobAbortReason = vJob.AbortReason;
            // Map success
            if (vJobAbortReason == Job.JobAbortReason.JobNotAborted)
            {
                // A job that was not aborted always maps to success, whatever the pairs say.
                vSpecificResult = successful;
            }
            else
            {
                // If there is an execution exception, the abort reason can not be correct
                if ((vTaskException is MasterInsertionException))
                {
                    vJobAbortReason = Job.JobAbortReason.ProgrammingMasterNotPresent;
                }

                // Map error
                vSpecificResult = generalError;
                // Reasons that no pair lists keep generalError, and the general result is then
                // derived from the abort reason in SetGeneralResult.
                for (var vIndexResultPairs = 0; vIndexResultPairs < abortReason_SpecificResult_Pairs.Length; vIndexResultPairs++)
                {
                    if (vJobAbortReason == abortReason_SpecificResult_Pairs[vIndexResultPairs].JobAbortReason)
                    {
                        vSpecificErrorOccured = true;
                        vSpecificResult = abortReason_SpecificResult_Pairs[vIndexResultPairs].SpecificResult;
                        break;
                    }
                }
            }

            // Always set general result
            SetGeneralResult(executedEventArgs, vJob, vSpecificErrorOccured, vMessage);

            return vSpecificResult;
        }

        #endregion

        #region Common

        /// <summary>
        /// Sets the general result.
        /// </summary>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        /// <param name="job">The job.</param>
        /// <param name="isSpecificError">If set to <c>true</c> is specific error.</param>
        static void SetGeneralResult(ExecutedEventArgs executedEventArgs, Job job, bool isSpecificError)
        {
            // Passing a null message means that only failure branches fill in a text.
            SetGeneralResult(executedEventArgs, job, isSpecificError, null);
        }

        /// <summary>
        /// Sets the general result.
        /// </summary>
        /// <param name="executedEventArgs">The executed event arguments.</param>
        /// <param name="job">The job.</param>
        /// <param name="isSpecificError">If set to <c>true</c> is specific error.</param>
        /// <param name="message">Message describing the reason. Can be null (in default case)</param>
        static void SetGeneralResult(
            ExecutedEventArgs executedEventArgs,
            Job job,
            bool isSpecificError,
            string message)
        {
            ExecutionResult vExecutionResult;
            if (isSpecificError)
            {
                // With a specific error the abort reason is not looked at, and the message stays
                // as passed in.
                vExecutionResult = ExecutionResult.SpecificError;
            }
            else
            {
                // Mapping analog to master info monitor class
                switch (job.AbortReason)
                {
                    case Job.JobAbortReason.JobNotAborted:
                        // Success keeps the message passed in, which is null when called from the
                        // mapping.
                        vExecutionResult = ExecutionResult.Connected;
                        break;
                    case Job.JobAbortReason.JobCanceled:
                    case Job.JobAbortReason.UserAborted:
                        // A cancellation by the job or by the user leaves the message as passed
                        // in.
                        vExecutionResult = ExecutionResult.ExecutionCanceled;
                        break;
                    case Job.JobAbortReason.RemoteLoginFailed:
                        // A failed remote login is reported as a lost connection, with the abort
                        // reason name as the message.
                        vExecutionResult = ExecutionResult.ConnectionLost;
                        message = job.AbortReason.ToString();
                        break;
                    case Job.JobAbortReason.TransmissionError:  // Hint to user: check cable connection
                        vExecutionResult = ExecutionResult.ConnectionLost;
                        message = job.AbortReason.ToString();
                        break;
                    case Job.JobAbortReason.ParameterError:
                    case Job.JobAbortReason.LocalPathNotFound:
                    case Job.JobAbortReason.LocalExecutionDenied:
                    case Job.JobAbortReason.AnyReason:
                        vExecutionResult = ExecutionResult.ExecutionFailed;
                        message = job.AbortReason.ToString();
                        break;
                    // Internal SmartCom error - do not specify
                    case Job.JobAbortReason.CommunicationAborted:
                    case Job.JobAbortReason.NoValidMedia:
                    case Job.JobAbortReason.DataNotInterpretable:
                    case Job.JobAbortReason.NoUsableSegment:
                    case Job.JobAbortReason.SegmentUnderCharged:
                    case Job.JobAbortReason.UndefinedFailure:
                    case Job.JobAbortReason.OksFrameNotProcessed:
                        vExecutionResult = ExecutionResult.ExecutionFailed;
                        message = job.AbortReason.ToString();
                        break;
                    default:
                        // Any abort reason not listed above is also ExecutionFailed, with its name
                        // as the message.
                        vExecutionResult = ExecutionResult.ExecutionFailed;
                        message = job.AbortReason.ToString();
                        break;
                }
            }


            executedEventArgs.GeneralResult = vExecutionResult;
            executedEventArgs.Message = message;
            return;
        }

        /// <summary>
        /// Key used to pair uploaded files with their requests. Two files match when kind, key plan
        /// name and name are all equal. The names are compared case-sensitively, as the default
        /// string equality does.
        /// </summary>
        private struct FileKey
        {
            public ProgrammerFileKind FileKind;
            public string KeyPlanName;
            public string Name;

            public FileKey(ProgrammerFileHeader programmerFileHeader)
            {
                FileKind = programmerFileHeader.FileKind;
                KeyPlanName = programmerFileHeader.KeyPlanName;
                Name = programmerFileHeader.Name;
            }

            public FileKey(FileBase file)
            {
                // ToProgrammerFileKind throws for RES and PD_DIR types, so building a key from
                // such a file throws.
                FileKind = ToProgrammerFileKind(file.FileType);
                KeyPlanName = file.Keyplan;
                Name = file.FullFileName.Name;
            }
        }

        /// <summary>
        /// Pair of a job abort reason and the specific result it is mapped to.
        /// </summary>
        /// <typeparam name="TSpecificResult">The type of the specific result.</typeparam>
        private struct ResultMapping<TSpecificResult>
        {
            public Job.JobAbortReason JobAbortReason;
            public TSpecificResult SpecificResult;
        }

        #endregion

        #region Job Parameter

        /// <summary>
        /// Adds a job to get a string parameter.
        /// </summary>
        /// <param name="jobList">The job list.</param>
        /// <param name="parameter">The parameter.</param>
        static void AddJobParamGet(List<Job> jobList, JobParam.StringParam parameter)
        {
            jobList.Add(new JobParamGetString(JobParam.SourceType.GeneralParameterPool, parameter));
        }

        /// <summary>
        /// Adds a job to get a byte parameter.
        /// </summary>
        /// <param name="jobList">The job list.</param>
        /// <param name="parameter">The parameter.</param>
        static void AddJobParamGet(List<Job> jobList, JobParam.ByteParam parameter)
        {
            jobList.Add(new JobParamGetByte(JobParam.SourceType.GeneralParameterPool, parameter));
        }

        /// <summary>
        /// Adds a job to get a uint parameter.
        /// </summary>
        /// <param name="jobList">The job list.</param>
        /// <param name="parameter">The parameter.</param>
        static void AddJobParamGet(List<Job> jobList, JobParam.UintParam parameter)
        {
            jobList.Add(new JobParamGetUint(JobParam.SourceType.GeneralParameterPool, parameter));
        }

        /// <summary>
        /// Adds the job parameter set.
        /// </summary>
        /// <param name="jobList">The job list.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        static void AddJobParamSet(List<Job> jobList, JobParam.ByteParam parameter, int value)
        {
            // Convert.ToByte throws OverflowException for values outside 0–255.
            jobList.Add(new JobParamSetByte(JobParam.SourceType.GeneralParameterPool, parameter, Convert.ToByte(value)));
        }

        /// <summary>
        /// Adds the job parameter set.
        /// </summary>
        /// <param name="jobList">The job list.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        static void AddJobParamSet(List<Job> jobList, JobParam.ByteParam parameter, DayOfWeek value)
        {
            // Sends the numeric value of the enum, 0 = Sunday through 6 = Saturday.
            jobList.Add(new JobParamSetByte(JobParam.SourceType.GeneralParameterPool, parameter, Convert.ToByte(value)));
        }

        /// <summary>
        /// Gets the string read by the job with the given number.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="jobNumber">The job number.</param>
        /// <returns>The read string, or null if the job does not exist or reads no string.</returns>
        static string GetStringOutOfTask(Task task, int jobNumber)
        {
            // A position past the end gives null instead of throwing, so a shorter task than
            // expected reads the missing values as defaults.
            if (jobNumber >= task.Jobs.Length)
            {
                return null;
            }
            // A job of another type at this position also gives null. This happens when the order
            // of the loader jobs changes.
            var vJob = task.Jobs[jobNumber] as JobParamGetString;
            if (vJob != null)
            {
                return vJob.ReadString;
            }
            return null;
        }

        /// <summary>
        /// Gets the uint read by the job with the given number.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="jobNumber">The job number.</param>
        /// <returns>The read value, or 0 if the job does not exist or reads no uint.</returns>
        static uint GetUInt32OutOfTask(Task task, int jobNumber)
        {
            // A missing job or a job of another type gives 0. For the power-off position, 0 then
            // reads back as "never".
            if (jobNumber >= task.Jobs.Length)
            {
                return 0;
            }
            var vJob = task.Jobs[jobNumber] as JobParamGetUint;
            if (vJob != null)
            {
                return vJob.ReadUint;
            }
            return 0;
        }

        /// <summary>
        /// Gets the byte read by the job with the given number.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="jobNumber">The job number.</param>
        /// <returns>The read value, or 0 if the job does not exist or reads no byte.</returns>
        static byte GetByteOutOfTask(Task task, int jobNumber)
        {
            // A missing job or a job of another type gives 0. For the DST start month, 0 then
            // means no DST.
            if (jobNumber >= task.Jobs.Length)
            {
                return 0;
            }
            var vJob = task.Jobs[jobNumber] as JobParamGetByte;
            if (vJob != null)
            {
                return vJob.ReadByte;
            }
            return 0;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Converts the programmer file kind to file types.
        /// </summary>
        /// <param name="fileKind">The file kind.</param>
        /// <param name="compatibility">The compatibility attribute for masterkey technology</param>
        /// <returns></returns>
        static enumFILETYPE[] ToFileTypes(ProgrammerFileKind fileKind, CompatibilityAttribute compatibility)
        {
            // Each technology yields exactly one type. A configuration-file kind gives the config
            // type, and every other kind, including Unknown, gives the traceback type.
            if (compatibility is ElostarCompatibleAttribute)
            {
                switch (fileKind)
                {
                    case ProgrammerFileKind.ActuatorConfigurationFile:
                        return new enumFILETYPE[] { enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG };
                    default:
                        return new enumFILETYPE[] { enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK };
                }
            }
            if (compatibility is ElolegicCompatibleAttribute)
            {
                switch (fileKind)
                {
                    case ProgrammerFileKind.ActuatorConfigurationFile:
                        return new enumFILETYPE[] { enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG };
                    default:
                        return new enumFILETYPE[] { enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK };
                }
            }
            // An unrecognized compatibility gives a one-element array holding the default enum
            // value, never an empty array, so indexing [0] still works.
            return new enumFILETYPE[1];
        }

        /// <summary>
        /// Converts the file type to the programmer file kind.
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <returns></returns>
        static ProgrammerFileKind ToProgrammerFileKind(enumFILETYPE fileType)
        {
            switch (fileType)
            {
                // Summary, info, partial and ExosVN files are all shown as configuration files.
                // The real type stays available in FileType.
                case enumFILETYPE.FT_FILETYPE_UNKOWN:
                    return ProgrammerFileKind.Unknown;
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
                case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY:
                case enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY:
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO:
                case enumFILETYPE.FT_FILETYPE_ACT_EST_INFO:
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL:
                case enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL:
                case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
                    return ProgrammerFileKind.ActuatorConfigurationFile;
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK:
                case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK:
                    return ProgrammerFileKind.ActuatorTraceback;
                // These types can not be converted.
                case enumFILETYPE.FT_FILETYPE_ACT_RES:
                case enumFILETYPE.FT_FILETYPE_PD_DIR:
                    throw new ArgumentException("Unsupported file type " + fileType);
                default:
                    // Any type not listed above is treated as Unknown and does not throw.
                    return ProgrammerFileKind.Unknown;
            }
        }

        /// <summary>
        /// Converts PD file info to the file info class.
        /// </summary>
        /// <param name="pdFileInfo">The PD file info.</param>
        /// <param name="useExtendedInformation">Use the extended information of the PD file info object.</param>
        /// <returns></returns>
        public static ProgrammerFileHeader ToProgrammerFileHeader(PDFileInfo pdFileInfo, bool useExtendedInformation)
        {
            // Without a login master, the UID is null and the master type is Invalid.
            var vProgrammingMaster = pdFileInfo.LoginMaster;

            var vProgrammerFileHeader = new ProgrammerFileHeader
            {
                Name = pdFileInfo.LogicalName,
                FileName = pdFileInfo.FatName,
                FileSize = pdFileInfo.Size,
                DeviceId = Convert.ToUInt16(pdFileInfo.DeviceId),
                FileKind = ToProgrammerFileKind(pdFileInfo.Type),
                FileType = (FileType)(byte)pdFileInfo.Type,
                KeyPlanName = pdFileInfo.Keyplan,
                ProgrammingMasterUid = vProgrammingMaster == null ? null : new UID(vProgrammingMaster.UidString),
                ProgrammingMasterType = vProgrammingMaster == null ? ProgrammingMasterType.Invalid : pdFileInfo.LoginMasterType,
                ActuatorVersion = pdFileInfo.Version
            };

            if (useExtendedInformation)
            {
                vProgrammerFileHeader.Modified = pdFileInfo.Changed;
                vProgrammerFileHeader.ConfigurationHash = pdFileInfo.ConfigurationHashAsInt;
                // An empty operator from the device maps to null.
                vProgrammerFileHeader.Operator = pdFileInfo.Operator == "" ? null : pdFileInfo.Operator;
                vProgrammerFileHeader.FileProtection = (FileProtection)(byte)pdFileInfo.Protection;
                vProgrammerFileHeader.VirtualMaster = (VirtualMaster)(byte)pdFileInfo.VirtualMaster;
            }
            return vProgrammerFileHeader;
        }

        /// <summary>
        /// Converts PD file info to the file info class.
        /// </summary>
        /// <param name="pdFileInfo">The PD file info.</param>
        /// <returns></returns>
        static ProgrammerFileHeader ToDetailedProgrammerFileHeader(FileActuatorInfo pdFileInfo)
        {
            var vProgrammerFileHeader = new ProgrammerFileHeader
            {
                Name = pdFileInfo.FullFileName.Name,
                DeviceId = (ushort)pdFileInfo.DeviceId,
                ActuatorVersion = pdFileInfo.Version,
                FileKind = ProgrammerFileKind.ActuatorConfigurationFile,
                FileType = (FileType)(byte)pdFileInfo.FileType,
                Modified = pdFileInfo.Changed,
                FileProtection = pdFileInfo.FileProtection == enumFILE_PROTECTION.FT_FILE_ACCESS_RW ? FileProtection.NotProtected : FileProtection.ProtectedByDigitalSignature,
                KeyPlanName = pdFileInfo.Keyplan,
                ProgrammingMasterUid = new UID(pdFileInfo.LoginMaster.UidString),
                ProgrammingMasterType = pdFileInfo.LoginMasterType,
                Operator = pdFileInfo.Operator == "" ? null : pdFileInfo.Operator,
                ConfigurationHash = pdFileInfo.ConfigurationHashAsInt
            };
            // Virtual master values not listed below leave the property at its default.
            switch (pdFileInfo.VirtualMaster)
            {
                case enumVIRTUAL_MASTER.FT_VIRTUAL_MASTER_NONE:
                    vProgrammerFileHeader.VirtualMaster = VirtualMaster.None;
                    break;
                case enumVIRTUAL_MASTER.FT_VIRTUAL_MASTER_PD:
                    vProgrammerFileHeader.VirtualMaster = VirtualMaster.Programmer;
                    break;
                case enumVIRTUAL_MASTER.FT_VIRTUAL_MASTER_ACTUATOR:
                    vProgrammerFileHeader.VirtualMaster = VirtualMaster.Actuator;
                    break;
            }

            // Only the newest download status entry counts. With no entries the file is treated as
            // New.
            if (pdFileInfo.DownloadStatusList != null && pdFileInfo.DownloadStatusList.Count > 0)
            {
                var vDownloadStatus = pdFileInfo.DownloadStatusList[pdFileInfo.DownloadStatusList.Count - 1];
                // Other states, including CONFIG_ERROR, leave FileStatus unset.
                switch (vDownloadStatus.Status)
                {
                    case enumDNLD_STATUS.FT_DNLD_STATUS_CONFIG_OK:
                        vProgrammerFileHeader.FileStatus = FileStatus.ConfigOk;
                        break;
                    case enumDNLD_STATUS.FT_UPLD_STATUS_OK:
                        vProgrammerFileHeader.FileStatus = FileStatus.UploadOk;
                        break;
                    case enumDNLD_STATUS.FT_DNLD_STATUS_NEW:
                        vProgrammerFileHeader.FileStatus = FileStatus.New;
                        break;
                }
                // The device ID and version are taken from the status entry only after a
                // successful config or upload, and only when it reports a device ID. Otherwise the
                // file header values stay.
                if (vDownloadStatus.Status == enumDNLD_STATUS.FT_DNLD_STATUS_CONFIG_OK || vDownloadStatus.Status == enumDNLD_STATUS.FT_UPLD_STATUS_OK)
                {
                    if (vDownloadStatus.DeviceId != null)
                    {
                        vProgrammerFileHeader.DeviceId = (ushort)vDownloadStatus.DeviceId;
                        vProgrammerFileHeader.ActuatorVersion = vDownloadStatus.Version;
                    }
                }
                // After an upload or a config error, the hash from the file no longer describes
                // the actuator, so it is cleared to 0.
                if (vDownloadStatus.Status == enumDNLD_STATUS.FT_UPLD_STATUS_OK || vDownloadStatus.Status == enumDNLD_STATUS.FT_DNLD_STATUS_CONFIG_ERROR)
                {
                    vProgrammerFileHeader.ConfigurationHash = 0;    // no valid hash
                }
                if (vDownloadStatus.Battery != null)
                {
                    // The raw battery value is reduced to two levels: above 500 gives 90, and 500
                    // or below gives 10.
                    if ((int?)vDownloadStatus.Battery > 500)
                    {
                        vProgrammerFileHeader.BatteryLevel = 90;
                    }
                    else
                    {
                        vProgrammerFileHeader.BatteryLevel = 10;
                    }
                }
                // The serial number is copied from the latest status even when it is null.
                vProgrammerFileHeader.SerialNumber = vDownloadStatus.SerialNumber;
                if (vDownloadStatus.FirmwareVersion != null)
                {
                    // The minor part is padded to two digits. For example, version 1.5 becomes
                    // "1.05" and 2.12 becomes "2.12".
                    vProgrammerFileHeader.FirmwareVersion = String.Format("{0:0}.{1:00}", vDownloadStatus.FirmwareVersion.Major, vDownloadStatus.FirmwareVersion.Minor);
                }
            }
            else
            {
                vProgrammerFileHeader.FileStatus = FileStatus.New;
            }

            return vProgrammerFileHeader;
        }

        /// <summary>
        /// Converts a file header DTO to PD file info class.
        /// </summary>
        /// <param name="fileHeaders">The file headers.</param>
        /// <param name="loadOnlyHeaderInfo">True, if only header information is requested.</param>
        /// <returns></returns>
        private static PdFileInfoCollection ToPdFileInfoCollection(List<ProgrammerFileHeader> fileHeaders, bool loadOnlyHeaderInfo)
        {
            var vPDFileInfos = new PdFileInfoCollection();

            // A null list gives an empty collection, and the task creators treat that as "nothing
            // to do".
            if (fileHeaders == null)
            {
                return vPDFileInfos;
            }

            foreach (var vFileHeader in fileHeaders)
            {
                // The DTO FileType is cast straight to the device type, so both enums must share
                // their numeric values.
                var vFileType = (enumFILETYPE)vFileHeader.FileType;
                if (loadOnlyHeaderInfo)
                {
                    // For header-only loads, config, summary, information, hardware-specific and
                    // ExosVn files are requested as ELO info files. Partial, user, traceback and
                    // master media caring files are requested as EST info files. Other types keep
                    // the cast value.
                    switch (vFileHeader.FileType)
                    {
                        case FileType.ActuatorConfigurationFile:
                        case FileType.Summary:
                        case FileType.Information:
                        case FileType.HardwareSpecific:
                        case FileType.ExosVn:
                            vFileType = enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO;
                            break;
                        case FileType.Partial:
                        case FileType.User:
                        case FileType.Traceback:
                        case FileType.MasterMediaCaring:
                            vFileType = enumFILETYPE.FT_FILETYPE_ACT_EST_INFO;
                            break;
                    }
                }

                // Each entry carries its own key plan, although the upload job sends only the key
                // plan of the first file.
                vPDFileInfos.Add(new PDFileInfo(vFileHeader.KeyPlanName, vFileType, vFileHeader.Name));
            }

            return vPDFileInfos;
        }

        /// <summary>
        /// Converts a file header DTO to PD file info class.
        /// </summary>
        /// <param name="fileInfos">The file infos.</param>
        /// <returns></returns>
        private static List<ProgrammerFileHeader> ToProgrammerFileHeaders(PdFileInfoCollection fileInfos)
        {
            var vFileHeaders = new List<ProgrammerFileHeader>();

            if (fileInfos == null)
            {
                return vFileHeaders;
            }

            foreach (PDFileInfo vFileInfo in fileInfos)
            {
                // Only the key plan, kind, type and name are filled. Size, master and status stay
                // unset.
                vFileHeaders.Add(new ProgrammerFileHeader
                {
                    KeyPlanName = vFileInfo.Keyplan,
                    FileKind = ToProgrammerFileKind(vFileInfo.Type),
                    FileType = (FileType)(byte)vFileInfo.Type,
                    Name = vFileInfo.LogicalName
                });
            }

            return vFileHeaders;
        }

        /// <summary>
        /// Creates a actuator login master DTO out of a media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <returns></returns>
        public static ActuatorLoginMaster ToActuatorLoginMaster(Kabafile.Domain.Media media)
        {
            // A null media gives null. Otherwise the UID is rebuilt from its string form.
            return media == null ? null : new ActuatorLoginMaster((MediaTypeV3)media.MediaType, new UID(media.UidString), (MediaTechnologyV3)media.Technology);
        }

        #endregion
    }
}
