/*
 * Wizard step where the user picks a firmware file for the device and sees the firmware version
 * currently reported. Each file name change, and each toggle of the override flag, re-runs the
 * check that sets CanNext and shows or hides the override warning. A file passes only if it is a
 * .zip holding exactly one non-empty .S19 entry; any other existing file needs the override flag
 * before Next is enabled. The chosen name is loaded from the shared DataContext on activation and
 * written back on deactivation, which is where the updating step reads it.
 */
namespace Symelor.Est.Plugin.Bweb9108Update.Steps
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Windows;

    using Symelor.Shared.Globalization.Translation;
    using Symelor.Shared.Wpf.Wizard;

    public class StepChooseFile : WizardStepBase<BWeb9108UpdateData>
    {
        private string _FullFileName;
        private string _FirmwareVersionText;
        private bool _IsOverrideWarningActive;
        private Visibility _OverrideWarningBoxVisibility;

        /// <summary>
        /// The setter has no change check, so every assignment re-evaluates CanNext and the warning
        /// box.
        /// </summary>
        public string FullFileName
        {
            get
            {
                return _FullFileName;
            }
            set
            {
                _FullFileName = value;
                CheckCanNext();
            }
        }

        public string FirmwareVersionText
        {
            get
            {
                return _FirmwareVersionText;
            }
            set
            {
                if (FirmwareVersionText != value)
                {
                    _FirmwareVersionText = value;
                    Notify("FirmwareVersionText");
                }
            }
        }

        public StepChooseFile()
        {
            CanFinish = false;
        }

        /// <summary>
        /// User's confirmation to go on with a file that fails the check; a change re-runs
        /// CheckCanNext so Next follows the flag at once.
        /// </summary>
        public bool IsOverrideWarningActive
        {
            get
            {
                return _IsOverrideWarningActive;
            }
            set
            {
                if (IsOverrideWarningActive != value)
                {
                    _IsOverrideWarningActive = value;
                    Notify("IsOverrideWarningActive");
                    CheckCanNext();
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the warning box keeps its layout space while invisible.
        /// </summary>
        public Visibility OverrideWarningBoxVisibility
        {
            get
            {
                return _OverrideWarningBoxVisibility;
            }
            set
            {
                if (OverrideWarningBoxVisibility != value)
                {
                    _OverrideWarningBoxVisibility = value;
                    Notify("OverrideWarningBoxVisibility");
                }
            }
        }

        /// <summary>
        /// Three outcomes: no such file (a null or empty name included) gives Next disabled and no
        /// warning; an existing but unacceptable file shows the warning and lets the override flag
        /// decide Next; an acceptable file hides the warning and enables Next.
        /// </summary>
        private void CheckCanNext()
        {
            if (!File.Exists(FullFileName))
            {
                CanNext = false;
                OverrideWarningBoxVisibility = Visibility.Hidden;
            }
            else
            {
                if (!IsFileAcceptable(FullFileName))
                {
                    OverrideWarningBoxVisibility = Visibility.Visible;
                    CanNext = IsOverrideWarningActive;
                }
                else
                {
                    OverrideWarningBoxVisibility = Visibility.Hidden;
                    CanNext = true;
                }
            }
        }

        private bool IsFileAcceptable(string fullFileName)
        {
            // The suffix test is case-sensitive, so "fw.ZIP" is rejected here and only gets
            // through by the override flag.
            if (!fullFileName.EndsWith(".zip"))
            {
                return false;
            }

            if (File.Exists(fullFileName))
            {
                try
                {
                    // Disposing the archive also disposes the read stream passed to it, so the
                    // file is not left open.
                    using (var zipArchive = new ZipArchive(File.OpenRead(fullFileName)))
                    {
                        int entryCount = 0;
                        bool hasCorrectHexFileEntry = false;
                        foreach (ZipArchiveEntry entry in zipArchive.Entries)
                        {
                            entryCount++;

                            if (entry.Name.EndsWith(".S19", StringComparison.InvariantCulture) && entry.Length > 0)
                            {
                                hasCorrectHexFileEntry = true;
                            }
                        }

                        // Both conditions are needed: an archive with a .S19 entry plus a second
                        // entry of any kind has a count of 2 and is rejected, as is a lone .S19
                        // entry of length 0.
                        if (entryCount == 1 && hasCorrectHexFileEntry)
                        {
                            return true;
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    // A corrupt file, or one that is no zip at all, is not acceptable either.
                }
            }

            return false;
        }

        /// <summary>
        /// The wizard is closing nomally.
        /// </summary>
        public override void OnClosing()
        {
            // The serial port is closed only when the helper reports standard mode.
            if (Bweb9108UpdateHelper.IsInStandardMode)
            {
                Bweb9108UpdateHelper.CloseSerialPort();
            }

            base.OnClosing();
        }

        protected override void OnActivated()
        {
#pragma warning disable 612
            string symelorVersionNo = Bweb9108UpdateHelper.GetSymelorVersionNo();
#pragma warning restore 612

            // With no version reported, the text keeps whatever value it had before.
            if (!string.IsNullOrEmpty(symelorVersionNo))
            {
                FirmwareVersionText = string.Format(TranslationManager.Translate("WizardUpdateBWebChooseFileActualFirmwareVersion"), symelorVersionNo);
            }

            FullFileName = DataContext.FullFileName;
            CheckCanNext();
        }

        protected override void OnDeactivated()
        {
            // Saving here lets a return to this step restore the choice, and lets StepUpdating
            // flash the file from DataContext.FullFileName.
            DataContext.FullFileName = FullFileName;
        }

        protected override IWizardStep OnNext()
        {
            // With the device in neither standard nor bootloader mode, the user is told so and
            // null is returned instead of the next step.
            if (!Bweb9108UpdateHelper.IsInStandardMode && !Bweb9108UpdateHelper.IsInBootloaderMode)
            {
                MessageBox.Show(TranslationManager.Translate("WizardUpdateBWebChooseFileNoneBWebAvailable"), TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }

            return GetNextStep();
        }
    }
}
