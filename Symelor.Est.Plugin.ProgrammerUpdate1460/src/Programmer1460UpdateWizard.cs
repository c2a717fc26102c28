/*
 * Builds the firmware update wizard for the programmer. It seeds the shared FirmwareUpdateData
 * with a starting file path, adds the choose-file, updating and finished steps, starts on the
 * choose-file step and opens its own window. The path comes from the saved user setting when there
 * is one. Otherwise a package is looked up in the user firmware folder. On close, a non-empty path
 * is written back to the user settings, so the next run starts from it.
 */
using Symelor.Est.Configuration;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using System.IO;
using System.Windows;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460
{
   public class Programmer1460UpdateWizard : WizardBase<FirmwareUpdateData>
   {
      public Programmer1460UpdateWizard()
      {
         var userSettings = new UserSettings();
         // A blank or whitespace-only saved path counts as no saved path.
         if (string.IsNullOrWhiteSpace(userSettings.FirmwareUpdateProgrammer1460FullFileName))
         {
            // if it does not exist take the standard programmer firmware path and take the last programmer firmware file in the list
            DataContext.FullFileName = Paths.UserFirmwareDevicesPath;
            if (Directory.Exists(DataContext.FullFileName))
            {
               string[] firmwareUpdateFiles = Directory.GetFiles(DataContext.FullFileName, "BPD_*.zip");
               if (firmwareUpdateFiles.Length > 0)
               {
                  // Takes the last element of the array that Directory.GetFiles returns. With no
                  // match, FullFileName stays the folder path. File.Exists is false for a folder,
                  // so the choose-file step then starts with Next disabled.
                  DataContext.FullFileName = firmwareUpdateFiles[firmwareUpdateFiles.Length - 1];
               }
            }
         }
         else
         {
            DataContext.FullFileName = userSettings.FirmwareUpdateProgrammer1460FullFileName;
         }
         BackText = TranslationManager.Translate("WizardBackButton");
         NextText = TranslationManager.Translate("WizardNextButton");
         FinishText = TranslationManager.Translate("WizardFinishButton");
         CancelText = TranslationManager.Translate("WizardCancelButton");
      }

      protected override void OnAddSteps()
      {
         AddStep(new Steps.StepChooseFile());
         AddStep(new Steps.StepUpdating());
         AddStep(new Steps.StepFinished());
      }
      protected override IWizardStep GetInitialStep()
      {
         return GetStep<Steps.StepChooseFile>();
      }
      protected override Window GetWizardWindow()
      {
         return new Frame.ProgrammerUpdate1460Window();
      }
      protected override void OnWizardClosed()
      {
         // Save the path of an opened file
         if (!string.IsNullOrEmpty(DataContext.FullFileName))
         {
            new UserSettings()
            {
               FirmwareUpdateProgrammer1460FullFileName = DataContext.FullFileName
            }.Save();
         }
      }
   }
}
