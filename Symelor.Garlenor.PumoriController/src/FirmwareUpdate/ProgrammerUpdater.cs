/*
 * Runs a programmer firmware update as an event-driven state machine. A public StartUpdate
 * overload loads or receives the firmware stream, language list and image list. StartUpdate then
 * picks an UpdatePart from which lists are null, builds the progress weight table, saves and turns
 * off the device manager's AutoConnect, and enters the step sequence. Connection, command and job
 * handlers then set State and call DoNextStep, which acts on it. On a failure, handlers usually
 * clear IsInFirmwareUpdateProcess, restore AutoConnect and raise FirmwareUpdated. Phase progress
 * is turned into an overall percentage from ProgressPart.
 */
namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    using Symelor.Garlenor.DTO.Programmer.Content;
    using Symelor.Garlenor.PumoriController.Communication;
    using Symelor.Garlenor.PumoriController.Device;
    using Symelor.Garlenor.PumoriController.Driver;
    using Symelor.Garlenor.PumoriController.EventArguments;
    using Symelor.Garlenor.PumoriController.Updating;
    using Symelor.Shared.Communication.Connection;
    using Symelor.Shared.Diagnostics;
    using Symelor.Shared.Drivers;
    using Symelor.Shared.Drivers.Usb.Ftdi;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    public partial class ProgrammerUpdater
    {
        /// <summary>
        /// Set by either StartUpdateInternal overload. The stream overload also rewinds it to
        /// position 0 before the run starts.
        /// </summary>
        Stream FirmwareStream;

        /// <summary>
        /// Raised from FireFirmwareUpdatingEvent with the phase and the overall percentage derived
        /// from ProgressPart.
        /// </summary>
        public event EventHandler<FirmwareUpdatingEventArgs> FirmwareUpdating;
        /// <summary>
        /// Raised when a run ends. It carries the mapped FirmwareUpdateResult together with the
        /// original command result.
        /// </summary>
        public event EventHandler<FirmwareUpdatedEventArgs> FirmwareUpdated;

        /// <summary>
        /// The device being updated. StartUpdate swaps it for the device manager's connected
        /// FtdiDevice instance when the serial numbers match.
        /// </summary>
        IDevice Device { get; set; }

        /// <summary>
        /// The device manager's AutoConnect value captured by StartUpdate before it forces
        /// AutoConnect to false. Ending paths write it back.
        /// </summary>
        bool AutoConnected { get; set; }

        /// <summary>
        /// Set only by the StartUpdate overload that takes settings. After languages or images are
        /// written, it chooses Step8 (clock) over Step9.
        /// </summary>
        bool SetClock { get; set; }

        ProgrammerSettings ProgrammerSettings { get; set; }

        List<ProgrammerLanguage> Languages { get; set; }

        /// <summary>
        /// Set only by the stream-based start. The file-based start leaves any earlier value.
        /// </summary>
        ProgrammerLanguage SelectedLanguage { get; set; }

        List<byte[]> Images { get; set; }

        /// <summary>
        /// Weight of each phase, in percent of the whole run. Every table built here sums to 100,
        /// so a finished last phase reports 100.
        /// </summary>
        Dictionary<UpdateStatus, int> ProgressPart { get; set; }

        /// <summary>
        /// Current step of the sequence. Each handler sets it before calling DoNextStep, which
        /// decides what to do from it.
        /// </summary>
        UpdateState State { get; set; }

        /// <summary>
        /// Which extra content follows the firmware. StartUpdate chooses it before any step runs.
        /// </summary>
        UpdatePart Update { get; set; }

        /// <summary>
        /// Closed and cleared in OnUpdateFinished whether the transfer succeeded or not.
        /// </summary>
        IDriver EmergencyDriver { get; set; }

        // ==============================================

        public ProgrammerUpdater()
        {
            // StartUpdate replaces Update and ProgressPart before any step runs. This default
            // table only weighs the Preparation events raised by StartUpdateInternal before
            // StartUpdate is reached.
            Update = UpdatePart.LanguagesAndImages;

            ProgressPart = new Dictionary<UpdateStatus, int>();

            // Total  1 -   4 =   3
            ProgressPart.Add(UpdateStatus.Preparation, 3);

            // Total  4 --  34 =  30
            ProgressPart.Add(UpdateStatus.Firmware, 30);

            // Total 34 --  39 =  5
            ProgressPart.Add(UpdateStatus.Restarting, 5);

            // Total 39 -- 89 =  50
            ProgressPart.Add(UpdateStatus.Languages, 50);

            // Total 89 -- 100 =  12
            ProgressPart.Add(UpdateStatus.Images, 12);
        }

        /// <summary>
        /// Reacts to CommunicationManager state changes according to State. On CommunicationActive,
        /// Step1 jumps to Step3, and Step6, Step7 and Step9 keep State and continue. On
        /// Disconnected, Step0 goes to Step1, Step1 goes to Step4, and Step6 ends the run with a
        /// connection error. Every acting branch unsubscribes before continuing, so one later event
        /// cannot run a step twice. Other combinations are ignored and the handler stays
        /// subscribed.
        /// </summary>
        void OnConnectionChanged(object sender, ConnectionStateEventArgs args)
        {
            switch (args.ConnectionState)
            {
                case ConnectionState.CommunicationActive:
                    switch (State)
                    {
                        case UpdateState.Step1:
                            CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChanged;
                            State = UpdateState.Step3;
                            // Active communication in Step1 moves on at Step3.
                            DoNextStep();
                            break;

                        case UpdateState.Step6:
                        case UpdateState.Step7:
                        case UpdateState.Step9:
                            CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChanged;
                            DoNextStep();
                            break;
                    }
                    break;

                case ConnectionState.Disconnected:
                    switch (State)
                    {
                        case UpdateState.Step0:
                            CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChanged;
                            State = UpdateState.Step1;
                            DoNextStep();
                            break;

                        // A disconnect while in Step1 moves on at Step4, where an active link
                        // would have gone to Step3.
                        case UpdateState.Step1:
                            CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChanged;
                            State = UpdateState.Step4;
                            DoNextStep();
                            break;

                        case UpdateState.Step6:
                            CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChanged;
                            CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                            FireFirmwareUpdatedEvent(FirmwareUpdateResult.ConnectionError, ResultCodes.CommandResult.CommunicationNotConnected);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// On success, the sequence continues at Step3. Any other result ends the run, mapped
        /// through GetResult, with the original code passed along.
        /// </summary>
        void OnSetParameterCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            if (args.Result == ResultCodes.CommandResult.Successful)
            {
                State = UpdateState.Step3;
                DoNextStep();
            }
            else
            {
                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(args.Result), args.Result);
            }
        }

        /// <summary>
        /// On success, CommunicationManager is reset before the sequence continues at Step4.
        /// Otherwise the run ends the same way as a failed parameter command.
        /// </summary>
        void OnStartFiremwareUpdateCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            if (args.Result == ResultCodes.CommandResult.Successful)
            {
                CommunicationManager.Instance.Reset();

                State = UpdateState.Step4;
                DoNextStep();
            }
            else
            {
                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(args.Result), args.Result);
            }
        }

        /// <summary>
        /// Progress of the firmware transfer within the Firmware phase. Values above 100 are capped
        /// in FireFirmwareUpdatingEvent.
        /// </summary>
        void OnUpdateInProgress(int progress)
        {
            FireFirmwareUpdatingEvent(UpdateStatus.Firmware, progress);
        }

        /// <summary>
        /// Called when the firmware transfer ends. On OK, it closes the emergency driver and either
        /// ends the run (UpdatePart.None) or sets the next State. It then waits for the device to
        /// restart, polls it until it reappears, and reconnects. Connection then resumes through
        /// OnConnectionChangedAfterFwUpdate. Every wait is a Thread.Sleep on the calling thread, so
        /// the call blocks for at least 3.2 seconds plus the polling time. Any other cause ends the
        /// run with UndefinedError.
        /// </summary>
        void OnUpdateFinished(UpdateStatusCode cause)
        {
            if (cause == UpdateStatusCode.OK)
            {
                // With the LanguagesAndImages table (Preparation 1, Firmware 32, Restarting 10),
                // this reports 10 * 10 / 100 = 1 plus an offset of 33, giving 34.
                FireFirmwareUpdatingEvent(UpdateStatus.Restarting, 10);

                if (EmergencyDriver != null)
                {
                    EmergencyDriver.Close();
                    EmergencyDriver = null;
                }

                // With UpdatePart.None nothing follows the firmware, so the run is reported
                // Successful right here, without the restart wait.
                switch (Update)
                {
                    case UpdatePart.None:
                        CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                        Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                        FireFirmwareUpdatedEvent(FirmwareUpdateResult.Successful, ResultCodes.CommandResult.Successful);
                        return;

                    case UpdatePart.LanguagesAndImages:
                    case UpdatePart.LanguagesOnly:
                        // Languages are written first when present. Step5 leads to the lock
                        // command, and its handler moves on to Step6.
                        State = UpdateState.Step5;
                        break;

                    case UpdatePart.ImagesOnly:
                        // With only images to write, the sequence goes straight to Step7.
                        State = UpdateState.Step7;
                        break;
                }

                // Four 800 ms pauses give 3.2 seconds of restart time, and each reports a
                // Restarting step from 10 to 40.
                Thread.Sleep(800);
                FireFirmwareUpdatingEvent(UpdateStatus.Restarting, 20);

                // Wait for FW-Updater restart...
                Thread.Sleep(800);
                FireFirmwareUpdatingEvent(UpdateStatus.Restarting, 30);

                Thread.Sleep(800);
                FireFirmwareUpdatingEvent(UpdateStatus.Restarting, 40);

                Thread.Sleep(800);
                // i counts poll passes. Each pass reports Restarting i * 5 + 50, so 50 through
                // 120; values of 100 and above are capped at 100 in FireFirmwareUpdatingEvent.
                int i = 0;
                bool connected;
                // Becomes true once an Open fails, meaning the device has dropped off during its
                // restart.
                bool firstRetryFailed = false;

                // For an FtdiDevice, the driver settings are switched to
                // ProgrammerDriver.FtdiSettings before the polling opens.
                if (Device is FtdiDevice)
                {
                    (Device.Driver as FtdiDriver).Settings = ProgrammerDriver.FtdiSettings;
                }

                // At most 15 passes. The loop breaks only on a successful Open after at least one
                // failed one. An Open that succeeds before any failure just waits 500 ms and polls
                // again. When the device never disappears, all 15 passes run and the code connects
                // anyway.
                while (i < 15)
                {
                    FireFirmwareUpdatingEvent(UpdateStatus.Restarting, i * 5 + 50);
                    i++;

                    connected = Device.Open();
                    if (connected)
                    {
                        // Each probe closes the device again, so the only open link afterwards is
                        // the one built by Connect.
                        Device.Close();
                        if (firstRetryFailed)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                    else
                    {
                        firstRetryFailed = true;
                        Thread.Sleep(500);
                    }
                }

                // Subscribes before Connect, so a CommunicationActive raised during Connect is not
                // missed. The handler unsubscribes itself on the first Active or Disconnected
                // event. A Disconnected event ends the run with a connection error.
                CommunicationManager.Instance.ConnectionStateChanged += OnConnectionChangedAfterFwUpdate;
                CommunicationManager.Instance.Connect(Device);
            }
            else
            {
                if (EmergencyDriver != null)
                {
                    EmergencyDriver.Close();
                    EmergencyDriver = null;
                }

                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(cause), ResultCodes.CommandResult.UndefinedError);
            }
        }

        /// <summary>
        /// DoNextStep continues with the State already set in OnUpdateFinished, which is Step5 or
        /// Step7. Other connection states are ignored, and the handler stays subscribed until one
        /// of the two cases arrives.
        /// </summary>
        void OnConnectionChangedAfterFwUpdate(object sender, ConnectionStateEventArgs args)
        {
            switch (args.ConnectionState)
            {
                case ConnectionState.CommunicationActive:
                    CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChangedAfterFwUpdate;
                    DoNextStep();
                    break;

                case ConnectionState.Disconnected:
                    CommunicationManager.Instance.ConnectionStateChanged -= OnConnectionChangedAfterFwUpdate;
                    CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                    Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;
                    FireFirmwareUpdatedEvent(FirmwareUpdateResult.ConnectionError, ResultCodes.CommandResult.CommunicationNotConnected);
                    break;
            }
        }

        /// <summary>
        /// Handles the result of the lock command from Step5. A failure is logged at Error level
        /// and a success at Detail level, but neither ends the run. Both move to Step6.
        /// </summary>
        void OnLockUserInterfaceCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            if (args.Result != ResultCodes.CommandResult.Successful)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "Step5: Error by locking the user interface. Error code: " + args.Result.ToString());
                }
            }
            else
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Detail, "Step5: User interface successfully locked.");
                }
            }

            // Weiter getz immer, damit updater starten kann!

            State = UpdateState.Step6;
            DoNextStep();
        }

        /// <summary>
        /// Job progress is weighted into the Languages phase of ProgressPart.
        /// </summary>
        void OnLanguagesWriting(object sender, JobExecutingEventArgs args)
        {
            FireFirmwareUpdatingEvent(UpdateStatus.Languages, args.Progress);
        }

        /// <summary>
        /// On success, the next step depends on the remaining work. With images still to write it
        /// goes to Step7; otherwise SetClock chooses Step8 over Step9. Any failure ends the run
        /// with the job's result.
        /// </summary>
        void OnLanguagesWritten(object sender, JobExecutedEventArgs args)
        {
            if (args.Result == ResultCodes.CommandResult.Successful)
            {
                if (Update == UpdatePart.LanguagesAndImages)
                {
                    State = UpdateState.Step7;
                }
                else if (SetClock)
                {
                    State = UpdateState.Step8;
                }
                else
                {
                    // Ab Version 2.05.00.02 ist kein clock mehr vorhanden.
                    State = UpdateState.Step9;
                }
                DoNextStep();
            }
            else
            {
                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(args.Result), args.Result);
            }
        }

        /// <summary>
        /// Job progress is weighted into the Images phase. This needs an Images entry in the
        /// current ProgressPart table.
        /// </summary>
        void OnImagesWriting(object sender, JobExecutingEventArgs args)
        {
            FireFirmwareUpdatingEvent(UpdateStatus.Images, args.Progress);
        }

        /// <summary>
        /// Images are the last content written, so success goes to the clock step (Step8) or
        /// straight to Step9, depending on SetClock.
        /// </summary>
        void OnImagesWritten(object sender, JobExecutedEventArgs args)
        {
            if (args.Result == ResultCodes.CommandResult.Successful)
            {
                if (SetClock)
                {
                    State = UpdateState.Step8;
                }
                else
                {
                    // Ab Version 2.05.00.02 ist kein clock mehr vorhanden.
                    State = UpdateState.Step9;
                }
                DoNextStep();
            }
            else
            {
                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(args.Result), args.Result);
            }
        }

        /// <summary>
        /// After the clock is set the sequence continues at Step9. A failed clock job ends the run
        /// with its result.
        /// </summary>
        void OnProgrammerClockSet(object sender, JobExecutedEventArgs args)
        {
            if (args.Result == ResultCodes.CommandResult.Successful)
            {
                State = UpdateState.Step9;
                DoNextStep();
            }
            else
            {
                CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
                Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

                FireFirmwareUpdatedEvent(GetResult(args.Result), args.Result);
            }
        }

        /// <summary>
        /// Last handler of a normal run. It disconnects, clears the update flag, restores
        /// AutoConnect and reports Successful.
        /// </summary>
        void OnResetCommandExecuted(object sender, CommandExecutedEventArgs args)
        {
            // Nach Reset die Communication schliessen, weil sonst
            // die müll-Kommunikation vom Flashing die Verbindung offen lässt
            // und dann das autoConnect wieder eine Communication baut.
            CommunicationManager.Instance.Disconnect();

            CommunicationManager.Instance.IsInFirmwareUpdateProcess = false;
            Pd1460DeviceManager.Instance.AutoConnect = AutoConnected;

            FireFirmwareUpdatedEvent(FirmwareUpdateResult.Successful, ResultCodes.CommandResult.Successful);
        }

        /// <summary>
        /// Turns a phase progress of 0 to 100 into an overall percentage. The progress is capped at
        /// 100 and scaled by the phase weight with integer division, then the weights of all
        /// earlier phases are added. For example, Languages at 50 with the LanguagesAndImages table
        /// gives 47 * 50 / 100 = 23, plus 1 + 32 + 10, which is 66. The status must have a key in
        /// ProgressPart, because the Dictionary indexer throws KeyNotFoundException for a missing
        /// key.
        /// </summary>
        private void FireFirmwareUpdatingEvent(UpdateStatus status, int progress)
        {
            progress = Math.Min(100, progress);

            int percent = (ProgressPart[status] * progress) / 100;

            // The offset is the sum of the weights of the phases before this one, in the order
            // Preparation, Firmware, Restarting, Languages, Images.
            switch (status)
            {
                case UpdateStatus.Firmware:
                    percent += ProgressPart[UpdateStatus.Preparation];
                    break;

                case UpdateStatus.Restarting:
                    percent += ProgressPart[UpdateStatus.Preparation] +
                               ProgressPart[UpdateStatus.Firmware];
                    break;

                case UpdateStatus.Languages:
                    percent += ProgressPart[UpdateStatus.Preparation] +
                               ProgressPart[UpdateStatus.Firmware] +
                               ProgressPart[UpdateStatus.Restarting];
                    break;

                // Images come after Languages, so the Languages share is part of the offset. When
                // ProgressPart has no Languages entry, as in the ImagesOnly table built by
                // StartUpdate, that share counts as 0.
                case UpdateStatus.Images:
                    percent += ProgressPart[UpdateStatus.Preparation] +
                               ProgressPart[UpdateStatus.Firmware] +
                               (ProgressPart.ContainsKey(UpdateStatus.Languages) ? ProgressPart[UpdateStatus.Languages] : 0) +
                               ProgressPart[UpdateStatus.Restarting];
                    break;
                // Preparation ends up here. It is the first phase, so it gets no offset.
                default:
                    break;
            }

            // With no subscriber, nothing is raised and the computed value is dropped.
            if (FirmwareUpdating != null)
            {
                FirmwareUpdating(this, new FirmwareUpdatingEventArgs(status, percent));
            }
        }

        private void FireFirmwareUpdatedEvent(FirmwareUpdateResult result, ResultCodes.CommandResult originalResult)
        {
            if (FirmwareUpdated != null)
            {
                FirmwareUpdated(this, new FirmwareUpdatedEventArgs(result, originalResult));
            }
        }

        /// <summary>
        /// Maps a transfer status code to a run result. Only OK becomes Successful; every other
        /// code, listed or not, becomes UnspecifiedError.
        /// </summary>
        private FirmwareUpdateResult GetResult(UpdateStatusCode statusCode)
        {
            switch (statusCode)
            {
                case UpdateStatusCode.OK:
                    return FirmwareUpdateResult.Successful;

                case UpdateStatusCode.ProgrammerNotFound:
                case UpdateStatusCode.UserCancelled:
                case UpdateStatusCode.PeerAbort:
                case UpdateStatusCode.DriverError:
                case UpdateStatusCode.IncompatibleFirmware:
                case UpdateStatusCode.FileNotAccessible:
                default:
                    return FirmwareUpdateResult.UnspecifiedError;
            }
        }

        /// <summary>
        /// Every command result, Successful included, maps to UnspecifiedError. Callers call it
        /// only on failure branches and pass the original code alongside, so the detail still
        /// reaches FirmwareUpdatedEventArgs.
        /// </summary>
        private FirmwareUpdateResult GetResult(ResultCodes.CommandResult commandResult)
        {
            switch (commandResult)
            {
                case ResultCodes.CommandResult.FileSystemReservedError1:
                case ResultCodes.CommandResult.FileSystemNotFormatted:
                case ResultCodes.CommandResult.FileSystemInvalidDirectory:
                case ResultCodes.CommandResult.FileSystemInvalidFileName:
                case ResultCodes.CommandResult.FileSystemFileOrDirectoryNotFound:
                case ResultCodes.CommandResult.FileSystemDuplicateName:
                case ResultCodes.CommandResult.FileSystemMemoryFull:
                case ResultCodes.CommandResult.FileSystemFileNotOpen:
                case ResultCodes.CommandResult.FileSystemEndOfFile:
                case ResultCodes.CommandResult.FileSystemReservedError2:
                case ResultCodes.CommandResult.FileSystemNotUsable:
                case ResultCodes.CommandResult.FileSystemFileAlreadyOpen:
                case ResultCodes.CommandResult.FileSystemAccessDenied:
                case ResultCodes.CommandResult.FileSystemDirectoryNotEmpty:
                case ResultCodes.CommandResult.FileSystemInitFunction:
                case ResultCodes.CommandResult.FileSystemCardRemoved:
                case ResultCodes.CommandResult.FileSystemInvalidDrive:
                case ResultCodes.CommandResult.FileSystemInvalidSector:
                case ResultCodes.CommandResult.FileSystemErrorReadingFromVolume:
                case ResultCodes.CommandResult.FileSystemErrorWritingToVolume:
                case ResultCodes.CommandResult.FileSystemInvalidMedia:
                case ResultCodes.CommandResult.FileSystemBusy:
                case ResultCodes.CommandResult.FileSystemWriteProtected:
                case ResultCodes.CommandResult.FileSystemInvalidFatType:
                case ResultCodes.CommandResult.FileSystemDriveTooSmall:
                case ResultCodes.CommandResult.FileSystemDriveTooLarge:
                case ResultCodes.CommandResult.FileSystemSectorSizeNotSupported:
                case ResultCodes.CommandResult.FileSystemPermissionDenied:
                case ResultCodes.CommandResult.FileSystemCommandExecuting:
                case ResultCodes.CommandResult.FileSystemFileAlreadyExists:
                case ResultCodes.CommandResult.FileOverviewUnspecifiedError:
                case ResultCodes.CommandResult.FileOverviewPermissionDenied:
                case ResultCodes.CommandResult.ImageResourcesIdTooLarge:
                case ResultCodes.CommandResult.ImageResourcesUnspecifiedError:
                case ResultCodes.CommandResult.TextResourcesUnspecifiedError:
                case ResultCodes.CommandResult.TextResourcesIdTooLarge:
                case ResultCodes.CommandResult.TextResourcesTextTooLong:
                case ResultCodes.CommandResult.ParameterUnspecifiedError:
                case ResultCodes.CommandResult.ParameterInvalidId:
                case ResultCodes.CommandResult.ParameterPermissionDenied:
                case ResultCodes.CommandResult.UnspecifiedError:
                case ResultCodes.CommandResult.FirmwarePermissionDenied:
                case ResultCodes.CommandResult.FirmwareProgrammerNotFound:
                case ResultCodes.CommandResult.FirmwareTimeOut:
                case ResultCodes.CommandResult.FirmwareUserCancelled:
                case ResultCodes.CommandResult.FirmwarePeerAbort:
                case ResultCodes.CommandResult.FirmwareDriverError:
                case ResultCodes.CommandResult.FirmwareIncompatible:
                case ResultCodes.CommandResult.FirmwareFileNotAccessible:
                case ResultCodes.CommandResult.ClockUnspecifiedError:
                case ResultCodes.CommandResult.ClockNotRunning:
                case ResultCodes.CommandResult.ClockPermissionDenied:
                case ResultCodes.CommandResult.RemoteActuatorBusy:
                case ResultCodes.CommandResult.RemoteActuatorCommunicationError:
                case ResultCodes.CommandResult.RemoteActuatorMaxNumberOfKeyPlansExceeded:
                case ResultCodes.CommandResult.RemoteActuatorInfoDataInvalid:
                case ResultCodes.CommandResult.RemoteActuatorUnspecifiedError:
                case ResultCodes.CommandResult.RemoteActuatorFileInvalid:
                case ResultCodes.CommandResult.RemoteActuatorMaxNumberOfActuatorFilesExceeded:
                case ResultCodes.CommandResult.RemoteActuatorFileIsReadOnly:
                case ResultCodes.CommandResult.RemoteActuatorTraceBackNotAvailable:
                case ResultCodes.CommandResult.RemoteActuatorInfoDataIncompatible:
                case ResultCodes.CommandResult.RemoteActuatorSpcInvalid:
                case ResultCodes.CommandResult.RemoteActuatorFileCounterOutOfDate:
                case ResultCodes.CommandResult.RemoteActuatorDeviceIdOrSerialNumberMismatch:
                case ResultCodes.CommandResult.RemoteActuatorNotCompatible:
                case ResultCodes.CommandResult.RemoteActuatorNotLoggedIn:
                case ResultCodes.CommandResult.Successful:
                case ResultCodes.CommandResult.UndefinedError:
                case ResultCodes.CommandResult.InvalidConfirmationStructure:
                case ResultCodes.CommandResult.InvalidIndicationStructure:
                case ResultCodes.CommandResult.StringNotZeroTerminated:
                case ResultCodes.CommandResult.CommunicationWrongCrc:
                case ResultCodes.CommandResult.CommunicationRetriesExceeded:
                case ResultCodes.CommandResult.CommunicationTimeoutExceeded:
                case ResultCodes.CommandResult.CommunicationInvalidValues:
                case ResultCodes.CommandResult.CommunicationNotConnected:
                default:
                    return FirmwareUpdateResult.UnspecifiedError;
            }
        }

        // ========================

        private void StartUpdateInternal(string firmwareFullFileName, IDevice device)
        {
            // Reported with the table that is current before StartUpdate rebuilds it, which is the
            // constructor's table on a fresh instance.
            FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 0);

            try
            {
                Stream fwStream;
                Stream imageStream;
                Stream resourceStream;
                Stream languageZip;

                // Splits the package file into separate streams for the firmware, images, text
                // resources and a language archive.
                ProgrammerPackage.LoadProgrammerPackage(firmwareFullFileName, out fwStream, out imageStream, out resourceStream, out languageZip);

                FirmwareStream = fwStream;
                // The firmware, resource and image streams are required. If any is missing, the
                // run ends as FileAccessError before AutoConnect or the device is touched, so
                // there is nothing to restore.
                if (FirmwareStream == null || resourceStream == null || imageStream == null)
                {
                    FireFirmwareUpdatedEvent(FirmwareUpdateResult.FileAccessError, ResultCodes.CommandResult.UndefinedError);
                    return;
                }

                // Whether these come back null decides the UpdatePart that StartUpdate picks.
                Languages = ProgrammerLanguage.LoadProgrammerLanguages(resourceStream);
                Images = ProgrammerImages.LoadProgrammerImages(imageStream);

                // With the constructor's Preparation weight of 3, this reports 3 * 20 / 100 = 0
                // after integer division.
                FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 20);
            }
            catch (Exception e)
            {
                // Any exception while loading the package is logged when logging is on and
                // reported as FileAccessError. Nothing else has changed yet.
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }
                FireFirmwareUpdatedEvent(FirmwareUpdateResult.FileAccessError, ResultCodes.CommandResult.UndefinedError);
                return;
            }

            // Device is assigned only after loading succeeds, so a failed load leaves the previous
            // Device in place.
            Device = device;

            StartUpdate();
        }

        /// <summary>
        /// Stream-based start with no validation. firmwareStream must be non-null and seekable,
        /// because its Position is set to 0. The lists are copied into new List instances, so later
        /// changes by the caller do not reach the run. A null list stays null and removes that part
        /// from the update.
        /// </summary>
        private void StartUpdateInternal(Stream firmwareStream, IList<ProgrammerLanguage> languages, IList<byte[]> images, ProgrammerLanguage selectedLanguage, IDevice device)
        {
            FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 0);

            FirmwareStream = firmwareStream;
            FirmwareStream.Position = 0;

            Images = images == null ? null : new List<byte[]>(images);
            Languages = languages == null ? null : new List<ProgrammerLanguage>(languages);
            SelectedLanguage = selectedLanguage;

            Device = device;

            StartUpdate();
        }

        // ========================

        private void StartUpdate()
        {
            // Only null counts as absent, so an empty but non-null list still selects a phase.
            // Each branch builds a table whose weights sum to 100; keep that true when changing a
            // weight, or the final percentage will not end at 100.
            if (Languages == null && Images == null)
            {
                Update = UpdatePart.None;

                ProgressPart = new Dictionary<UpdateStatus, int>();

                // Total 1 - 4 = 3
                ProgressPart.Add(UpdateStatus.Preparation, 3);

                // Total 4 - 100 = 96
                ProgressPart.Add(UpdateStatus.Firmware, 96);

                // The None run ends in OnUpdateFinished right after its first Restarting report.
                // That report gives 1 * 10 / 100 = 0 plus 99, which is 99.
                ProgressPart.Add(UpdateStatus.Restarting, 1);
            }
            else if (Languages == null)
            {
                Update = UpdatePart.ImagesOnly;

                ProgressPart = new Dictionary<UpdateStatus, int>();

                // Total 1 - 4 = 3
                ProgressPart.Add(UpdateStatus.Preparation, 3);

                // Total 4 - 74 = 70
                ProgressPart.Add(UpdateStatus.Firmware, 70);

                // Total 74 - 79 = 5
                ProgressPart.Add(UpdateStatus.Restarting, 5);

                // Total 79 - 100 = 22
                ProgressPart.Add(UpdateStatus.Images, 22);
            }
            else if (Images == null)
            {
                Update = UpdatePart.LanguagesOnly;

                ProgressPart = new Dictionary<UpdateStatus, int>();

                // Total 1 - 4 = 3
                ProgressPart.Add(UpdateStatus.Preparation, 3);

                // Total 4 - 37 = 33
                ProgressPart.Add(UpdateStatus.Firmware, 33);

                // Total 37 - 42 = 5
                ProgressPart.Add(UpdateStatus.Restarting, 5);

                // Total 42 - 100 = 59
                ProgressPart.Add(UpdateStatus.Languages, 59);
            }
            else
            {
                Update = UpdatePart.LanguagesAndImages;

                ProgressPart = new Dictionary<UpdateStatus, int>();

                // Total 1 - 2 = 1
                ProgressPart.Add(UpdateStatus.Preparation, 1);

                // Total 2 - 34 = 32
                ProgressPart.Add(UpdateStatus.Firmware, 32);

                // Total 34 - 44 = 10
                ProgressPart.Add(UpdateStatus.Restarting, 10);

                // Total 44 - 91 = 47
                ProgressPart.Add(UpdateStatus.Languages, 47);

                // Total 91 - 100 = 10
                ProgressPart.Add(UpdateStatus.Images, 10);
            }

            // Reports Preparation 0 again, this time weighted by the newly chosen table.
            FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 0);

            // The current AutoConnect value is saved here and written back by the ending handlers.
            // It stays off for the whole run.
            AutoConnected = Pd1460DeviceManager.Instance.AutoConnect;
            Pd1460DeviceManager.Instance.AutoConnect = false;

            // With a programmer already connected, the manager is disconnected first. The run
            // continues at Step1 from OnDeviceManagerConnectionChanged once the Disconnected event
            // arrives. The handler is attached before Disconnect, so an event raised during that
            // call is not missed. The 2 second sleep then blocks the caller's thread.
            if (Pd1460DeviceManager.Instance.IsProgrammerConnected)
            {
                FtdiDevice targetDevice = Device as FtdiDevice;
                FtdiDevice connectedDevice = Pd1460DeviceManager.Instance.ConnectedDevice as FtdiDevice;

                // The swap needs both devices to be FtdiDevice instances with equal serial
                // numbers. Otherwise the device passed by the caller is kept.
                if (targetDevice != null && connectedDevice != null && targetDevice.SerialNumber.CompareTo(connectedDevice.SerialNumber) == 0) // wegen Kontex -> FtdiDevice
                {
                    Device = connectedDevice;
                }

                State = UpdateState.Step0;

                Pd1460DeviceManager.Instance.ConnectionStateChanged += OnDeviceManagerConnectionChanged;
                Pd1460DeviceManager.Instance.Disconnect();

                Thread.Sleep(2000);
            }
            else
            {
                // With no connected programmer there is nothing to tear down, so the sequence
                // starts directly at Step1.
                State = UpdateState.Step1;
                DoNextStep();
            }
        }

        /// <summary>
        /// Only a Disconnected event acts: it detaches this handler and continues at Step1. Other
        /// states leave it attached.
        /// </summary>
        private void OnDeviceManagerConnectionChanged(object sender, ConnectionStateEventArgs args)
        {
            if (args.ConnectionState == ConnectionState.Disconnected)
            {
                Pd1460DeviceManager.Instance.ConnectionStateChanged -= OnDeviceManagerConnectionChanged;

                State = UpdateState.Step1;
                DoNextStep();
            }
        }

        // ===========================================================

        private delegate void StartUpdateDelegate(Stream firmwareStream, IList<ProgrammerLanguage> languages, IList<byte[]> images, ProgrammerLanguage selectedLanguage, IDevice device);

        private delegate void StartUpdateFileNameDelegate(string firmwareFullFileName, IDevice device);

        /// <summary>
        /// The delegate is invoked directly, so the whole start, including loading and the sleeps
        /// in StartUpdate, runs synchronously on the caller's thread.
        /// </summary>
        public void StartUpdate(Stream firmwareStream, IList<ProgrammerLanguage> languages, IList<byte[]> images, ProgrammerLanguage selectedLanguage, IDevice device)
        {
            StartUpdateDelegate d = StartUpdateInternal;
            d(firmwareStream, languages, images, selectedLanguage, device);
        }

        public void StartUpdate(string firmwareFullFileName, IDevice device)
        {
            StartUpdateFileNameDelegate d = StartUpdateInternal;
            d(firmwareFullFileName, device);
        }

        /// <summary>
        /// Only this overload sets SetClock and ProgrammerSettings. The other overloads leave the
        /// values from an earlier run on the same instance.
        /// </summary>
        public void StartUpdate(string firmwareFullFileName, IDevice device, bool setClock, ProgrammerSettings programmerSettings)
        {
            SetClock = setClock;
            ProgrammerSettings = programmerSettings;

            StartUpdateFileNameDelegate d = StartUpdateInternal;
            d(firmwareFullFileName, device);
        }

        // ====================================

        private enum UpdatePart
        {
            /// <summary>
            /// Content written after the firmware. StartUpdate derives it from which of Languages
            /// and Images is null.
            /// </summary>
            None = 0,
            LanguagesAndImages = 1,
            LanguagesOnly = 2,
            ImagesOnly = 3
        }

        /// <summary>
        /// Steps assigned in this class: Step0 while the device manager disconnects, then Step1,
        /// Step3 or Step4. After the firmware comes Step5 (languages) or Step7 (images only), then
        /// Step6, Step7, Step8 or Step9 as each write finishes.
        /// </summary>
        private enum UpdateState
        {
            Step0 = 0,

            Step1 = 1,

            Step2 = 2,

            Step3 = 3,

            Step4 = 4,

            Step5 = 5,

            Step6 = 6,

            Step7 = 7,

            Step8 = 8,

            Step9 = 9
        }

    }
}
