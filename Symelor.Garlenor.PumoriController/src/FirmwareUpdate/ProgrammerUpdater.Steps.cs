namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    using Symelor.Garlenor.PumoriController.Communication;
    using Symelor.Garlenor.PumoriController.EventArguments;
    using Symelor.Garlenor.PumoriController.Jobs;
    using Symelor.Garlenor.PumoriController.Services.Firmware.Commands;
    using Symelor.Garlenor.PumoriController.Services.SystemReset.Commands;
    using Symelor.Garlenor.PumoriController.Services.UserInterface.Commands;
    using Symelor.Garlenor.PumoriController.Tasks.FileHandling;
    using Symelor.Garlenor.PumoriController.Tasks.Programmer;
    using Symelor.Shared.Common.Timing;
    using Symelor.Shared.Diagnostics;
    using System;
    using System.Reflection;

    /// <summary>
    /// The step sequence of the firmware update. Each step starts one action; its handler in
    /// ProgrammerUpdater.cs sets the next State and calls DoNextStep again.
    /// Step1 connect, Step3 start the firmware updater, Step4 XMODEM transfer, Step5 lock the user
    /// interface, Step6 texts, Step7 images, Step8 clock, Step9 reset.
    /// </summary>
    public partial class ProgrammerUpdater
    {
        /// <summary>
        /// Only the action of the current State runs here; everything after it happens in the
        /// handlers. A State with no case below does nothing.
        /// </summary>
        void DoNextStep()
        {
            // IsOn is checked first, so the message string is not built when logging is off.
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, "Firmware update: " + State.ToString());
            }

            switch (State)
            {
                case UpdateState.Step1:
                    // Connected leads to Step3; a programmer that does not answer (its firmware
                    // updater is already running) leads to Step4.
                    CommunicationManager.Instance.IsInFirmwareUpdateProcess = true;
                    // Subscribed before Connect, so a state change raised during Connect still
                    // reaches OnConnectionChanged.
                    CommunicationManager.Instance.ConnectionStateChanged += OnConnectionChanged;
                    CommunicationManager.Instance.Connect(Device);
                    break;

                case UpdateState.Step3:
                    {
                        FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 60);
                        var command = new StartFirmwareUpdateCommand();
                        command.Executed += OnStartFiremwareUpdateCommandExecuted;
                        command.Execute();
                    }
                    break;

                case UpdateState.Step4:
                    {
                        FireFirmwareUpdatingEvent(UpdateStatus.Preparation, 100);
                        // The XMODEM transfer uses the device driver directly rather than
                        // CommunicationManager. With no driver, or when Open fails, the update
                        // ends with ProgrammerNotFound before any data is sent.
                        EmergencyDriver = Device.Driver;
                        if (EmergencyDriver == null || !EmergencyDriver.Open())
                        {
                            OnUpdateFinished(UpdateStatusCode.ProgrammerNotFound);
                            return;
                        }

                        var sender = new XmodemSender();
                        sender.UpdateProgress += OnUpdateInProgress;
                        sender.UpdateFinished += OnUpdateFinished;
                        // Rewound so the transfer always starts at the first byte, even if the
                        // stream was read before. The stream must be seekable, or setting Position
                        // throws NotSupportedException.
                        FirmwareStream.Position = 0;
                        sender.StartUpdate(FirmwareStream, EmergencyDriver);
                    }
                    break;

                case UpdateState.Step5:
                    {
                        var command = new LockUserInterfaceCommand(true);
                        command.Executed += OnLockUserInterfaceCommandExecuted;
                        command.Execute();
                    }
                    break;

                case UpdateState.Step6:
                    if (IsReconnecting())
                    {
                        return;
                    }
                    {
                        var job = new Job(new WriteTextTask(Languages, SelectedLanguage));
                        job.Executing += OnLanguagesWriting;
                        job.Executed += OnLanguagesWritten;
                        job.Execute();
                    }
                    break;

                case UpdateState.Step7:
                    if (IsReconnecting())
                    {
                        return;
                    }
                    {
                        var job = new Job(new WriteImagesTask(Images));
                        job.Executing += OnImagesWriting;
                        job.Executed += OnImagesWritten;
                        job.Execute();
                    }
                    break;

                case UpdateState.Step8:
                    {
                        // The programmer clock is set from the PC's current UTC time at the moment
                        // this step runs.
                        var job = new Job(new SetProgrammerClockTask((TimeStamp)DateTime.UtcNow, false));
                        job.Executed += OnProgrammerClockSet;
                        job.Execute();
                    }
                    break;

                case UpdateState.Step9:
                    if (IsReconnecting())
                    {
                        return;
                    }
                    {
                        var command = new ResetCommand(ResetType.SoftReset);
                        command.Executed += OnResetCommandExecuted;
                        command.Execute();
                    }
                    break;
            }
        }

        /// <summary>
        /// Steps 6, 7 and 9 need the connection. Without one, it is opened again and
        /// OnConnectionChanged repeats the step once the programmer is active.
        /// </summary>
        bool IsReconnecting()
        {
            // A non-null Driver is taken to mean the connection is there.
            if (CommunicationManager.Instance.Driver != null)
            {
                return false;
            }

            // Subscribed before Connect, as in Step1. When this returns true, the caller must
            // return without running its step.
            CommunicationManager.Instance.ConnectionStateChanged += OnConnectionChanged;
            CommunicationManager.Instance.Connect(Device);
            return true;
        }
    }
}
