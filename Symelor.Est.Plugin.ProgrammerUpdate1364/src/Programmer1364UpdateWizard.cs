/*
 * Sets up a four-step wizard that updates a programmer's firmware from a zip package. All steps
 * share one FirmwareUpdateData as their DataContext. The constructor preselects the package path
 * and sets the translated button captions. That path comes either from user settings or from the
 * default firmware folder. The steps run in the order OnAddSteps adds them, beginning with the
 * file choice that unpacks the package into the temp folder. On close, the chosen path is saved
 * for the next run and the unpacked files are deleted.
 */
using Symelor.Est.Configuration;
using Symelor.Est.Plugin.ProgrammerUpdate1364.Steps;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using System.IO;
using System.Windows;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364
{
    public class Programmer1364UpdateWizard : WizardBase<FirmwareUpdateData>
    {
        public Programmer1364UpdateWizard()
        {
            //Looking for filename in user settings
            var settings = new UserSettings();
            if (string.IsNullOrWhiteSpace(settings.FirmwareUpdateProgrammer1364FullFileName))
            {
                //setting not found -> use default updates dir
                DataContext.ZipFullFileName = Paths.UserFirmwareDevicesPath;
                // If the folder is missing or holds no KEF_*.zip, ZipFullFileName stays the folder
                // path itself.
                if (Directory.Exists(DataContext.ZipFullFileName))
                {
                    var files = Directory.GetFiles(DataContext.ZipFullFileName, "KEF_*.zip");
                    if (files.Length != 0)
                    {
                        //search in alphabetic order -> best gues for the latest file
                        DataContext.ZipFullFileName = files[files.Length - 1];
                    }
                }
            }
            else
            {
                //Setting found -> use defined directory
                DataContext.ZipFullFileName = settings.FirmwareUpdateProgrammer1364FullFileName;
            }
            BackText = TranslationManager.Translate("WizardBackButton");
            NextText = TranslationManager.Translate("WizardNextButton");
            FinishText = TranslationManager.Translate("WizardFinishButton");
            CancelText = TranslationManager.Translate("WizardCancelButton");
        }

        protected override void OnAddSteps()
        {
            AddStep(new StepChooseFile());
            AddStep(new StepFirmwareVersions());
            AddStep(new StepUpdating());
            AddStep(new StepFinished());
        }

        protected override Window GetWizardWindow()
        {
            return new Frame.ProgrammerUpdate1364Window();
        }

        protected override void OnWizardClosed()
        {
            // An empty path is not saved, so a previously stored choice survives a run where
            // nothing was chosen.
            if (!string.IsNullOrEmpty(DataContext.ZipFullFileName))
            {
                var settings = new UserSettings
                {
                    FirmwareUpdateProgrammer1364FullFileName = DataContext.ZipFullFileName
                };
                settings.Save();
            }
            // File.Exists returns false for a null path, so this also works when the first step
            // never unpacked anything. A failed delete is swallowed, so it does not stop the
            // wizard from closing.
            try
            {
                if (File.Exists(DataContext.FirmwareUpdateFullFileName))
                {
                    File.Delete(DataContext.FirmwareUpdateFullFileName);
                }
                if (File.Exists(DataContext.LanguageUpdateFullFileName))
                {
                    File.Delete(DataContext.LanguageUpdateFullFileName);
                }
            }
            catch
            {
                // ignore
            }
        }
    }
}
