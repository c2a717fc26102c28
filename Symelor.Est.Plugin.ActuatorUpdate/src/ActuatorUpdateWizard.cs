/*
 * Runs the actuator update wizard on ActuatorUpdateData. The constructor picks the firmware folder
 * and the button texts. The steps are added for file choice, writing and finish, and the wizard
 * starts at the file choice. On close, the folder is saved for the next run and the programmer is
 * disconnected.
 */
using System.Windows;
using Symelor.Est.Configuration;
using Symelor.Est.Plugin.ActuatorUpdate.Frame;
using Symelor.Est.Plugin.ActuatorUpdate.Steps;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ActuatorUpdate
{
    public class ActuatorUpdateWizard : WizardBase<ActuatorUpdateData>
    {
        public ActuatorUpdateWizard()
        {
            // The folder of the last run, else the per-user firmware folder.
            var userSettings = new UserSettings();
            // A saved path of only blanks counts as none and falls back to the per-user folder.
            if (string.IsNullOrWhiteSpace(userSettings.ActuatorFwFilesPath))
            {
                DataContext.ActuatorFwFilesPath = Paths.UserFirmwareDevicesPath;
            }
            else
            {
                DataContext.ActuatorFwFilesPath = userSettings.ActuatorFwFilesPath;
            }

            BackText = TranslationManager.Translate("WizardBackButton");
            NextText = TranslationManager.Translate("WizardNextButton");
            FinishText = TranslationManager.Translate("WizardFinishButton");
            CancelText = TranslationManager.Translate("WizardCancelButton");
        }

        protected override void OnAddSteps()
        {
            // The programmer is connected as soon as it is plugged in, while the wizard runs.
            Pd1460DeviceManager.Instance.AutoConnect = true;

            AddStep(new StepSelectFiles());
            AddStep(new StepWritingFiles());
            AddStep(new StepFinished());
        }

        protected override IWizardStep GetInitialStep()
        {
            return GetStep<StepSelectFiles>();
        }

        protected override Window GetWizardWindow()
        {
            return new ActuatorUpdateWindow();
        }

        protected override void OnWizardClosed()
        {
            // An empty path is not saved, so the folder saved before is kept.
            if (!string.IsNullOrEmpty(DataContext.ActuatorFwFilesPath))
            {
                new UserSettings()
                {
                    ActuatorFwFilesPath = DataContext.ActuatorFwFilesPath
                }.Save();
            }

            // Auto-connect is switched off before disconnecting, undoing the setting made in
            // OnAddSteps.
            Pd1460DeviceManager.Instance.AutoConnect = false;
            Pd1460DeviceManager.Instance.Disconnect();
        }
    }
}
