/*
 * Builds the three-step firmware update wizard, whose shared data holds the chosen file path. The
 * constructor seeds that path from the saved per-user setting, or from the firmware folder when
 * none is saved. Closing the wizard writes a non-empty path back through UserSettings, so the next
 * run starts from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Configuration;

using Symelor.Est.Configuration;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Shared.Globalization.Translation;
using Symelor.Est.Plugin.Bweb9108Update.Frame;
using Symelor.Est.Plugin.Bweb9108Update.Steps;

namespace Symelor.Est.Plugin.Bweb9108Update
{
    #region Classes

    public class BWeb9108UpdateWizard : WizardBase<BWeb9108UpdateData>
    {
        #region Constructors

        public BWeb9108UpdateWizard()
        {
            UserSettings userSettings = new UserSettings();
            // Without a saved path, the newest-sorting zip whose name contains 85 in the firmware
            // folder is offered; otherwise the folder path itself stays.
            if (string.IsNullOrWhiteSpace(userSettings.FirmwareUpdateBWeb9108FullFileName))
            {
                DataContext.FullFileName = Paths.UserFirmwareDevicesPath;
                if (Directory.Exists(DataContext.FullFileName))
                {
                    // The pattern is matched only in this folder, not its subfolders.
                    string[] firmwareFiles = Directory.GetFiles(DataContext.FullFileName, "*85*.zip");
                    if (firmwareFiles.Length > 0)
                    {
                        DataContext.FullFileName = firmwareFiles.Last();
                    }
                }
            }
            else
            {
                // A saved path is used as is; the constructor does not check that the file still
                // exists.
                DataContext.FullFileName = userSettings.FirmwareUpdateBWeb9108FullFileName;
            }

            // Button captions are looked up by key, so they follow the current translation.
            BackText = TranslationManager.Translate("WizardBackButton");
            NextText = TranslationManager.Translate("WizardNextButton");
            FinishText = TranslationManager.Translate("WizardFinishButton");
            CancelText = TranslationManager.Translate("WizardCancelButton");
        }

        #endregion


        #region Methods

        protected override void OnAddSteps()
        {
            // Step order is choose file, update, finish.
            AddStep(new StepChooseFile());
            AddStep(new StepUpdating());
            AddStep(new StepFinished());
        }

        protected override Window GetWizardWindow()
        {
            return new BWeb9108UpdateWindow();
        }

        protected override void OnWizardClosed()
        {
            // Only a non-empty path is saved, so the last good choice survives an empty field.
            if (String.IsNullOrEmpty(DataContext.FullFileName) == false)
            {
                // A new settings object is created with only this property set; Save then stores
                // it for the current user.
                UserSettings userSettings = new UserSettings { FirmwareUpdateBWeb9108FullFileName = DataContext.FullFileName };
                userSettings.Save();
            }
        }

        #endregion
    }

    /// <summary>
    /// Stored per user through the .NET settings system.
    /// </summary>
    public class UserSettings : ApplicationSettingsBase
    {
        #region Properties
       

        [UserScopedSetting]
        public string FirmwareUpdateBWeb9108FullFileName
        {
            // The value is indexed by the property's own name through nameof, so renaming the
            // property keeps the settings key in step with it.
            get { return (string)this[nameof(FirmwareUpdateBWeb9108FullFileName)]; }
            set { this[nameof(FirmwareUpdateBWeb9108FullFileName)] = value; }
        }

        #endregion
    }

    #endregion
}
