/*
 * Downloads the chosen firmware file to the connected BelreTix device and reports progress as a
 * percentage. OnActivated builds a FirmwareDownloadTask from the path StepChooseFile left in
 * DataContext and runs it as a job on the shared connection. The task's Executing event feeds
 * Progress, and the job's Executed event moves the wizard to StepFinished. Both handlers re-enter
 * themselves on the UI thread when raised elsewhere.
 */
using System;
using System.Threading;
using System.Windows;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Common;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.BelreTixUpdate.Steps
{
    /// <summary>
    /// Runs the firmware download; Back, Next, Finish and Cancel are all disabled, so the only way
    /// out is the completion handler, the no-device branch or the error branch.
    /// </summary>
    public class StepUpdating : WizardStepBase<BelreTixUpdateData>
    {
        private int _Progress;

        private string _ProgressStepDescription;

        public override bool CanNext
        {
            get { return false; }
        }

        public override bool CanFinish
        {
            get { return false; }
        }

        public override bool CanCancel
        {
            get { return false; }
        }

        public int Progress
        {
            get { return _Progress; }

            set
            {
                // Notify fires only on a change, so repeated equal progress reports do not refresh
                // the bindings.
                if (this.Progress != value)
                {
                    _Progress = value;

                    this.Notify("Progress");
                }
            }
        }

        public string ProgressStepDescription
        {
            get { return _ProgressStepDescription; }

            set
            {
                if (this.ProgressStepDescription != value)
                {
                    _ProgressStepDescription = value;

                    this.Notify("ProgressStepDescription");
                }
            }
        }

        public StepUpdating()
        {
            base.CanBack = false;
        }

        protected override void OnActivated()
        {
            try
            {
                // The connection state is checked again here. Without a connected device, the
                // wizard shows a message and cancels instead of starting a download.
                if (BelreTixConnectionManager.Instance.ConnectionState == Symelor.Shared.Communication.Connection.ConnectionState.Connected)
                {
                    // The transfer baud rate is fixed at 115200.
                    FirmwareDownloadTask firmwareDownloadTask = new FirmwareDownloadTask(Baudrate.Baud115200, this.DataContext.FullFileName);
                    IJob job = BelreTixConnectionManager.Instance.Connection.CreateJob();
                    job.AddTask(firmwareDownloadTask);
                    // Both handlers are attached before Execute, so no progress or completion is
                    // missed.
                    job.Executed += OnFirmwareDownloadTaskExecuted;
                    firmwareDownloadTask.Executing += OnFirmwareDownloadTaskExecuting;
                    job.Execute();
                }
                else
                {
                    MessageBox.Show(TranslationManager.Translate("WizardUpdateBNetChooseFileNoneBNetAvailable"), TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Information);
                    this.WizardContext.CancelWizard();
                }
            }
            catch (Exception ex)
            {
                // Any exception while setting up or starting the job is shown as an error and
                // cancels the wizard, since Cancel is otherwise unavailable.
                MessageBox.Show(ex.Message, TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.WizardContext.CancelWizard();
            }
        }

        private void OnFirmwareDownloadTaskExecuting(object sender, EventArgs<ProgressInfo> e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new System.EventHandler<EventArgs<ProgressInfo>>(this.OnFirmwareDownloadTaskExecuting), sender, e);
                return;
            }
            this.Progress = e.Data.Progress;

            // For example, a Progress of 42 displays as "42%".
            this.ProgressStepDescription = string.Format("{0}%", this.Progress);
        }

        private void OnFirmwareDownloadTaskExecuted(object sender, EventArgs<ProcessResult> e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new EventHandler<EventArgs<ProcessResult>>(this.OnFirmwareDownloadTaskExecuted), sender, e);
                return;
            }
            
            // This runs on the UI thread after the marshal above, so the window is blocked for
            // this one-second pause before the step changes.
            Thread.Sleep(1000);
            // StepFinished is reached whatever ProcessResult the job reported; the result is not
            // inspected here.
            this.WizardContext.SetCurrentStep(this.WizardContext.GetStep <StepFinished>()); 
        }
    }
}
