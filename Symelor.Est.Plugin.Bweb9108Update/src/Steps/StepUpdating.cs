/*
 * Wizard step that runs the firmware flash with all navigation disabled. Activation subscribes to
 * USB connection changes and asks the helper to prepare the device; the first connected event
 * starts the update with the file from DataContext and drops that subscription. Progress events
 * are marshalled to the UI thread, turned into a percentage and a translated stage text, and the
 * Finished or Failed stage moves the wizard to StepFinished or cancels it.
 */
namespace Symelor.Est.Plugin.Bweb9108Update.Steps
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    using Symelor.Shared.Globalization.Translation;
    using Symelor.Shared.Wpf.Wizard;

    public class StepUpdating : WizardStepBase<BWeb9108UpdateData>
    {
        private int _Progress;
        private string _ProgressStepDescription;

        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                if (Progress != value)
                {
                    _Progress = value;
                    Notify("Progress");
                }
            }
        }

        public string ProgressStepDescription
        {
            get
            {
                return _ProgressStepDescription;
            }
            set
            {
                if (ProgressStepDescription != value)
                {
                    _ProgressStepDescription = value;
                    Notify("ProgressStepDescription");
                }
            }
        }

        public StepUpdating()
            : base(canFinish: false, canAbort: false, canBack: false, canNext: false)
        {
        }

        protected override void OnActivated()
        {
            try
            {
                if (Bweb9108UpdateHelper.IsInStandardMode || Bweb9108UpdateHelper.IsInBootloaderMode)
                {
                    // Removing before adding keeps the handler from being attached twice if the
                    // step is activated again.
                    Bweb9108UpdateHelper.UsbConnectionChanged -= OnUsbConnectionChanged;
                    Bweb9108UpdateHelper.UsbConnectionChanged += OnUsbConnectionChanged;
                    // The update is not started here; it waits for OnUsbConnectionChanged to see a
                    // connected device.
                    Bweb9108UpdateHelper.PrepareForUpdateAsync();
                }
                else
                {
                    MessageBox.Show(TranslationManager.Translate("WizardUpdateBWebChooseFileNoneBWebAvailable"), TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Information);
                    WizardContext.CancelWizard();
                }
            }
            catch (Exception ex)
            {
                // Detaching on failure stops a later connection event from starting an update
                // after the wizard is cancelled.
                Bweb9108UpdateHelper.UsbConnectionChanged -= OnUsbConnectionChanged;
                MessageBox.Show(ex.Message, TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Error);
                WizardContext.CancelWizard();
            }
        }

        private void OnUsbConnectionChanged(object sender, UsbConnectionEventArgs args)
        {
            // Events may arrive on another thread; Invoke calls this method again synchronously on
            // the UI thread, and the return keeps the body from running twice.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new EventHandler<UsbConnectionEventArgs>(OnUsbConnectionChanged), sender, args);
                return;
            }

            // Disconnect events and null args are ignored, leaving the handler attached until a
            // connection arrives.
            if (args != null && args.IsConnected)
            {
                Bweb9108UpdateHelper.FirmwareUpdating -= OnFirmwareUpdating;
                Bweb9108UpdateHelper.FirmwareUpdating += OnFirmwareUpdating;
                Bweb9108UpdateHelper.UpdateAsync(DataContext.FullFileName);
                // Detached after starting, so a further connected event does not start a second
                // update.
                Bweb9108UpdateHelper.UsbConnectionChanged -= OnUsbConnectionChanged;
            }
        }

        private void OnFirmwareUpdating(object sender, FirmwareUpdatingEventArgs args)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new EventHandler<FirmwareUpdatingEventArgs>(OnFirmwareUpdating), sender, args);
                return;
            }

            Progress = args.Progress;
            string status = null;
            switch (args.Status)
            {
                case UpdateStatus.EreaseMemory:
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepEreaseMemory");
                    break;
                case UpdateStatus.BlankCheck:
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepBlankCheck");
                    break;
                case UpdateStatus.ProgramMCU:
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepProgramMCU");
                    break;
                case UpdateStatus.VerifyDevice:
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepVerifyDevice");
                    break;
                case UpdateStatus.SwitchToStandardMode:
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepSwitchToStandardMode");
                    break;
                case UpdateStatus.Finished:
                    // This runs on the UI thread, so the sleep freezes the wizard for two seconds
                    // before it switches to StepFinished.
                    Thread.Sleep(2000);
                    status = TranslationManager.Translate("WizardUpdateBWebUpdatingProgressStepFinished");
                    WizardContext.SetCurrentStep(WizardContext.GetStep<StepFinished>());
                    break;
                // The status stays null in this case, so the description below reads only the
                // percentage with empty brackets.
                case UpdateStatus.Failed:
                    MessageBox.Show(TranslationManager.Translate("WizardPdFwFinishedErrorAnyTitle"), TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Error);
                    WizardContext.CancelWizard();
                    break;
            }

            // The arguments are swapped in the format: progress 40 during ProgramMCU gives "40% ("
            // plus the translated stage text plus ")".
            ProgressStepDescription = string.Format("{1}% ({0})", status, args.Progress);
        }
    }
}
