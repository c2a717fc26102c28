/*
 * Sets up the three-step update wizard. The constructor picks a starting firmware path, OnAddSteps
 * fixes the step order (choose file, updating, finished), and OnWizardClosed puts the shared
 * connection manager back into discovery and remembers the path. The path lives in DataContext,
 * which every step shares; StepChooseFile writes its final choice back there before the later
 * steps read it.
 */
using System.IO;
using System.Windows;
using Symelor.Est.Configuration;
using Symelor.Est.Plugin.BelreTixUpdate.Frame;
using Symelor.Est.Plugin.BelreTixUpdate.Steps;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.BelreTixUpdate
{
    public class BelreTixUpdateWizard : WizardBase<BelreTixUpdateData>
    {
        public BelreTixUpdateWizard()
        {
            UserSettings settings = new UserSettings();
            if (string.IsNullOrWhiteSpace(settings.FirmwareUpdateBelreTixFullFileName))
            {
                // With no saved path, the firmware folder itself is the fallback. If the folder
                // holds no matching zip, FullFileName stays a directory, which File.Exists
                // rejects, so Next stays off until a file is chosen.
                DataContext.FullFileName = Paths.UserFirmwareDevicesPath;
                if (Directory.Exists(DataContext.FullFileName))
                {
                    string[] firmwareFiles = Directory.GetFiles(DataContext.FullFileName, "*9107*.zip");
                    if (firmwareFiles.Length > 0)
                    {
                        // Takes the last match in the order Directory.GetFiles returns them.
                        DataContext.FullFileName = firmwareFiles[firmwareFiles.Length - 1];
                    }
                }
            }
            else
            {
                DataContext.FullFileName = settings.FirmwareUpdateBelreTixFullFileName;
            }

            BackText = TranslationManager.Translate("WizardBackButton");
            NextText = TranslationManager.Translate("WizardNextButton");
            FinishText = TranslationManager.Translate("WizardFinishButton");
            CancelText = TranslationManager.Translate("WizardCancelButton");
        }

        protected override void OnAddSteps()
        {
            AddStep(new StepChooseFile());
            AddStep(new StepUpdating());
            AddStep(new StepFinished());
        }

        protected override Window GetWizardWindow()
        {
            return new BelreTixUpdateWindow();
        }

        protected override void OnWizardClosed()
        {
            BelreTixConnectionManager.Instance.ConnectionMode = ConnectionMode.Discover;
            BelreTixConnectionManager.Instance.Disconnect();

            // An empty path is not saved, so an earlier stored choice survives.
            if (!string.IsNullOrEmpty(DataContext.FullFileName))
            {
                UserSettings settings = new UserSettings();
                settings.FirmwareUpdateBelreTixFullFileName = DataContext.FullFileName;
                settings.Save();
            }
        }
    }
}
