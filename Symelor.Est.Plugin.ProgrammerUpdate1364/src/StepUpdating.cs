/*
 * Runs the firmware update for a programmer over USB and, when a language file is configured, a
 * language update after it. It stores an UpdateResult in the shared data context and moves the
 * wizard to the finished step. Work starts on a background task when the step is activated. The
 * shared PdFirmwareUpdate instance reports progress, state and completion through events, which
 * are subscribed before each Start and removed when that run finishes. Both runs feed one 0–100
 * progress bar: firmware covers 5–80, an 8-second wait brings it to 88, and the language run
 * covers 88–100; with no language file the firmware run covers 5–100.
 */
using System;
using System.Windows;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Shared.Wpf;
using System.Threading.Tasks;
using Symelor.Garlenor.SmartCom.Update;
using Symelor.Garlenor.SmartCom.Data;
using System.Threading;
using Symelor.Garlenor.SmartCom;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364
{
    /// <summary>
    /// Outcome that StepUpdating writes to the data context's Result before it switches to
    /// StepFinished.
    /// </summary>
    public enum UpdateResult
    {
        Successful,             // all updates performed and successful
        ProgrammerNotAvailable,
        LanguageUpdatedCanceled,// firmware update performed successful, but run canceled by user
        UnspecifiedError        // error on the way
    }
}

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Steps
{
    public class StepUpdating : WizardStepBase<FirmwareUpdateData>
    {
        private Int32 _UpdateProgress;


        /// <summary>
        /// Extra language-update attempts allowed after a communication or programmer-firmware
        /// error; with the value 1 there are at most two attempts.
        /// </summary>
        Int32 MaxNumberOfRetries { get; set; }
        Int32 NumberOfRetries { get; set; }
        public Int32 UpdateProgress
        {
            get { return this._UpdateProgress; }
            set { ChangeAndNotify(ref this._UpdateProgress, value); }
        }


        public StepUpdating()
            : base(false, false, false, false)
        {
            this.MaxNumberOfRetries = 1;        // MAX 1 retry
            this.NumberOfRetries = 0;
        }

        protected override void OnActivated()
        {
            // Runs on a pool thread so the UI thread stays free; the update events are then
            // handled on whatever thread raises them.
            Task.Factory.StartNew(StartFirmwareUpdate);
        }

        private delegate void SetNextStepDelegate();
        private void SetNextStep()
        {
            // Called from the background task and from event handlers, so it calls itself again on
            // the dispatcher before it changes the wizard step.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // CrossThread access.
                Application.Current.Dispatcher.Invoke(new SetNextStepDelegate(SetNextStep), new object[] { });
            }
            else
            {
                WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
            }
        }

        /// <summary>
        /// Performs the update with the firmware update file.
        /// </summary>
        private void StartFirmwareUpdate()
        {
            try
            {
                var update = PdFirmwareUpdate.GetInstance();

                update.UpdateProgress += this.OnFirmwareUpdateProgress;
                update.UpdateFinished += this.OnFirmwareUpdateFinished;
                update.UpdateStateChanged += this.OnFirmwareUpdateStateChanged;
                // The handlers are attached before Start so no early event is lost; any exception
                // from fetching, subscribing or starting ends the step with UnspecifiedError.
                update.Start(this.DataContext.FirmwareUpdateFullFileName, new ConfigUsb());
            }
            catch
            {
                this.DataContext.Result = UpdateResult.UnspecifiedError;
                SetNextStep();
            }
        }

        private void OnFirmwareUpdateProgress(int percentDone)
        {
            if (String.IsNullOrWhiteSpace(this.DataContext.LanguageUpdateFullFileName))
            {
                // No language run follows, so firmware progress fills the rest of the bar: 50%
                // gives 5 + 47 = 52, and 100% gives 100.
                this.UpdateProgress = 5 + (int)(0.95 * percentDone);
            }
            else
            {
                // Room is left for the language phase: 100% gives 5 + 75 = 80.
                this.UpdateProgress = 5 + (int)(0.75 * percentDone);
            }
        }

        private void OnFirmwareUpdateStateChanged(PdFirmwareUpdate.PdFirmwareUpdateState state)
        {
            // Each state change adds 1 until the bar reaches 5, which fills the part below the
            // firmware progress offset.
            if (this.UpdateProgress < 5)
            {
                this.UpdateProgress += 1;
            }
        }

        private void OnFirmwareUpdateFinished(UpdateStatusCode cause)
        {
            // The language run reuses this instance, so the firmware handlers are removed first;
            // otherwise its events would also reach them.
            var update = PdFirmwareUpdate.GetInstance();
            update.UpdateProgress -= this.OnFirmwareUpdateProgress;
            update.UpdateFinished -= this.OnFirmwareUpdateFinished;
            update.UpdateStateChanged -= this.OnFirmwareUpdateStateChanged;

            if (cause != UpdateStatusCode.UpdateSuccessful)
            {
                this.DataContext.Result = UpdateResult.UnspecifiedError;
                SetNextStep();
            }
            else
            {
                if (String.IsNullOrWhiteSpace(this.DataContext.LanguageUpdateFullFileName))
                {
                    this.DataContext.Result = UpdateResult.Successful;
                    SetNextStep();
                }
                else
                {
                    // start update of language file.
                    // waiting for programmer...
                    for (var i = 0; i < 8; i++)
                    {
                        // Eight one-second steps add 8, taking the bar from 80 to 88, where the
                        // language progress starts; this blocks the thread that raised
                        // UpdateFinished for about 8 seconds.
                        UpdateProgress += 1;
                        Thread.Sleep(1000);
                    }

                    // In host mode the user has to confirm switching the programmer to update
                    // mode; Cancel keeps the finished firmware update and ends with
                    // LanguageUpdatedCanceled.
                    if (this.DataContext.IsUpdatedFirmwareHostMode)
                    {
                        if (MessageBox.Show(TranslationManager.Translate("WizardPd1364FwUpdatingSwitchToUpdateMode"), TranslationManager.Translate("WizardPd1364FwTitle"), MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.Cancel)
                        {
                            this.DataContext.Result = UpdateResult.LanguageUpdatedCanceled;
                            SetNextStep();
                            return;
                        }
                    }

                    Task.Factory.StartNew(StartLanguageUpdate);
                }
            }
        }

        /// <summary>
        /// Performs the update with the language update file.
        /// </summary>
        private void StartLanguageUpdate()
        {
            try
            {
                var update = PdFirmwareUpdate.GetInstance();

                // Only progress and completion are observed for the language run; state changes no
                // longer move the bar.
                update.UpdateProgress += this.OnLanguageUpdateProgress;
                update.UpdateFinished += this.OnLanguageUpdateFinished;

                update.Start(this.DataContext.LanguageUpdateFullFileName, new ConfigUsb());
            }
            catch
            {
                this.DataContext.Result = UpdateResult.UnspecifiedError;
                SetNextStep();
            }
        }

        private void OnLanguageUpdateProgress(int percentDone)
        {
            // 0% gives 88, 50% gives 94, and 100% gives 100.
            this.UpdateProgress = 88 + (int)(0.12 * percentDone);
        }

        private void OnLanguageUpdateFinished(UpdateStatusCode cause)
        {
            // Marshals to the dispatcher because the wizard step is changed directly below; as a
            // result the 4-second retry wait also runs on the dispatcher thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // CrossThread access.
                Application.Current.Dispatcher.Invoke(new UpdateFinishedHandler(OnLanguageUpdateFinished), cause);
            }
            else
            {
                var update = PdFirmwareUpdate.GetInstance();

                update.UpdateProgress -= this.OnLanguageUpdateProgress;
                update.UpdateFinished -= this.OnLanguageUpdateFinished;

                if (cause == UpdateStatusCode.UpdateSuccessful)
                {
                    this.DataContext.Result = UpdateResult.Successful;
                    WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
                }
                else
                if (cause == UpdateStatusCode.CommunicationError || cause == UpdateStatusCode.WrongProgrammerFirmware)
                {
                    // With MaxNumberOfRetries = 1, the first failure finds 0 < 1 and retries,
                    // raising the count to 1. The next failure finds 1 < 1 false and ends with
                    // UnspecifiedError.
                    if (this.NumberOfRetries < this.MaxNumberOfRetries)
                    {
                        // retry again...
                        if (this.NumberOfRetries < this.MaxNumberOfRetries)
                        {
                            this.NumberOfRetries++;
                            Thread.Sleep(4 * 1000);
                            // The handlers were removed above, and StartLanguageUpdate adds them
                            // again, so each attempt has exactly one subscription.
                            Task.Factory.StartNew(StartLanguageUpdate);
                        }
                        else
                        {
                            this.DataContext.Result = UpdateResult.ProgrammerNotAvailable;
                            WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
                        }
                    }
                    else
                    {
                        this.DataContext.Result = UpdateResult.UnspecifiedError;
                        WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
                    }
                }
                else
                {
                    // Any other status code ends the step without a retry.
                    this.DataContext.Result = UpdateResult.UnspecifiedError;
                    WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
                }
            }
        }
    }
}
