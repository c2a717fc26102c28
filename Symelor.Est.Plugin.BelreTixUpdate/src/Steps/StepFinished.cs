/*
 * Shows the final page, on which only Finish is enabled, and asks the device for its Legic OS
 * version to display. OnActivated queues a GetLegicOsVersionTask in a job on the shared
 * connection. The result arrives through the task's Executed event, which is handled on the UI
 * thread. Closing puts the connection manager back into discovery and disconnects.
 */
using System;
using System.Windows;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Common;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.BelreTixUpdate.Steps
{
    public class StepFinished : WizardStepBase<BelreTixUpdateData>
    {
        private string _FirmwareVersionText;
        /// <summary>
        /// Kept so the completion handler can read TaskResultValue.
        /// </summary>
        private GetLegicOsVersionTask _Task;
        public override bool CanNext
        {
            get { return false; }
        }

        public override bool CanFinish
        {
            get { return true; }
        }

        public override bool CanCancel
        {
            get { return false; }
        }

        public string FirmwareVersionText 
        { 
            get
            {
                return _FirmwareVersionText;
            }

            set
            {
                if (this.FirmwareVersionText != value)
                {
                    _FirmwareVersionText = value;

                    this.Notify("FirmwareVersionText");
                }
            }
        }

        public StepFinished()
        {
            // Together with the overrides above, this leaves Back, Next and Cancel all unavailable
            // here.
            base.CanBack = false;
        }

        public override void OnClosing()
        {
            // Runs before base.OnClosing and matches the wizard's own OnWizardClosed.
            BelreTixConnectionManager.Instance.ConnectionMode = ConnectionMode.Discover;
            BelreTixConnectionManager.Instance.Disconnect();
            base.OnClosing();
        }

        protected override void OnActivated()
        {
            Job job = new Job(BelreTixConnectionManager.Instance.Connection);
            _Task = new GetLegicOsVersionTask();
            job.AddTask(_Task);
            // The handler is attached before Execute, so completion is not missed even if Execute
            // finishes at once.
            _Task.Executed += OnGetLegicOsVersionTaskExecuted;
            job.Execute();
        }

        private void OnGetLegicOsVersionTaskExecuted(object sender, EventArgs<ProcessResult> e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new System.EventHandler<EventArgs<ProcessResult>>(this.OnGetLegicOsVersionTaskExecuted), sender, e);
                return;
            }
            // On a failed result or a null value, FirmwareVersionText stays unset, so no version
            // is shown.
            if (e.Data == ProcessResult.Ok && this._Task != null && this._Task.TaskResultValue != null)
            {
                FirmwareVersionText = string.Format(TranslationManager.Translate("WizardUpdateBNetChooseFileActualFirmwareVersion"), this._Task.TaskResultValue.ToString());
            }
        }
    }
}
